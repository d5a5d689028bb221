/*
 * Code-behind for a daily meetings data user control that only initializes its XAML content.
 */
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    public partial class ucAddEditDailyMeetingsData : UserControl
    {
        public ucAddEditDailyMeetingsData()
        {
            InitializeComponent();
        }
    }
}
