/*
 * Hosts an anomaly screen with a detail tab and a checklist tab, and switches to the checklist
 * when the view model raises GotoChecklist. The handler first builds a fresh
 * InspectionChecklistViewModel from the event's sender, then selects the tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomalyVisual.xaml
    /// </summary>
    public partial class ucAnomalyVisual : UserControl
    {
        ItemInspectionViewModel vm;
        public ucAnomalyVisual()
        {
            InitializeComponent();
            Unloaded += UserControl_Unloaded;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.GotoChecklist -= Vm_GotoChecklist;
            }
        }

        /// <summary>
        /// The GotoChecklist handler is added on every Loaded event and removed on Unloaded, so the
        /// view model holds at most one subscription.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is ItemInspectionViewModel)
                {
                    if (vm != null)
                    {
                        vm.GotoChecklist -= Vm_GotoChecklist;
                    }
                    vm = ((ItemInspectionViewModel)DataContext);
                    vm.GotoChecklist += Vm_GotoChecklist;
                }
            }
        }

        /// <summary>
        /// The sender is cast with "as", so a sender that is not an InspectionItemModel reaches the
        /// constructor as null. The tab is selected even when vm is null.
        /// </summary>
        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as DORVERIX.Entities.InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }
    }
}
