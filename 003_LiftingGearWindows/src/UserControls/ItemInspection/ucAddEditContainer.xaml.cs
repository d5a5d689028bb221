/*
 * Code-behind for the container add/edit screen, whose tabs are driven by an
 * ItemInspectionViewModel. The constructor makes the current thread format short dates as
 * dd-MM-yyyy. On load the control subscribes to the view model's GotoChecklist event. Each time
 * that event fires, a fresh checklist view model is built for the item passed as sender, and the
 * checklist tab is brought to the front.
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
    /// Interaction logic for ucAddEditContainer.xaml
    /// </summary>
    public partial class ucAddEditContainer : UserControl
    {
        /// <summary>
        /// Set only on load when DataContext is an ItemInspectionViewModel; it stays null
        /// otherwise.
        /// </summary>
        ItemInspectionViewModel vm;
        public ucAddEditContainer()
        {
            this.InitializeComponent();
            Unloaded += (s, args) =>
            {
                if (vm != null)
                    vm.GotoChecklist -= Vm_GotoChecklist;
            };
            //Set the current cultures short date pattern as standard
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture(System.Globalization.CultureInfo.CurrentCulture.Name);
            // Only the short date pattern changes; every other format keeps the current culture's
            // settings.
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
                // The item arrives as the event sender, and a sender of any other type gives null
                // here. Each call replaces any earlier checklist view model.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as InspectionItemModel);
            }
            // The tab is selected even when vm is null.
            tabChecklist.IsSelected = true;
        }
    }
}
