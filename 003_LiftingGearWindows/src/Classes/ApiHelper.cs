/*
 * Sends REST calls to the configured server and deserializes JSON replies into the caller's type.
 * Execute and Execute2 both go through ExecuteWithRetry. It checks the session once, then on each
 * attempt builds a fresh client and request, resends once after a 401 and a token refresh, and
 * turns transport errors and non-2xx codes into exceptions. A GET may be tried up to three times
 * with waits between; other methods get one attempt. The final failure text goes into a
 * lock-guarded static field that successful calls clear, so callers can read it after catching the
 * thrown exception.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace LiftingGear_Windows.Classes
{
    public class ApiHelper
    {
        private static readonly object _lastApiErrorLock = new object();
        /// <summary>
        /// Shared by all calls and threads. It is set only when ExecuteWithRetry gives up and
        /// cleared by any success. The early expired-session exception leaves it unchanged.
        /// </summary>
        private static string _lastApiErrorMessage = string.Empty;

        /// <summary>
        /// Default per-request timeouts in milliseconds: 120 s for GET and 300 s for every other
        /// method. A positive timeoutMilliseconds argument overrides both.
        /// </summary>
        private const int DefaultGetTimeoutMilliseconds = 120000;
        private const int DefaultPostTimeoutMilliseconds = 300000;
        /// <summary>
        /// Counts total attempts, not extra ones: a GET is sent three times at most.
        /// </summary>
        private const int DefaultGetRetryCount = 3;

        public static void ClearLastApiError()
        {
            lock (_lastApiErrorLock)
            {
                _lastApiErrorMessage = string.Empty;
            }
        }

        public static bool HasLastApiError()
        {
            lock (_lastApiErrorLock)
            {
                return !string.IsNullOrWhiteSpace(_lastApiErrorMessage);
            }
        }

        public static string GetLastApiErrorMessage()
        {
            lock (_lastApiErrorLock)
            {
                return _lastApiErrorMessage;
            }
        }

        private static void SetLastApiError(string message)
        {
            lock (_lastApiErrorLock)
            {
                // Blank input is replaced so that HasLastApiError is true whenever a failure was
                // recorded.
                _lastApiErrorMessage = string.IsNullOrWhiteSpace(message)
                    ? "Unknown API error."
                    : message;
            }
        }

        public static T Execute<T>(
            string endPoint,
            Method apiMethod = Method.GET,
            string payload = null,
            Dictionary<string, Object> parameters = null,
            int? timeoutMilliseconds = null) where T : new()
        {
            return ExecuteWithRetry<T>(endPoint, apiMethod, payload, parameters, timeoutMilliseconds);
        }

        /// <summary>
        /// Takes the same path as Execute, but always with the method's default timeout.
        /// </summary>
        public static T Execute2<T>(
            string endPoint,
            Method apiMethod,
            string payload,
            Dictionary<string, Object> parameters = null) where T : new()
        {
            return ExecuteWithRetry<T>(endPoint, apiMethod, payload, parameters, null);
        }

        private static T ExecuteWithRetry<T>(
            string endPoint,
            Method apiMethod,
            string payload,
            Dictionary<string, Object> parameters = null,
            int? timeoutMilliseconds = null) where T : new()
        {
            // Non-GET methods get a single attempt, so this loop never sends a write again, apart
            // from the one resend after a 401 refresh.
            int maxAttempts = ShouldRetry(apiMethod) ? DefaultGetRetryCount : 1;

            Exception lastException = null;
            IRestResponse lastResponse = null;
            bool isPublicEndpoint = IsPublicEndpoint(endPoint);

            // Token validity is checked once before the loop. Public endpoints skip it and are
            // sent without an Authorization header. If the session cannot be renewed and re-login
            // is required, the user is redirected and the call throws before any attempt.
            if (!isPublicEndpoint)
            {
                bool tokenReady = AuthSessionManager.EnsureValidAccessToken();
                if (!tokenReady && AuthSessionManager.IsReLoginRequired)
                {
                    AuthSessionManager.RedirectToLoginForExpiredSession();
                    throw new Exception("Authentication session expired. Please login again.");
                }
            }

            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    // Client and request are rebuilt on each attempt, so each send uses the
                    // current token.
                    RestClient restClient = CreateClient(apiMethod, timeoutMilliseconds);
                    RestRequest restRequest = CreateRequest(endPoint, apiMethod, payload, parameters, isPublicEndpoint);
                    IRestResponse response = restClient.Execute(restRequest);
                    lastResponse = response;

                    // The request is rebuilt because its Authorization header holds the old token.
                    // After a failed refresh the 401 remains the response, fails
                    // IsSuccessfulResponse below, and is not retried because 401 is not transient.
                    if (!isPublicEndpoint && IsUnauthorized(response))
                    {
                        bool refreshed = AuthSessionManager.TryRefreshAfterUnauthorized();
                        if (refreshed)
                        {
                            restRequest = CreateRequest(endPoint, apiMethod, payload, parameters, isPublicEndpoint);
                            response = restClient.Execute(restRequest);
                            lastResponse = response;
                        }
                        else
                        {
                            CommonMethods.LogError("Refresh token failed after 401. Endpoint=" + endPoint + ", Method=" + apiMethod,
                                "ApiHelper.ExecuteWithRetry.RefreshOn401", false);
                            if (AuthSessionManager.IsReLoginRequired)
                            {
                                AuthSessionManager.RedirectToLoginForExpiredSession();
                            }
                        }
                    }

                    // Transport errors are rethrown into the catch below, where lastResponse still
                    // describes them for the retry decision.
                    if (response.ErrorException != null)
                    {
                        throw response.ErrorException;
                    }

                    if (!IsSuccessfulResponse(response))
                    {
                        throw new Exception(BuildResponseErrorMessage(endPoint, response));
                    }

                    // A 2xx with an empty body returns a new T rather than null.
                    if (string.IsNullOrWhiteSpace(response.Content))
                    {
                        ClearLastApiError();
                        return new T();
                    }

                    // Unknown members and nulls in the JSON are ignored. Malformed JSON throws,
                    // and because the response completed with a 2xx, that failure is not retried.
                    T data = JsonConvert.DeserializeObject<T>(response.Content, new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    });

                    // Reached only for non-empty bodies. An empty-body success returns above after
                    // clearing any earlier error.
                    ClearLastApiError();
                    return data == null ? new T() : data;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    CommonMethods.LogError("Attempt " + attempt + " of " + maxAttempts + ", Endpoint=" + endPoint +
                                           ", Method=" + apiMethod + ", Error=" + ex.Message,
                                           "ApiHelper.ExecuteWithRetry", false);

                    // lastResponse is null when no response has been recorded yet, and that counts
                    // as transient. Example: a GET that times out every time runs attempt 1, waits
                    // 2 s, runs attempt 2, waits 5 s, runs attempt 3, then breaks out of the loop.
                    bool shouldRetry = attempt < maxAttempts && IsTransientFailure(lastResponse, ex);
                    if (!shouldRetry)
                    {
                        break;
                    }

                    Thread.Sleep(GetRetryDelayMilliseconds(attempt));
                }
            }

            // The thrown exception carries the last underlying exception as InnerException, and
            // its text is the same one stored for GetLastApiErrorMessage.
            string finalMessage = BuildFinalErrorMessage(endPoint, apiMethod, lastResponse, lastException);
            SetLastApiError(finalMessage);
            throw new Exception(finalMessage, lastException);
        }

        private static RestClient CreateClient(Method apiMethod, int? timeoutMilliseconds = null)
        {
            // A null or non-positive override falls back to the per-method default.
            RestClient restClient = new RestClient
            {
                BaseUrl = new Uri(Globals.BASE_URL),
                Timeout = timeoutMilliseconds.HasValue && timeoutMilliseconds.Value > 0
                    ? timeoutMilliseconds.Value
                    : GetTimeoutMilliseconds(apiMethod)
            };

            return restClient;
        }

        private static RestRequest CreateRequest(string endPoint, Method apiMethod, string payload, Dictionary<string, Object> parameters, bool isPublicEndpoint)
        {
            RestRequest restRequest = new RestRequest(endPoint, apiMethod);
            restRequest.AddHeader("Accept", "application/json");

            // Content-Type is declared only for POST, PUT and PATCH, but payload is attached
            // whenever it is non-empty, whatever the method.
            if (apiMethod == Method.POST || apiMethod == Method.PUT || apiMethod == Method.PATCH)
                restRequest.AddHeader("Content-Type", "application/json");

            if (!isPublicEndpoint)
            {
                string accessToken = AuthSessionManager.GetAccessToken();
                if (!string.IsNullOrWhiteSpace(accessToken))
                {
                    restRequest.AddHeader("Authorization", "Bearer " + accessToken);
                }
            }

            if (!string.IsNullOrEmpty(payload))
                restRequest.AddJsonBody(payload);

            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    restRequest.AddParameter(item.Key, item.Value);
                }
            }

            return restRequest;
        }

        private static int GetTimeoutMilliseconds(Method apiMethod)
        {
            return apiMethod == Method.GET ? DefaultGetTimeoutMilliseconds : DefaultPostTimeoutMilliseconds;
        }

        private static bool ShouldRetry(Method apiMethod)
        {
            return apiMethod == Method.GET;
        }

        private static int GetRetryDelayMilliseconds(int attempt)
        {
            // Wait before the next attempt: 2000 ms after the first attempt and 5000 ms after any
            // later one.
            return attempt <= 1 ? 2000 : 5000;
        }

        private static bool IsSuccessfulResponse(IRestResponse response)
        {
            if (response == null)
            {
                return false;
            }

            int statusCode = (int)response.StatusCode;
            // Accepts either RestSharp's own success flag or a 2xx code, so a 2xx counts even when
            // IsSuccessful is false.
            return response.IsSuccessful || (statusCode >= 200 && statusCode <= 299);
        }

        private static bool IsUnauthorized(IRestResponse response)
        {
            // Only 401 counts; a 403 is an ordinary failure and never leads to a refresh.
            if (response == null) return false;
            return response.StatusCode == HttpStatusCode.Unauthorized
                || response.StatusCode == HttpStatusCode.Unauthorized;
        }

        private static bool IsTransientFailure(IRestResponse response, Exception exception)
        {
            // A missing response, a transport state of TimedOut, Error or Aborted, or a status of
            // 408, 429, 500, 502, 503 or 504 counts as transient. Example: a 503 is retried, but a
            // 404 or 401 is not.
            if (response == null)
            {
                return true;
            }

            if (response.ResponseStatus == ResponseStatus.TimedOut ||
                response.ResponseStatus == ResponseStatus.Error ||
                response.ResponseStatus == ResponseStatus.Aborted)
            {
                return true;
            }

            int statusCode = (int)response.StatusCode;
            return statusCode == 408 || statusCode == 429 || statusCode == 500 || statusCode == 502 || statusCode == 503 || statusCode == 504;
        }

        private static string BuildResponseErrorMessage(string endPoint, IRestResponse response)
        {
            // The 'StatusCode: N' fragment is the text that AiFindingClient.FriendlyStatusMessage
            // and ExtractStatusCode search for. The body is cut to 500 characters.
            if (response == null) return "No response received from API. Endpoint: " + endPoint;

            string content = response.Content;
            if (!string.IsNullOrWhiteSpace(content) && content.Length > 500) content = content.Substring(0, 500);

            return "API request failed. Endpoint: " + endPoint
                   + ", StatusCode: " + (int)response.StatusCode
                   + ", ResponseStatus: " + response.ResponseStatus
                   + (string.IsNullOrWhiteSpace(response.ErrorMessage) ? "" : ", Error: " + response.ErrorMessage)
                   + (string.IsNullOrWhiteSpace(content) ? "" : ", Response: " + content);
        }

        private static string BuildFinalErrorMessage(string endPoint, Method apiMethod, IRestResponse response, Exception exception)
        {
            // When the failure was a non-2xx reply, the appended exception message repeats the
            // endpoint and status, so the code appears twice; ExtractStatusCode reads the first
            // one.
            string message = "API call failed after retry/timeout handling. Endpoint: " + endPoint + ", Method: " + apiMethod;

            if (response != null)
            {
                message += ", StatusCode: " + (int)response.StatusCode + ", ResponseStatus: " + response.ResponseStatus;
            }

            if (exception != null && !string.IsNullOrWhiteSpace(exception.Message))
            {
                message += ", Error: " + exception.Message;
            }

            return message;
        }

        private static bool IsPublicEndpoint(string endPoint)
        {
            string normalized = NormalizeEndpointForComparison(endPoint);
            if (string.IsNullOrWhiteSpace(normalized)) return false;

            // Matches normalized paths exactly. These endpoints skip the token check and are sent
            // without an Authorization header.
            return normalized == "api/authentication/validateuser"
                || normalized == "api/authentication/login"
                   || normalized == "api/authentication/refreshtoken"
                   || normalized == "api/authentication/logout"
                   || normalized == "api/app/getappdata"
                   || normalized == "api/app/verifylatestapp"
                   || normalized == "api/organizationsettings/getorganizationsetting"
                   || normalized == "api/crashreport/savecrashreports";
        }

        private static string NormalizeEndpointForComparison(string endPoint)
        {
            if (string.IsNullOrWhiteSpace(endPoint)) return string.Empty;

            string trimmed = endPoint.Trim();
            int apiIndex = trimmed.IndexOf("/api/", StringComparison.OrdinalIgnoreCase);
            if (apiIndex >= 0)
            {
                trimmed = trimmed.Substring(apiIndex + 1);
            }

            if (trimmed.StartsWith("/")) trimmed = trimmed.Substring(1);
            int queryIndex = trimmed.IndexOf("?", StringComparison.OrdinalIgnoreCase);
            if (queryIndex >= 0) trimmed = trimmed.Substring(0, queryIndex);

            return trimmed.Trim().TrimEnd('/').ToLowerInvariant();
        }
    }
}
