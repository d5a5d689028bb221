/*
 * Listens to the ItemInspectionViewModel in its DataContext and, when that model raises
 * GotoChecklist, gives it a checklist view model for the sending item and selects the checklist
 * tab. The handler is moved to each newly loaded model and removed on unload, so a reload does not
 * subscribe twice.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using DORVERIX.Entities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditCrane.xaml
    /// </summary>
    public partial class ucAddEditCrane : UserControl
    {
        /// <summary>
        /// Kept so the handler is removed from the same instance it was added to.
        /// </summary>
        ItemInspectionViewModel vm;
        public ucAddEditCrane()
        {
            InitializeComponent();
            Unloaded += (s, args) =>
            {
                if (vm != null)
                    vm.GotoChecklist -= Vm_GotoChecklist;
            };
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is ItemInspectionViewModel)
                {
                    if (vm != null)
                        vm.GotoChecklist -= Vm_GotoChecklist;
                    vm = (ItemInspectionViewModel)DataContext;
                    vm.GotoChecklist += Vm_GotoChecklist;
                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // A sender that is not an InspectionItemModel reaches the checklist model as null.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }
    }
}
