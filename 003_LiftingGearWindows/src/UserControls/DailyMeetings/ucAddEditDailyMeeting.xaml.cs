/*
 * Code-behind for the add or edit daily meeting form, handling input that the bindings alone don't
 * cover. The constructor sets the thread's short date pattern to day-month-year. A click on a date
 * picker's text area opens its calendar. Losing focus pushes text box and date picker values into
 * their bindings at once. Picture images pass clicks and dropped files to the
 * DailyMeetingsViewModel in the DataContext, using each image's Tag as the slot position.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucAddEditDailyMeeting.xaml
    /// </summary>
    public partial class ucAddEditDailyMeeting : UserControl
    {
        public ucAddEditDailyMeeting()
        {
            InitializeComponent();
            // Force WPF to treat all locales as dd-MM-yyyy
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture(
                System.Globalization.CultureInfo.CurrentCulture.Name);
            culture.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            // Because it is assigned to the thread, this affects all later date parsing and
            // formatting on the UI thread, not just this control.
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        private void MeetingDate_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var datePicker = sender as DatePicker;
            if (datePicker == null || datePicker.IsDropDownOpen) return;

            // Only open the calendar if the click wasn't on the calendar button itself
            var hit = e.OriginalSource as System.Windows.DependencyObject;
            // Walks up from the clicked element to the picker; a button on the way means the
            // toggle was hit, and that button opens the calendar itself.
            while (hit != null && hit != datePicker)
            {
                if (hit is System.Windows.Controls.Primitives.ButtonBase) return; // let the button handle it
                hit = System.Windows.Media.VisualTreeHelper.GetParent(hit);
            }
            datePicker.IsDropDownOpen = true;
        }

        private void TextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var textBox = (TextBox)sender;
            var binding = System.Windows.Data.BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            if (binding == null) return;
            // Writes the current text to the source now, whatever trigger the binding declares.
            binding.UpdateSource();
        }

        private void TextBox_DTLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var picker = (DatePicker)sender;
            var binding = System.Windows.Data.BindingOperations.GetBindingExpression(picker, DatePicker.SelectedDateProperty);
            if (binding == null) return;
            binding.UpdateSource();
        }

        /// <summary>
        /// Depth-first search that checks each child before its descendants and returns the first
        /// control with a validation error, or null.
        /// </summary>
        private static Control FindFirstError(DependencyObject parent)
        {
            if (parent == null) return null;

            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is Control ctrl && System.Windows.Controls.Validation.GetHasError(ctrl))
                {
                   return ctrl;
                }

                var found = FindFirstError(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;

            // A null DataContext is ignored, but any type other than DailyMeetingsViewModel throws
            // on the cast.
            if (this.DataContext != null)
            {
                DailyMeetingsViewModel dc = (DailyMeetingsViewModel)this.DataContext;

                dc.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var image = (Image)sender;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Tag must convert to an int; it picks the picture slot that receives the dropped
                // file list.
                var position = Convert.ToInt32(image.Tag);

                var context = (DailyMeetingsViewModel)this.DataContext;
                context.DropPictures(position, files);
            }
        }
    }
}
