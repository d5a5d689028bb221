/*
 * Code-behind that connects the UTM inspection add/edit control to its UTMInspectionViewModel. On
 * load it subscribes to the view model's GotoChecklist event, and on unload it unsubscribes, so a
 * control that has left the visual tree stops receiving that event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.UTMInspections
{
    /// <summary>
    /// Interaction logic for ucAddEditUTMInspection.xaml
    /// </summary>
    public partial class ucAddEditUTMInspection : UserControl
    {
        private UTMInspectionViewModel vm = null;
        public ucAddEditUTMInspection()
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
                if (DataContext is UTMInspectionViewModel)
                {
                    // Loaded can fire more than once, and the data context may have changed since
                    // the last time, so the previous view model is detached first to keep a single
                    // subscription at a time.
                    if (vm != null)
                        vm.GotoChecklist -= Vm_GotoChecklist;
                    vm = (UTMInspectionViewModel)DataContext;
                    vm.GotoChecklist += Vm_GotoChecklist;

                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
        }
    }
}
