/*
 * Plain property bag for login, server and session state: credentials, server URL, access and
 * refresh tokens with their UTC expiry times, and session, device, app and last-login details,
 * with no logic of its own.
 */
using System;

namespace LiftingGear_Windows.Classes
{
    public class AppSettings
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ServerUrl { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenExpiryUtc { get; set; }
        public DateTime? RefreshTokenExpiryUtc { get; set; }
        public string SessionId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public DateTime? LastLoginUtc { get; set; }
    }
}
