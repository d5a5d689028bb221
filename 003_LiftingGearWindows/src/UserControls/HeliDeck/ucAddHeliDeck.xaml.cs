/*
 * Code-behind for the add helideck form: it listens for GotoChecklist on the HelideckViewModel in
 * DataContext and switches to the checklist tab when raised.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Models;
using System.Windows.Automation;

namespace LiftingGear_Windows.UserControls.HeliDeck
{
    /// <summary>
    /// Interaction logic for ucAddHeliDeck.xaml
    /// </summary>
    public partial class ucAddHeliDeck : UserControl
    {
        LiftingGear_Windows.ViewModels.HelideckViewModel _vm;
        public ucAddHeliDeck()
        {
            InitializeComponent();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as LiftingGear_Windows.ViewModels.HelideckViewModel;
            // A non-HelideckViewModel DataContext leaves the earlier subscription in place.
            if (vm == null) return;

            if (_vm != null)
                _vm.GotoChecklist -= Vm_GotoChecklist;

            _vm = vm;
            // Removing first keeps exactly one handler when the same view model is loaded again.
            _vm.GotoChecklist -= Vm_GotoChecklist;
            _vm.GotoChecklist += Vm_GotoChecklist;
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            tabChecklist.IsSelected = true;
            // Also sets the view model's tab index to 1 so it matches the checklist tab.
            if (_vm != null)
                _vm.SelectedTabIndex = 1;
        }
    }
}
