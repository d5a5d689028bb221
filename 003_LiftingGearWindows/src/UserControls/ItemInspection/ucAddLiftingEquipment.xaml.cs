/*
 * Code-behind for the lifting-equipment detail form, bound to an ItemDetailViewModel taken from
 * DataContext. Clicking a picture slot or dropping files on it passes that slot's index, read from
 * the Image's Tag, to SelectPicture or DropPictures. Keyboard input to the date picker is blocked,
 * so dates come only from its calendar.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddLiftingEquipment.xaml
    /// </summary>
    public partial class ucAddLiftingEquipment : UserControl
    {
        public ucAddLiftingEquipment()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Open for change for selected picture
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag carries the slot number: a Tag of "1" becomes 1, and a null Tag becomes 0.
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                viewModel.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        /// <summary>
        /// For drag and drop functionality allows to select specific pictures  can pass more than one 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Other drag formats are ignored. Every dropped path is sent together in one array
            // with the slot index of the image that received the drop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] f = (string[])e.Data.GetData(DataFormats.FileDrop);
                int imgIndex = Convert.ToInt32(img.Tag);
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                viewModel.DropPictures(imgIndex, f);
            }
        }
        
        /// <summary>
        /// Testing button - No Use
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Every key press is marked handled before the date picker can act on it, so the text
        /// cannot be typed or edited.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //do not change
            e.Handled = true;
        }
    }
}
