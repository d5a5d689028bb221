/*
 * Code-behind for the daily meetings user control; the constructor only loads its XAML-defined
 * layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucDailyMeetings.xaml
    /// </summary>
    public partial class ucDailyMeetings : UserControl
    {
        public ucDailyMeetings()
        {
            InitializeComponent();
        }
    }
}
