using LiftingGear_Windows.Classes;
using System.Linq;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// The error log of CommonMethods.LogError, newest first, with a button that clears it.
    /// </summary>
    public partial class frmErrorLogs : Window
    {
        public frmErrorLogs()
        {
            InitializeComponent();
            dgLogs.ItemsSource = CommonMethods.GetErrorLogs().OrderByDescending(x => x.LogDate).ToList();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (CommonMethods.ClearLogs())
                dgLogs.ItemsSource = CommonMethods.GetErrorLogs();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
