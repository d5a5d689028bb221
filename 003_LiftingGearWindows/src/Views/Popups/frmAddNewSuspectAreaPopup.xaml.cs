/*
 * Code-behind for a popup window that loads its XAML layout and closes on Cancel.
 */
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddNewSuspectAreaPopup.xaml
    /// </summary>
    public partial class frmAddNewSuspectAreaPopup : Window
    {
        public frmAddNewSuspectAreaPopup()
        {
            InitializeComponent();
        }
      

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set, so a caller using ShowDialog gets false back.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
