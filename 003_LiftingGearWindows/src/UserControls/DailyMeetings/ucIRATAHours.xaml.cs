/*
 * Code-behind for the IRATA hours user control: the constructor loads its XAML layout, while the
 * grid's cell-change handler and the combo's loaded handler take no action.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucIRATAHours.xaml
    /// </summary>
    public partial class ucIRATAHours : System.Windows.Controls.UserControl
    {
        public ucIRATAHours()
        {
            InitializeComponent();
        }

        private void dataGridItems_CurrentCellChanged(object sender, EventArgs e)
        {
        }

        private void UsmanCombo_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
