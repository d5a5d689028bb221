using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmNotificationBox.xaml
    /// </summary>
    public partial class frmNotificationBox : Window
    {
        public string NotificationText
        {
            get
            {
                return NotifText.Text;
               
            }
            set
            {
                this.NotifText.Text = value;
            }
        }

        private bool _success;
        /// <summary>
        /// Setting this recolours the border from the GreenColor or RedColor resource; FindResource
        /// throws if the key is missing.
        /// </summary>
        public bool Success
        {
            get
            {
                return _success;
            }
            set
            {
                _success = value;
                if (value)
                {
                    this.bdr.Background = (SolidColorBrush)FindResource("GreenColor");
                }
                else
                {
                    this.bdr.Background = (SolidColorBrush)FindResource("RedColor");
                }
            }
        }

       

        public frmNotificationBox()
        {
            InitializeComponent();
            // Placement waits for ApplicationIdle so layout has run and ActualWidth and
            // ActualHeight hold real sizes.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                try
                { 
                    double workRatio = SystemParameters.PrimaryScreenWidth;
                    double height = SystemParameters.PrimaryScreenHeight;

                    // PresentationSource is null until the window is shown, and then placement is
                    // skipped.
                    if (PresentationSource.FromVisual(this) != null)
                    {
                        // The screen corner is already in device-independent units before the window
                        // size is taken off, putting the box bottom-right and 30 units above the
                        // bottom edge.
                        Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                        Point corner = new Point(workRatio, height);
                        this.Left = corner.X - this.ActualWidth;
                        this.Top = corner.Y - this.ActualHeight-30;
                    }
                }
                catch (Exception err)
                {
                    var message = err.Message;
                }
            }));
            //First of all calculate the screen resolution and after that accordingly customize the X and Y position for your notification box
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Create a timer which goes off every 3 secs
            System.Windows.Threading.DispatcherTimer closeTimeout = new System.Windows.Threading.DispatcherTimer();
            closeTimeout.Tick += new EventHandler(dispatcherTimer_Tick);
            // The box closes itself on the first tick, three seconds after it loads.
            closeTimeout.Interval = new TimeSpan(0, 0, 3);

            closeTimeout.Start();
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
            this.Close();
        }
    }
}
