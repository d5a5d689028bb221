/*
 * Code-behind for the quarantine details screen. Picture slot clicks and dropped files go to the
 * ItemDetailViewModel in DataContext, using the slot number in each Image's Tag. Keyboard input is
 * filtered too: date pickers take no typed keys, and integer-only fields accept only text that
 * Int32.TryParse reads.
 */
namespace LiftingGear_Windows.UserControls.ItemInspection
    {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using LiftingGear_Windows.ViewModels.ItemInspection;

    /// <summary>
    /// Interaction logic for ucQuarantine.xaml
    /// </summary>
    public partial class ucQuarantine : UserControl
        {
        public ucQuarantine()
            {
            InitializeComponent();
            }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
            {
            Image element = (Image)sender;
            if (this.DataContext != null)
                ((ItemDetailViewModel)this.DataContext).SelectPicture(Convert.ToInt32(element.Tag));
            }

        private void Image_Drop(object sender, DragEventArgs e)
            {
            Image element = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int tag = Convert.ToInt32(element.Tag) ;
                ((ItemDetailViewModel)this.DataContext).DropPictures(tag,files);
                }
            }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
            {
            // Marking every key handled, Tab and arrows included, stops typing in the date picker,
            // so the date has to come from its calendar.
            e.Handled = true;
            }

        private void IntegerOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
            {
            Int32 value;
            // Each keystroke's text is parsed alone: "7" passes, while "a", "." or "-" is blocked.
            e.Handled = !(Int32.TryParse(e.Text, out value));
            }

        private void IntegerOnly_Pasting(object sender, DataObjectPastingEventArgs e)
            {
            // This prevents the user pasting data that isn't convertable to an integer
            if (e.DataObject.GetDataPresent(typeof(String)))
                {
                string text = (string)e.DataObject.GetData(typeof(String));
                Int32 value;
                // A paste of "42" goes through, but "3.5" or "12a" cancels it.
                if (!Int32.TryParse(text, out value))
                    {
                    e.CancelCommand();
                    }
                }
            else
                {
                // Clipboard data with no text form, such as an image, is always refused.
                e.CancelCommand();
                }
            }
        }
    }
