/*
 * Code-behind for a plain window. The Cancel button and the custom title bar close event both just
 * close it, and neither sets DialogResult, so a caller using ShowDialog gets false back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditLocation.xaml
    /// </summary>
    public partial class frmAddEditLocation
    {

        public frmAddEditLocation()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
