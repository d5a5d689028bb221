/*
 * Code-behind for a window that loads its XAML layout and closes when Cancel is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    public partial class frmAddEditItemInspection_Corrective : Window
    {
        public frmAddEditItemInspection_Corrective()
        {
            InitializeComponent();
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
