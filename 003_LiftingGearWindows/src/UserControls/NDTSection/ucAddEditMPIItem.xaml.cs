/*
 * Keeps the MPI item held by an ItemDetailViewModel data context in step with this control's
 * sub-category list and duration combo box, and passes picture clicks and file drops on to that
 * view model. On load, the list entry whose Tag equals the item's SubCategoryId is selected. Each
 * later selection change writes the selected entry's Tag back to the item. Image elements carry
 * their picture slot number in Tag. The list and picture handlers cast DataContext directly, so it
 * must be an ItemDetailViewModel.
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
    /// Interaction logic for ucAddEditMPIItem.xaml
    /// </summary>
    public partial class ucAddEditMPIItem : UserControl
    {
        public ucAddEditMPIItem()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    // Tag is converted with Convert.ToInt32, so a Tag of "3" matches SubCategoryId
                    // 3. If no entry matches, nothing is selected.
                    if (Convert.ToInt32(item.Tag) == vm.CurrentMpiItem.SubCategoryId)
                    {
                        // Selecting the entry raises SelectionChanged, which writes the same id
                        // straight back. The return stops the scan at the first match.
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
                // The scan keeps the first selected entry. If nothing is selected, SubCategoryId
                // keeps its previous value.
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    if (item.IsSelected)
                    {
                        vm.CurrentMpiItem.SubCategoryId = Convert.ToInt32(item.Tag);
                        break;
                    }
                }
            }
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
            // Only file-list drops are handled; data in any other format is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                int index = Convert.ToInt32(selectedImage.Tag);

                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(index, files);
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key press as handled keeps the keyboard from editing the date.
            e.Handled = true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbo = sender as ComboBox;
            // These guards return quietly, so an untagged or non-ComboBoxItem entry leaves
            // NextExamDuration unchanged.
            if (cbo == null || cbo.SelectedItem == null) return;
            var comboBoxItem = cbo.SelectedItem as ComboBoxItem;
            if (comboBoxItem == null) return;

            var vm = this.DataContext as ItemDetailViewModel;
            if (vm != null && vm.CurrentMpiItem != null)
            {
                // A selected entry tagged "12" sets NextExamDuration to 12.
                vm.CurrentMpiItem.NextExamDuration = Convert.ToInt32(comboBoxItem.Tag);
            }
        }
    }
}
