/*
 * Code-behind for a window bound to a PipeItemInspectionToolViewModel. Its title bar close event
 * and Cancel button both close it, and neither sets a dialog result.
 */
using System;
using System.Windows;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditPipeItemInspectionTool.xaml
    /// </summary>
    public partial class frmAddEditPipeItemInspectionTool
    {

        public frmAddEditPipeItemInspectionTool()
        {
            InitializeComponent();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                // Loading throws an InvalidCastException if the DataContext is set to any other
                // type.
                var ivm = ((PipeItemInspectionToolViewModel)DataContext);

            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
