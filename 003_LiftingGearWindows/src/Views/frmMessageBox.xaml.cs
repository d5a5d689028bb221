using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// The program's message and confirmation box. The cancel button shows only when CancelText
    /// is set; OkClicked tells the caller which button closed it.
    /// </summary>
    public partial class frmMessageBox : Window
    {
        public string Message { get; set; }
        public string BoxTitle { get; set; }
        public string SubmitText { get; set; } = "OK";
        public string CancelText { get; set; }
        public bool OkClicked { get; private set; }

        public frmMessageBox()
        {
            InitializeComponent();
            Loaded += (s, e) => btnCancel.Visibility = string.IsNullOrEmpty(CancelText) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            OkClicked = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
