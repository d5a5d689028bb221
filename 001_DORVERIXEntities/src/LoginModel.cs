/*
 * Holds a login id and password as plain auto-properties with no change notification.
 */
namespace DORVERIX.Entities
{
    public class LoginModel
    {
        public string LoginId { get; set; }
        public string Password { get; set; }
    }
}
