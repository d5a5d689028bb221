using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Adds an inspection unit through the InspectionUnitViewModel set as DataContext; shaped like
    /// frmEddyCurrentInspectionUnitAddDialog.
    /// </summary>
    public partial class frmInspectionUnitAddDialog : Window
    {
        public frmInspectionUnitAddDialog()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
