/*
 * Keeps the visual item held by an ItemDetailViewModel data context in step with this control's
 * sub-category list, and passes picture clicks and file drops on to that view model. Loading the
 * control selects the list entry whose Tag equals the item's SubCategoryId. Each later selection
 * change copies the selected entry's Tag back into the item. Image elements carry their picture
 * slot number in Tag. Each handler casts DataContext directly, so it must be an
 * ItemDetailViewModel.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditVisual.xaml
    /// </summary>
    public partial class ucAddEditVisual : UserControl
    {
        public ucAddEditVisual()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image selectedImage = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // The Tag of the clicked image names the picture slot the view model acts on.
                vm.SelectPicture(Convert.ToInt32(selectedImage.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image selectedImage = (Image)sender;
            // Drops that carry no file list are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // A Tag of "1" sends the dropped file paths to slot 1.
                int index = Convert.ToInt32(selectedImage.Tag);

                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(index, files);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    // Tag is converted with Convert.ToInt32, so a Tag of "4" matches SubCategoryId
                    // 4. If no entry matches, nothing is selected.
                    if (Convert.ToInt32(item.Tag) == vm.CurrentVisualItem.SubCategoryId)
                    {
                        // Setting IsSelected raises SelectionChanged, which writes the same id
                        // back. The return ends the scan at the first match.
                        item.IsSelected = true;
                        return;
                    }
                }
            }
        }

        private void lbSubCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // The scan keeps the first selected entry. When nothing is selected, SubCategoryId
                // stays unchanged.
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    if (item.IsSelected)
                    {
                        vm.CurrentVisualItem.SubCategoryId = Convert.ToInt32(item.Tag);
                        break;
                    }
                }
            }
        }
    }
}
