using System.Collections.Generic;

namespace DORVERIX.Entities
{
    /// <summary>
    /// The user that api/authentication/validateUser returns and the local Login table keeps.
    /// Plain record like UserRole, with no change notification.
    /// </summary>
    public class SystemUser
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public int? InspectorId { get; set; }
        public string UserRole { get; set; }
        public List<UserRole> UserRoles { get; set; }
        public bool IsActiveForMobile { get; set; }
    }
}
