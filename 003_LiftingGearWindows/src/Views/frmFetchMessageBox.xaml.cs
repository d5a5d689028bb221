using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// The fetch window's completion message, with the members of frmMessageBox; it opens over its
    /// Owner (the fetch window), which the caller closes when OK was clicked.
    /// </summary>
    public partial class frmFetchMessageBox : Window
    {
        public string Message { get; set; }
        public string BoxTitle { get; set; }
        public string SubmitText { get; set; } = "OK";
        public string CancelText { get; set; }
        public bool OkClicked { get; private set; }

        public frmFetchMessageBox()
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
