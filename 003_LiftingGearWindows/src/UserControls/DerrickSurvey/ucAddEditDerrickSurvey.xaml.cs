/*
 * Hosts the add/edit derrick survey form: on load it takes an ItemInspectionViewModel from
 * DataContext and listens for its GotoChecklist event, which builds a checklist view model and
 * switches to the checklist tab.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Automation;
using System.Globalization;
using System.Threading;
using MaterialDesignThemes.Wpf;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls.DerrickSurvey
{
    /// <summary>
    /// Interaction logic for ucAddEditDerrickSurvey.xaml
    /// </summary>
    public partial class ucAddEditDerrickSurvey : UserControl
    {
        LiftingGear_Windows.ViewModels.ItemInspectionViewModel vm;
        public ucAddEditDerrickSurvey()
        {
            InitializeComponent();
            // Copies the current culture but forces short dates to day-month-year, so day 5 of
            // month 3 shows as 05-03-yyyy; it is set on the thread, so it affects all later
            // formatting there.
            CultureInfo info = CultureInfo.CreateSpecificCulture(
                CultureInfo.CurrentCulture.Name);
            info.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            System.Threading.Thread.CurrentThread.CurrentCulture = info;
            // Detaches on unload so the view model's event no longer holds this control.
            this.Unloaded += (s, args) =>
            {
                if (vm != null)
                    vm.GotoChecklist -= Vm_GotoChecklist;
            };
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Drops the handler from the previous view model first, so a repeated Loaded never
            // subscribes twice.
            if (vm != null)
                vm.GotoChecklist -= Vm_GotoChecklist;
            if (this.DataContext != null)
            {
                vm = (LiftingGear_Windows.ViewModels.ItemInspectionViewModel)this.DataContext;
                vm.GotoChecklist += Vm_GotoChecklist;
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if(vm != null)
            {
                // A new checklist view model is built per request; a sender that is not an
                // InspectionItemModel arrives as null.
                vm.ChecklistViewModel = new LiftingGear_Windows.ViewModels.ItemInspection.InspectionChecklistViewModel(sender as InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }
    }
}
