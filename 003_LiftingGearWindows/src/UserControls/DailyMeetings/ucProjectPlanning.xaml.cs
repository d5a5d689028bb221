/*
 * Code-behind for the project planning grid that asks the DailyMeetingsViewModel to recompute work
 * scope totals after a cell edit.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    public partial class ucProjectPlanning : UserControl
    {
        public ucProjectPlanning()
        {
            InitializeComponent();
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Queued on the dispatcher so the refresh runs after the edit is committed, because
            // the edited value hasn't reached the bound item when CellEditEnding fires.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (DataContext is DailyMeetingsViewModel vm)
                    vm.RefreshWorkScopeTotals();
            }));
        }
    }
}
