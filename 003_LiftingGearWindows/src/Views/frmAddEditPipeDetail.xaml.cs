/*
 * Code-behind for a window bound to a PipeDetailViewModel. Cancel and the title bar close event
 * both close it without setting a dialog result.
 */
using System;
using System.Windows;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditPipeDetail.xaml
    /// </summary>
    public partial class frmAddEditPipeDetail
    {

        public frmAddEditPipeDetail()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                // A non-null DataContext that is not a PipeDetailViewModel makes this cast throw
                // when the window loads.
                var ivm = ((PipeDetailViewModel)DataContext);

            }
        }
        private void OnCompleted(object sender, EventArgs e)
        {

        }
    }
}
