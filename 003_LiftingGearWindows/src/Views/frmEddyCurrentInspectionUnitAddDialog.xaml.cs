/*
 * Dialog window whose code-behind only handles dismissal: the cancel button click and the title
 * bar close event both call Close.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmEddyCurrentInspectionUnitAddDialog.xaml
    /// </summary>
    public partial class frmEddyCurrentInspectionUnitAddDialog : Window
    {
        public frmEddyCurrentInspectionUnitAddDialog()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The title bar control raises its close as a plain EventArgs event, so this handler has a
        /// different signature from the routed button handler.
        /// </summary>
        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
