/*
 * Declares an empty DailyMeetings model with no members.
 */
namespace LiftingGear_Windows.Models
{
    public class DailyMeetings
    {
    }
}
