using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Microsoft.Win32;
using System;
using System.Windows;
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;
using System.Windows.Controls;
using Zentanor.CodeBlocks.SQLiteManager;
namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucAddEditItemInspection.xaml
    /// </summary>
    public partial class ucAddEditItemInspection : UserControl
    {
        public ucAddEditItemInspection()
        {
            InitializeComponent();
        }

        ItemInspectionViewModel vm;

        /// <summary>
        /// Loaded runs again each time the control re-enters the tree, so the handler is removed
        /// before it is added.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            vm = this.DataContext as ItemInspectionViewModel;
            if (vm == null) return;
            vm.GotoChecklist -= Vm_GotoChecklist;
            vm.GotoChecklist += Vm_GotoChecklist;
        }

        /// <summary>
        /// A saved item whose type has prompts: its checklist replaces the tabs.
        /// </summary>
        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as InspectionItemModel);
            checklist.DataContext = vm.ChecklistViewModel;
            tabs.Visibility = Visibility.Collapsed;
            checklist.Visibility = Visibility.Visible;
        }
    }
}
