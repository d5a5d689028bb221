/*
 * Code-behind for the crane item form. It sends picture clicks and file drops to the
 * ItemDetailViewModel in its DataContext, passing each image's Tag as an int. It also swallows
 * every key press on date pickers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    /// <summary>
    /// Interaction logic for ucCraneItem.xaml
    /// </summary>
    public partial class ucCraneItem : UserControl
    {
        public ucCraneItem()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel idvm = (ItemDetailViewModel)this.DataContext;
                // The Tag must hold a number, because Convert.ToInt32 throws otherwise; a Tag of
                // "2" calls SelectPicture(2).
                idvm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int tag = Convert.ToInt32(img.Tag);
                ItemDetailViewModel idvm = (ItemDetailViewModel)this.DataContext;
                idvm.DropPictures(tag, files);
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key press handled stops typed text reaching the picker, so the
            // calendar popup is the only way to set a date.
            e.Handled = true;
        }
    }
}
