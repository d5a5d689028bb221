/*
 * Dye penetrant form logic around the ItemDetailViewModel in DataContext: the sub-category list
 * box reads and writes CurrentDyePenItem.SubCategoryId, picture slots forward clicks and drops by
 * slot number, and date pickers ignore keys.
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
    /// Interaction logic for ucAddEditDyePen.xaml
    /// </summary>
    public partial class ucAddEditDyePen : System.Windows.Controls.UserControl
    {
        public ucAddEditDyePen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selects the list item whose numeric Tag equals the dye penetrant item's SubCategoryId;
        /// that selection fires SelectionChanged, which stores the same id again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;

                foreach (System.Windows.Controls.ListBoxItem item in lbSubCategory.Items)
                {
                    if (Convert.ToInt32(item.Tag) == vm.CurrentDyePenItem.SubCategoryId)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }
        }

        private void lbSubCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;

                foreach (System.Windows.Controls.ListBoxItem item in lbSubCategory.Items)
                {
                    // The first selected item's Tag becomes the new SubCategoryId, so a Tag of "4"
                    // stores 4.
                    if (item.IsSelected)
                    {
                        vm.CurrentDyePenItem.SubCategoryId = Convert.ToInt32(item.Tag);
                        break;
                    }
                }

            }
        }


        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                // Slot number comes from the image's Tag; a click before DataContext is set is
                // ignored.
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
                // Only file drops are handled; every dropped path is passed along with the target
                // slot.
                int picNo = Convert.ToInt32(image.Tag);
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(picNo, files);
            }
        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Marking each key as handled stops it reaching the date text box, so dates come from the
        /// calendar only.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Disable key
            e.Handled = true;
        }
    }
}
