/*
 * Dialog window whose code-behind only handles dismissal: the title bar close event and the cancel
 * button both call Close. Window_Loaded subscribes to no view model event, so nothing in this part
 * closes the window when work completes.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddUpdateStandards.xaml
    /// </summary>
    public partial class frmAddUpdateStandards : Window
    {
        public frmAddUpdateStandards()
        {
            InitializeComponent();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
