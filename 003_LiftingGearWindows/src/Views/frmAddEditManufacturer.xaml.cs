using System;
using System.Windows;
using LiftingGear_Windows.ViewModels;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditManufacturer.xaml
    /// </summary>
    public partial class frmAddEditManufacturer
    {

        public frmAddEditManufacturer()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }
        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The DataContext must be an ItemTypeManufacturerViewModel, and the sender a Button,
                // or the casts throw.
                var ivm = ((ItemTypeManufacturerViewModel)this.DataContext);
                var chip = (Button)sender;
                // The button's Tag holds the item type ID; a null Tag converts to 0, a non-numeric
                // one throws.
                ivm.RemoveItemType(Convert.ToInt32(chip.Tag));
            }
        }
    }
}
