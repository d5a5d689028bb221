/*
 * Plain data shapes exchanged with the authentication API: the login, refresh-token and logout
 * requests, the login and diagnostics responses, the user details returned at login, and the error
 * body. They hold no logic. DeviceId and AppType appear in the login, refresh and logout requests
 * alike.
 */
using System;

namespace LiftingGear_Windows.Models.Auth
{
    public class ApiErrorResponse
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
    public class ApiLoginRequest
    {
        public string LoginId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
    }

    public class ApiLoginResponse
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        /// <summary>
        /// These are plain DateTime values and no kind is enforced here; only the names mark them
        /// as UTC.
        /// </summary>
        public DateTime AccessTokenExpiryUtc { get; set; }
        public DateTime RefreshTokenExpiryUtc { get; set; }
        public string SessionId { get; set; }
        public AuthUserInfo User { get; set; }
    }

    public class AuthDiagnosticsResponse
    {
        public bool IsAuthenticated { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string RoleName { get; set; }
        public string DeviceId { get; set; }
        public string SessionId { get; set; }
        /// <summary>
        /// Nullable, so a reply without a server time leaves this null.
        /// </summary>
        public DateTime? ServerUtcNow { get; set; }
    }
    public class AuthUserInfo
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Nullable, so a missing inspector id stays null instead of becoming 0.
        /// </summary>
        public int? InspectorId { get; set; }
        public string RoleId { get; set; }
        public string RoleName { get; set; }
        public string CompanyId { get; set; }
        public string ProjectId { get; set; }
    }
    public class RefreshTokenRequest
    {
        public string RefreshToken { get; set; }
        public string DeviceId { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
    }
    public class LogoutRequest
    {
        public string RefreshToken { get; set; }
        public string DeviceId { get; set; }
        public string AppType { get; set; }
    }

}
