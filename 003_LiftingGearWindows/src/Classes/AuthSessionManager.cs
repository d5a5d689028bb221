/*
 * Keeps a client login session with an authentication API and exposes its state to the rest of the
 * app. Login posts credentials and stores the returned tokens. EnsureValidAccessToken and
 * TryRefreshAfterUnauthorized renew the access token with the stored refresh token, and Logout
 * notifies the server and then clears local state. Every auth call goes through
 * ExecuteAuthRequest, which turns a non-2xx reply into an exception whose message carries the
 * status code. IsAuthenticationRejection later reads that message to decide whether a failed
 * refresh ends the session, and MarkSessionForReLogin sets a flag that
 * RedirectToLoginForExpiredSession reads to send the UI back to login.
 */
using System;
using System.Windows;
using LiftingGear_Windows.Models.Auth;
using Newtonsoft.Json;
using RestSharp;

namespace LiftingGear_Windows.Classes
{
    public static class AuthSessionManager
    {
        /// <summary>
        /// Per-request timeout of 60 seconds, applied to each RestClient built in
        /// ExecuteAuthRequest.
        /// </summary>
        private const int AuthTimeoutMilliseconds = 60000;
        /// <summary>
        /// An access token counts as expired this many minutes early. For example, with an expiry
        /// at 10:05 UTC and the time now 10:03:30, refreshAt is 10:05:30, which is past the expiry,
        /// so the token is refreshed.
        /// </summary>
        private const int AccessTokenRefreshGraceMinutes = 2;
        private static readonly object _refreshLock = new object();
        /// <summary>
        /// Set by MarkSessionForReLogin and cleared only by a successful Login; Logout leaves it
        /// unchanged.
        /// </summary>
        private static bool _reLoginRequired = false;
        /// <summary>
        /// Set under _loginRedirectLock so that only one redirect is dispatched at a time. It is
        /// reset by Login, or by the dispatched action when no MainWindow is found or the redirect
        /// throws.
        /// </summary>
        private static bool _loginRedirectInProgress = false;
        private static readonly object _loginRedirectLock = new object();

        public static bool IsReLoginRequired => _reLoginRequired;

        public static ApiLoginResponse Login(string loginId, string password)
        {
            try
            {
                EnsureServerUrlIsAvailable();

                string deviceId = CommonMethods.GetOrCreateDeviceId();
                AppSettings settings = CommonMethods.GetAppSettings() ?? new AppSettings();

                // A null settings object was replaced with a new AppSettings above, so the
                // machine-name, "Desktop" and fixed-version fallbacks apply when nothing is
                // stored. LoginId and UserName both carry the same value.
                ApiLoginRequest requestBody = new ApiLoginRequest
                {
                    LoginId = loginId,
                    UserName = loginId,
                    Password = password,
                    DeviceId = deviceId,
                    DeviceName = string.IsNullOrWhiteSpace(settings.DeviceName) ? Environment.MachineName : settings.DeviceName,
                    AppType = string.IsNullOrWhiteSpace(settings.AppType) ? "Desktop" : settings.AppType,
                    AppVersion = string.IsNullOrWhiteSpace(settings.AppVersion) ? "1.0.2" : settings.AppVersion,
                };

                ApiLoginResponse response = ExecuteAuthRequest<ApiLoginResponse>("api/authentication/Login", requestBody);

                // ExecuteAuthRequest returns null for an empty 2xx body, so an empty reply also
                // ends up here.
                if (response == null || string.IsNullOrWhiteSpace(response.AccessToken))
                    throw new Exception("Secure login failed. Access token was not returned by API.");

                CommonMethods.SaveAuthSession(response);
                // Clearing both flags lets a later expiry mark the session and trigger a redirect
                // again.
                _reLoginRequired = false;
                lock (_loginRedirectLock)
                {
                    _loginRedirectInProgress = false;
                }
                return response;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AuthSessionManager.Login", false);
                // The exception is logged and rethrown, so callers must handle login failures
                // themselves.
                throw;
            }
        }

        public static string GetAccessToken()
        {
            AppSettings settings = CommonMethods.GetAppSettings();
            // Returns the stored token without checking its expiry; call EnsureValidAccessToken
            // first when freshness matters.
            return settings?.AccessToken;
        }

        public static bool HasValidAccessToken()
        {
            AppSettings settings = CommonMethods.GetAppSettings();
            return HasValidAccessToken(settings);
        }

        /// <summary>
        /// Checks, refreshes if needed, and checks again inside _refreshLock, so concurrent callers
        /// trigger at most one refresh per expiry.
        /// </summary>
        public static bool EnsureValidAccessToken()
        {
            try
            {
                AppSettings settings = CommonMethods.GetAppSettings();

                // When offline, it returns false without clearing anything, so the stored session
                // survives a lost connection. Only when online is the session marked for re-login.
                if (!HasUsableRefreshToken(settings))
                {
                    if (!InternetChecker.CheckForInternetConnection()) return false;
                    MarkSessionForReLogin();
                    return false;
                }

                // Fast path without taking the lock when the token is still outside the grace
                // window.
                if (HasValidAccessToken(settings))
                    return true;

                lock (_refreshLock)
                {
                    // Settings are re-read because another thread may have refreshed or cleared
                    // the session while this one waited for the lock.
                    settings = CommonMethods.GetAppSettings();

                    if (!HasUsableRefreshToken(settings))
                    {
                        if (!InternetChecker.CheckForInternetConnection()) return false;
                        MarkSessionForReLogin();
                        return false;
                    }

                    if (HasValidAccessToken(settings))
                        return true;

                    // The network call runs while holding the lock, so other callers wait up to
                    // the request timeout.
                    return RefreshAccessTokenInternal(settings);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AuthSessionManager.EnsureValidAccessToken", false);
                return false;
            }
        }

        /// <summary>
        /// Refreshes even if the stored access token looks valid, since the server has already
        /// rejected it. There is no internet check, so a missing refresh token always marks the
        /// session for re-login.
        /// </summary>
        public static bool TryRefreshAfterUnauthorized()
        {
            try
            {
                AppSettings settings = CommonMethods.GetAppSettings();
                if (!HasUsableRefreshToken(settings))
                {
                    MarkSessionForReLogin();
                    return false;
                }

                lock (_refreshLock)
                {
                    settings = CommonMethods.GetAppSettings();
                    if (!HasUsableRefreshToken(settings))
                    {
                        MarkSessionForReLogin();
                        return false;
                    }

                    return RefreshAccessTokenInternal(settings);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AuthSessionManager.TryRefreshAfterUnauthorized", false);
                return false;
            }
        }

        public static void Logout()
        {
            try
            {
                AppSettings settings = CommonMethods.GetAppSettings();

                // Without a stored refresh token, no server call is made and only local state is
                // cleared.
                if (settings != null && !string.IsNullOrWhiteSpace(settings.RefreshToken))
                {
                    LogoutRequest requestBody = new LogoutRequest
                    {
                        RefreshToken = settings.RefreshToken,
                        DeviceId = settings.DeviceId,
                        AppType = string.IsNullOrWhiteSpace(settings.AppType) ? "Desktop" : settings.AppType,
                    };

                    // Best effort call only. Local logout must happen even if API is unavailable.
                    try
                    {
                        ExecuteAuthRequest<object>("api/authentication/Logout", requestBody);
                    }
                    catch (Exception logoutApiError)
                    {
                        CommonMethods.LogError(logoutApiError.Message, "AuthSessionManager.Logout.ApiCall", false);
                    }
                }
            }
            finally
            {
                // Runs even if reading settings throws; that exception still propagates after the
                // session is cleared.
                CommonMethods.ClearAuthSession();
            }
        }

        /// <summary>
        /// Never throws. A failed refresh closes the session only on a recognized rejection, so
        /// timeouts and network errors leave the tokens in place for a later retry.
        /// </summary>
        private static bool RefreshAccessTokenInternal(AppSettings settings)
        {
            try
            {
                EnsureServerUrlIsAvailable();

                RefreshTokenRequest requestBody = new RefreshTokenRequest
                {
                    RefreshToken = settings.RefreshToken,
                    DeviceId = settings.DeviceId,
                    AppType = string.IsNullOrWhiteSpace(settings.AppType) ? "Desktop" : settings.AppType,
                    AppVersion = string.IsNullOrWhiteSpace(settings.AppVersion) ? "1.0.2" : settings.AppVersion,
                };

                ApiLoginResponse response = ExecuteAuthRequest<ApiLoginResponse>("api/authentication/RefreshToken", requestBody);

                if (response == null || string.IsNullOrWhiteSpace(response.AccessToken))
                {
                    CommonMethods.LogError("Refresh token API did not return a valid access token.", "AuthSessionManager.RefreshAccessTokenInternal", false);
                    return false;
                }

                CommonMethods.SaveAuthSession(response);
                return true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AuthSessionManager.RefreshAccessTokenInternal", false);

                // Only a definite refresh rejection means the session should be closed.
                if (IsAuthenticationRejection(ex.Message))
                {
                    MarkSessionForReLogin();
                }

                return false;
            }
        }

        /// <summary>
        /// A token with no expiry is treated as invalid, which forces a refresh.
        /// </summary>
        private static bool HasValidAccessToken(AppSettings settings)
        {
            if (settings == null) return false;
            if (string.IsNullOrWhiteSpace(settings.AccessToken)) return false;
            if (!settings.AccessTokenExpiryUtc.HasValue) return false;

            DateTime refreshAt = DateTime.UtcNow.AddMinutes(AccessTokenRefreshGraceMinutes);
            return settings.AccessTokenExpiryUtc.Value > refreshAt;
        }

        /// <summary>
        /// Unlike the access token check, no grace period is applied here.
        /// </summary>
        private static bool HasUsableRefreshToken(AppSettings settings)
        {
            if (settings == null) return false;
            if (string.IsNullOrWhiteSpace(settings.RefreshToken)) return false;
            if (!settings.RefreshTokenExpiryUtc.HasValue) return false;
            return settings.RefreshTokenExpiryUtc.Value > DateTime.UtcNow;
        }

        private static T ExecuteAuthRequest<T>(string endpoint, object body)
        {
            RestClient client = new RestClient
            {
                BaseUrl = new Uri(Globals.BASE_URL),
                Timeout = AuthTimeoutMilliseconds
            };

            RestRequest request = new RestRequest(endpoint, Method.POST);
            request.AddHeader("Accept", "application/json");
            request.AddHeader("Content-Type", "application/json");

            string json = JsonConvert.SerializeObject(body);
            request.AddParameter("application/json", json, ParameterType.RequestBody);

            IRestResponse response = client.Execute(request);

            if (response == null)
                throw new Exception("No response received from authentication API. Endpoint: " + endpoint);

            // Transport errors are rethrown as they are. Their message lacks "StatusCode:", so
            // IsAuthenticationRejection ignores them.
            if (response.ErrorException != null)
                throw response.ErrorException;

            int statusCode = (int)response.StatusCode;

            // Status 0 (no HTTP reply) also fails this range check.
            if (statusCode < 200 || statusCode > 299)
            {
                // This method is only used by auth endpoints. Return the exact auth error.
                throw new Exception(BuildAuthErrorMessage(endpoint, response));
            }

            // Logout uses object because it does not read the response body.
            if (typeof(T) == typeof(object))
                return default(T);

            if (string.IsNullOrWhiteSpace(response.Content))
                return default(T);

            // Unknown JSON fields are ignored, so extra server fields do not break parsing.
            return JsonConvert.DeserializeObject<T>(response.Content, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            });
        }

        private static string BuildAuthErrorMessage(string endpoint, IRestResponse response)
        {
            string content = response.Content;
            // The response text is cut to 500 characters to keep logged messages bounded.
            if (!string.IsNullOrWhiteSpace(content) && content.Length > 500)
                content = content.Substring(0, 500);

            // The "StatusCode: NNN" wording is what IsAuthenticationRejection matches after
            // lowercasing, so changing it changes which failures end the session.
            string message = "Authentication API request failed. Endpoint: " + endpoint +
                             ", StatusCode: " + ((int)response.StatusCode) +
                             ", ResponseStatus: " + response.ResponseStatus;

            if (!string.IsNullOrWhiteSpace(response.ErrorMessage))
                message += ", Error: " + response.ErrorMessage;

            if (!string.IsNullOrWhiteSpace(content))
                message += ", Response: " + content;

            return message;
        }

        private static bool IsAuthenticationRejection(string message)
        {
            if (string.IsNullOrWhiteSpace(message)) return false;

            message = message.ToLowerInvariant();
            // Status 400, 401 and 403 always count as rejections. Any other 4xx counts only if the
            // message contains invalid, expired or revoked. For example, 409 with "token expired"
            // counts, but 429 with neither word does not. 5xx never counts.
            return message.Contains("statuscode: 400")
                || message.Contains("statuscode: 401")
                || message.Contains("statuscode: 403")
                || (message.Contains("statuscode: 4")
                    && (message.Contains("invalid")
                        || message.Contains("expired")
                        || message.Contains("revoked")));
        }

        private static void EnsureServerUrlIsAvailable()
        {
            // Callers run this inside try blocks, so the exception ends up logged there.
            if (string.IsNullOrWhiteSpace(Globals.BASE_URL))
                throw new Exception("Server URL is not configured. Please configure API server settings first.");
        }

        /// <summary>
        /// Probes the current token against a diagnostics endpoint through ApiHelper rather than
        /// ExecuteAuthRequest. Failures are logged and rethrown.
        /// </summary>
        public static AuthDiagnosticsResponse TestCurrentTokenWithApiHelper()
        {
            try
            {
                AuthDiagnosticsResponse response = ApiHelper.Execute<AuthDiagnosticsResponse>(
                    "api/AuthDiagnostics/Me");
                return response;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AuthSessionManager.TestCurrentTokenWithApiHelper", false);
                throw;
            }
        }

        private static void MarkSessionForReLogin()
        {
            _reLoginRequired = true;
            // Clearing the stored tokens makes later HasUsableRefreshToken checks fail without a
            // network call.
            CommonMethods.ClearAuthSession();
        }

        /// <summary>
        /// Does nothing unless a re-login was marked. The check-and-set under the lock lets only
        /// one caller dispatch. BeginInvoke queues the work, so this returns before the redirect
        /// runs.
        /// </summary>
        public static void RedirectToLoginForExpiredSession()
        {
            if (!_reLoginRequired)
                return;

            lock (_loginRedirectLock)
            {
                if (_loginRedirectInProgress)
                    return;

                _loginRedirectInProgress = true;
            }

            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        MainWindow mainWindow = null;

                        // Uses the first MainWindow found among the open windows.
                        foreach (Window window in Application.Current.Windows)
                        {
                            mainWindow = window as MainWindow;
                            if (mainWindow != null)
                                break;
                        }

                        if (mainWindow != null)
                        {
                            // After a successful handoff, the in-progress flag stays set until
                            // Login clears it, which blocks repeat redirects.
                            mainWindow.RedirectToLoginForExpiredSession();
                        }
                        else
                        {
                            lock (_loginRedirectLock)
                            {
                                // With no MainWindow to redirect, the flag is reset so a later
                                // call can try again.
                                _loginRedirectInProgress = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "AuthSessionManager.RedirectToLoginForExpiredSession", false);

                        lock (_loginRedirectLock)
                        {
                            _loginRedirectInProgress = false;
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                // If queuing on the dispatcher fails, the flag is reset so the redirect can be
                // attempted again.
                CommonMethods.LogError(ex.Message, "AuthSessionManager.RedirectToLoginForExpiredSession", false);

                lock (_loginRedirectLock)
                {
                    _loginRedirectInProgress = false;
                }
            }
        }
    }
}
