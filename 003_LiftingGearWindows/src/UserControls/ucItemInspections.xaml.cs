/*
 * Code-behind for the item inspections view. It chooses which panels to show from the categories
 * selected in its ItemInspectionViewModel. On load, the item-type combo box and all three item
 * panels start hidden. The rules below then reveal only the ones that apply.
 */
using LiftingGear_Windows.ViewModels;
using Newtonsoft.Json;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucItemInspections.xaml
    /// </summary>
    public partial class ucItemInspections : UserControl
    {
        public ucItemInspections()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cboItemTypes.Visibility = Visibility.Hidden;
            InspectionItemsPanel.Visibility = Visibility.Hidden;
            QuarantineItemsPanel.Visibility = Visibility.Hidden;
            RejectedItemsPanel.Visibility = Visibility.Hidden;

            // With no DataContext at load time everything stays hidden. The cast requires an
            // ItemInspectionViewModel.
            if (this.DataContext != null)
            {
                var viewModel = (LiftingGear_Windows.ViewModels.ItemInspectionViewModel)this.DataContext;
                // More than five selected categories shows the general inspection list with its
                // item-type filter and hides the export button. Six categories qualify; five do
                // not.
                if (viewModel.SelectedCategories.Count > 5)
                {
                    cboItemTypes.Visibility = Visibility.Visible;
                    InspectionItemsPanel.Visibility = Visibility.Visible;
                    btnExport.Visibility = Visibility.Hidden;
                }


                // Only the first selected category decides the special panels. A list that starts
                // with "Quarantine Items" shows the quarantine panel, and one that starts with
                // "Rejected Items" shows the rejected panel. These checks run even when the
                // more-than-five case already applied.
                if (viewModel.SelectedCategories.Count > 0)
                {
                    if (viewModel.SelectedCategories.FirstOrDefault().CategoryName == "Quarantine Items")
                    {
                        QuarantineItemsPanel.Visibility = Visibility.Visible;
                    }
                    if (viewModel.SelectedCategories.FirstOrDefault().CategoryName == "Rejected Items")
                    {
                        RejectedItemsPanel.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
