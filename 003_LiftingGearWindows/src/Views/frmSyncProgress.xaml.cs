/*
 * Window that shows the elapsed time since Start was called, refreshed by a DispatcherTimer and
 * stopped when the window closes. The start is kept as a time of day, so the elapsed value is
 * corrected when midnight passes. ItemName is only stored here.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    public partial class frmSyncProgress : Window
    {
        TimeSpan StartTime;
        System.Windows.Threading.DispatcherTimer progressTimer;
        private string _itemName;


        public string ItemName
        {
            get
            {
                return _itemName;
            }
            set
            {
                _itemName = value;
               
            }
        }

        public frmSyncProgress()
        {
            InitializeComponent();
           
            progressTimer = new System.Windows.Threading.DispatcherTimer();
            progressTimer.Tick += OnTick;
            Closed += (s, e) => progressTimer.Stop();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void OnTick(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                // Both values are times of day, so a run that crosses midnight gives a negative
                // difference.
                TimeSpan elapsed = DateTime.Now.TimeOfDay.Subtract(StartTime);
                if (elapsed < TimeSpan.Zero)
                    elapsed = elapsed.Add(TimeSpan.FromDays(1));
                lblTimer.Content = elapsed.ToString(@"hh\:mm\:ss");
            });
        }
        public void Start()
        {
            // The timer starts only here, so the label stays unchanged until Start is called.
            StartTime = DateTime.Now.TimeOfDay;
            progressTimer.Start();
        }
    }
}
