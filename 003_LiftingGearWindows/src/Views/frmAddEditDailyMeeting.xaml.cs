/*
 * Code-behind for a window whose Cancel button and custom title bar close event both just close
 * it, setting no dialog result.
 */
using System;
using System.Windows;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditDailyMeeting.xaml
    /// </summary>
    public partial class frmAddEditDailyMeeting
    {

        public frmAddEditDailyMeeting()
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
                // A non-null DataContext of any type other than DailyMeetingsViewModel makes this
                // cast throw an InvalidCastException when the window loads.
                var ivm = ((DailyMeetingsViewModel)DataContext);

            }
        }
        private void OnCompleted(object sender, EventArgs e)
        {

        }
    }
}
