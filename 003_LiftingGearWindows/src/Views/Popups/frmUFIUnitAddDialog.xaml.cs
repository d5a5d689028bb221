/*
 * Code-behind for a dialog window that closes either on its title bar's close event or when its
 * Cancel button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmUFIUnitAddDialog.xaml
    /// </summary>
    public partial class frmUFIUnitAddDialog : Window
    {
        public frmUFIUnitAddDialog()
        {
            InitializeComponent();
            


        }
        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
