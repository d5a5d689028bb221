/*
 * Code-behind for a popup window that loads its XAML layout and closes when Cancel is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    public partial class frmNewItemTypePopupForAudit : Window
    {
        public frmNewItemTypePopupForAudit()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
