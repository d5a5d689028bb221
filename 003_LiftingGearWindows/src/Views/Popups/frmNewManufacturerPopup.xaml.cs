/*
 * Popup window whose data context must be an ItemTypeManufacturerViewModel. Cancel closes it, and
 * a chip's delete button passes that chip's id to the view model's RemoveItemType.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    public partial class frmNewManufacturerPopup : Window
    {
        public frmNewManufacturerPopup()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The cast throws if DataContext is some other type. The chip's Tag holds the id,
                // which Convert.ToInt32 turns into the integer passed to RemoveItemType.
                ViewModels.ItemTypeManufacturerViewModel viewModel = (ViewModels.ItemTypeManufacturerViewModel)this.DataContext;
                Button chip = (Button)sender;
                viewModel.RemoveItemType(Convert.ToInt32(chip.Tag));
            }
        }
    }
}
