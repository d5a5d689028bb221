/*
 * Binds the planned inspection form to an ItemDetailViewModel taken from DataContext. On load the
 * sub-category list box is synced to the current item's SubCategoryId, and later selections write
 * the chosen Tag back. Picture slots forward clicks and drops to the view model, and typed
 * validity values join its ItemValidity list when the combo box loses focus. Date pickers reject
 * keyboard input.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditInspectionPlanned.xaml
    /// </summary>
    public partial class ucAddEditInspectionPlanned : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Settable from outside, but the handlers here read the view model from DataContext rather
        /// than from this property.
        /// </summary>
        public ItemDetailViewModel ViewModel { get; set; }

        public ucAddEditInspectionPlanned()
        {
            InitializeComponent();
        }


        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.SelectPicture(Convert.ToInt32(image.Tag));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;

                foreach (System.Windows.Controls.ListBoxItem item in lbSubCategory.Items)
                {
                    // Tags are parsed as integers and compared with the stored id; selecting the
                    // match raises SelectionChanged, which writes the same id back, and if no Tag
                    // matches nothing is selected.
                    if (Convert.ToInt32(item.Tag) == vm.CurrentItem.SubCategoryId)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            // If the DataObject contains dropped files, extract them.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] dropFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                int picNo = Convert.ToInt32(image.Tag);
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(picNo, dropFiles);
            }
        }
        private void lbSubCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;

                foreach (System.Windows.Controls.ListBoxItem item in lbSubCategory.Items)
                {
                    if (item.IsSelected)
                    {
                        // Only the first selected entry counts; with no selection the previous
                        // SubCategoryId stays.
                        vm.CurrentItem.SubCategoryId = Convert.ToInt32(item.Tag);
                        break;
                    }
                }

            }
        }


        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var cmb = sender as System.Windows.Controls.ComboBox;
            if (cmb != null)
            {

                if (this.DataContext != null)
                {
                    var vm = (ItemDetailViewModel)this.DataContext;

                    string newValue = cmb.Text;

                    // Blank text and values already listed are skipped, so typing "6 months" twice
                    // stores it once.
                    if (!string.IsNullOrWhiteSpace(newValue) && !vm.ItemValidity.Contains(newValue))
                    {
                        vm.ItemValidity.Add(newValue);
                    }

                    // Clearing and reassigning ItemsSource makes the combo box re-read the list,
                    // so a new entry shows up.
                    cmb.ItemsSource = null;
                    cmb.ItemsSource = vm.ItemValidity;

                    // Reselects the typed text, which the reset above cleared; blank text has no
                    // matching entry, so nothing ends up selected.
                    cmb.SelectedItem = newValue;

                }
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Disable key
            e.Handled = true;
        }
    }
}
