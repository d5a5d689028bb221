/*
 * Code-behind for the lifting-equipment add/edit screen, which works like the container one. The
 * constructor sets the thread's short date pattern to dd-MM-yyyy. Loading with an
 * ItemInspectionViewModel hooks its GotoChecklist event. That event then builds a new checklist
 * view model from the sender item and switches to the checklist tab.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditLiftingEquipment.xaml
    /// </summary>
    public partial class ucAddEditLiftingEquipment : UserControl
    {
        /// <summary>
        /// Assigned in UserControl_Loaded, and only when DataContext is an ItemInspectionViewModel;
        /// otherwise it remains null.
        /// </summary>
        ItemInspectionViewModel vm;
        public ucAddEditLiftingEquipment()
        {
            this.InitializeComponent();
            Unloaded += (s, args) =>
            {
                if (vm != null)
                    vm.GotoChecklist -= Vm_GotoChecklist;
            };
            //Set the current cultures short date pattern as standard
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture(System.Globalization.CultureInfo.CurrentCulture.Name);
            // Dates shown with the short pattern on this thread then read day-month-year with
            // dashes, whatever the culture's own order is.
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                if (this.DataContext is ItemInspectionViewModel)
                {
                    if (vm != null)
                        vm.GotoChecklist -= Vm_GotoChecklist;
                    vm = (ItemInspectionViewModel)this.DataContext;

                    //Subscribe for event in tab
                    vm.GotoChecklist += Vm_GotoChecklist;

                }
                else
                {

                }
            }
        }

        /// <summary>
        /// Go to next tab checklist tab also to load data for selected inspection item from tab chklist to edit wit will be passed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The sender is cast with "as", so a sender that is not an InspectionItemModel
                // reaches the constructor as null. A new instance replaces the previous one on
                // every call.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as InspectionItemModel);
            }
            // Tab selection does not depend on vm being set.
            tabChecklist.IsSelected = true;
        }
    }
}
