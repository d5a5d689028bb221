/*
 * Eddy current item form logic: picture slots send clicks and dropped files, keyed by their Tag
 * number, to the ItemDetailViewModel in DataContext, and date pickers accept no keyboard input.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditEddyCurrentItem.xaml
    /// </summary>
    public partial class ucAddEditEddyCurrentItem : System.Windows.Controls.UserControl
    {
        public ucAddEditEddyCurrentItem()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The cast throws if DataContext holds anything other than an ItemDetailViewModel;
                // the result is not used further.
                var vm = (ItemDetailViewModel)this.DataContext;
            }
        }


        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                // A Tag of "1" selects slot 1; an image with no Tag sends 0.
                vm.SelectPicture(Convert.ToInt32(image.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            // If the DataObject contains dropped files, extract them.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int picNo = Convert.ToInt32(image.Tag);
                var vm = (ItemDetailViewModel)this.DataContext;
                // The view model receives every dropped path together with the slot number.
                vm.DropPictures(picNo, files);
            }
        }

        /// <summary>
        /// Handled keys never reach the text part, so dates can only be picked.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Disable key
            e.Handled = true;
        }
    }
}
