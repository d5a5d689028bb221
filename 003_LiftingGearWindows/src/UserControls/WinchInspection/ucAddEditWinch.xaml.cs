/*
 * Code-behind for the winch add/edit control. It sets the UI thread's date format, tracks the
 * ItemInspectionViewModel in its data context, and listens for that model's GotoChecklist event.
 * When the event fires, it builds a checklist view model for the sending item and switches to the
 * checklist tab, and unloading the control detaches the handler.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using System.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls.WinchInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditWinch.xaml
    /// </summary>
    public partial class ucAddEditWinch : UserControl
    {
        private ItemInspectionViewModel vm = null;
        public ucAddEditWinch()
        {
            InitializeComponent();
            // The culture is copied from the current one, and its short date pattern becomes a
            // two-digit day, a two-digit month and a four-digit year joined by hyphens. Assigning
            // it to the current thread changes date formatting for everything on that thread, not
            // only this control.
            System.Globalization.CultureInfo customCulture = System.Globalization.CultureInfo.CreateSpecificCulture(System.Globalization.CultureInfo.CurrentCulture.Name);
            customCulture.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            System.Threading.Thread.CurrentThread.CurrentCulture = customCulture;
            Unloaded += (s, args) => { if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist; };
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is ItemInspectionViewModel)
                {
                    // The control detaches from any earlier view model before taking the new data
                    // context, so a reload never leaves two subscriptions.
                    if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
                    vm = (ItemInspectionViewModel)DataContext;
                    vm.GotoChecklist += Vm_GotoChecklist;

                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The sender is read as an InspectionItemModel, and if it is some other type the
                // new checklist view model receives null.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }
    }
}
