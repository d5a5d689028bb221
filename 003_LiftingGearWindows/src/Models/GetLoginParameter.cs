/*
 * Static holders for the logged-in user's id, role and SystemUser record; FetchDataParam reads
 * SystemUser for the inspector id.
 */
using DORVERIX.Entities;


namespace LiftingGear_Windows.Models
{
    public class GetLoginParameter
    {
        public static string UserId { get; set; }
        public static string UserRole { get; set; }
        public static SystemUser SystemUser { get; set; }
    }
}
