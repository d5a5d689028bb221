/*
 * Listens for an ItemInspectionViewModel's GotoChecklist event while the control is loaded. It
 * answers by building a checklist view model for the event's sender and switching to the checklist
 * tab. The vm field remembers which view model holds the handler, so the subscription can be
 * removed on unload or on reload.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditPlanned.xaml
    /// </summary>
    public partial class ucAddEditPlanned : UserControl
    {
        ItemInspectionViewModel vm;
        public ucAddEditPlanned()
        {
            InitializeComponent();
            // This lets the subscription made on load be dropped when the control is unloaded.
            Unloaded += UserControl_Unloaded;
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            {
                vm.GotoChecklist -= Vm_GotoChecklist;
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                if (this.DataContext is ItemInspectionViewModel)
                {
                    if (vm != null)
                    {
                        // Detaching from the old view model first stops a second load from making
                        // each event run the handler twice.
                        vm.GotoChecklist -= Vm_GotoChecklist;
                    }
                    vm = (ItemInspectionViewModel)this.DataContext;
                    vm.GotoChecklist += Vm_GotoChecklist;
                }
            }
        }
        private void Vm_GotoChecklist(object sender, System.EventArgs e)
        {
            if(vm!=null)
            {
                // If sender is not an InspectionItemModel, the as-cast passes null to the
                // checklist view model.
                vm.ChecklistViewModel = new ViewModels.ItemInspection.InspectionChecklistViewModel(sender as InspectionItemModel);
            }
            // The tab is switched even when vm is null.
            tabChecklist.IsSelected = true;
        }
    }
}
