/*
 * Code-behind for a window whose only behaviour here is closing. The custom title bar close event
 * and the Cancel button both call Close and set no dialog result.
 */
using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddNewSOP.xaml
    /// </summary>
    public partial class frmAddNewSOP
    {

        public frmAddNewSOP()
        {
            InitializeComponent();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
