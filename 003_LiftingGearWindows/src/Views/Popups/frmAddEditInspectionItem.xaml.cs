/*
 * Code-behind for a WPF window; the constructor loads the XAML-defined layout through
 * InitializeComponent, and this part holds only one chip delete click handler.
 */
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddEditInspectionItem.xaml
    /// </summary>
    public partial class frmAddEditInspectionItem : Window
    {
        public frmAddEditInspectionItem()
        {
            InitializeComponent();
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
