/*
 * Code-behind for the rejected item screen. Clicks and file drops on an Image send its Tag slot
 * number to the ItemDetailViewModel in DataContext. Integer-only fields refuse non-numeric typing
 * and pasting, and date pickers ignore every key.
 */
namespace LiftingGear_Windows.UserControls.ItemInspection
    {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using LiftingGear_Windows.ViewModels.ItemInspection;

    /// <summary>
    /// Interaction logic for ucRejected.xaml
    /// </summary>
    public partial class ucRejected : UserControl
        {
        public ucRejected()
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
                // FileDrop data is an array of full paths, possibly several, and all of them are
                // handed to DropPictures for the one slot.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int tag = Convert.ToInt32(element.Tag) ;
                ((ItemDetailViewModel)this.DataContext).DropPictures(tag, files);
                }
            }

        private void IntegerOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
            {
            Int32 value;
            // Typed text is tested one input at a time, so "5" is allowed and "x" or "-" is
            // swallowed before it reaches the box.
            e.Handled = !(Int32.TryParse(e.Text, out value));
            }

        private void IntegerOnly_Pasting(object sender, DataObjectPastingEventArgs e)
            {
            // This prevents the user pasting data that isn't convertable to an integer
            if (e.DataObject.GetDataPresent(typeof(String)))
                {
                string text = (string)e.DataObject.GetData(typeof(String));
                Int32 value;
                // TryParse rejects text such as "1,000" or "9x", and that cancels the paste
                // command.
                if (!Int32.TryParse(text, out value))
                    {
                    e.CancelCommand();
                    }
                }
            else
                {
                e.CancelCommand();
                }
            }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
            {
            // Swallowing every key keeps the date picker from taking typed dates.
            e.Handled = true;
            }

        }
    }
