/*
 * Asks the server's AI endpoint to reword an inspection finding and reports the outcome through an
 * AiSuggestResult instead of an exception. TrySuggest checks the request and server URL, makes
 * sure a token is available, and posts the JSON through ExecuteImproveRequest. It posts once more
 * if a 401 is followed by a successful token refresh. Failures are turned into user-facing text by
 * FriendlyStatusMessage, which reads both numeric codes and 'StatusCode: N' text inside messages,
 * the form ApiHelper builds its errors in. ReadWording then pulls trimmed suggestion text out of a
 * successful response.
 */
using ApiManager.Requests;
using ApiManager.Response;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// AI wording client. Calls the server-side AI endpoint with the request DTO shape for
    /// ImproveFindingRequest. Resilient by design: any failure (service not
    /// deployed yet, timeout, auth, validation, network) returns a failed result with a
    /// friendly message and never throws, so callers can keep the original wording.
    /// </summary>
    public class AiFindingClient
    {
        /// <summary>
        /// Passed straight to RestSharp's Timeout, so it is in milliseconds: each post may wait up
        /// to 45 seconds, and a 401 followed by a resend can take up to twice that.
        /// </summary>
        public const int RequestTimeoutMilliseconds = 45000;

        public AiSuggestResult TrySuggest(ImproveFindingRequest request)
        {
            AiSuggestResult result = new AiSuggestResult();
            try
            {
                // A null request is not flagged as a connectivity failure; it gets only the
                // generic message.
                if (request == null)
                {
                    result.ErrorMessage = "AI wording could not be loaded. Your text is unchanged.";
                    return result;
                }

                // Checked before ExecuteImproveRequest builds a Uri from BASE_URL, so a missing
                // setting gives a readable message and the connectivity flag instead of an
                // exception from the Uri constructor.
                if (string.IsNullOrWhiteSpace(Globals.BASE_URL))
                {
                    result.IsConnectivityFailure = true;
                    result.ErrorMessage = "Server URL is not configured. Please configure API server settings first.";
                    return result;
                }

                // Its result is not checked here; if the token is still unusable, the server's 401
                // leads to the single refresh-and-resend below.
                AuthSessionManager.EnsureValidAccessToken();

                string json = JsonConvert.SerializeObject(request);
                IRestResponse response = ExecuteImproveRequest(json);
                // There is one resend at most, and only for a 401 after
                // TryRefreshAfterUnauthorized reports success. ExecuteImproveRequest reads the
                // access token again, so the second post carries the refreshed token while reusing
                // the same serialized body. A 403 or a failed refresh keeps the original response.
                if (response != null && IsUnauthorized(response) && AuthSessionManager.TryRefreshAfterUnauthorized())
                {
                    response = ExecuteImproveRequest(json);
                }

                if (response == null)
                {
                    result.IsConnectivityFailure = true;
                    result.ErrorMessage = "Unable to reach the AI service. Your text is unchanged.";
                    return result;
                }

                // Recorded before the transport check so callers see it on every path past this
                // point; RestSharp reports 0 when no HTTP reply arrived.
                result.StatusCode = (int)response.StatusCode;

                // Transport failures pass code 0, so the message is chosen only from the error
                // text: text containing 'Unable to connect' gives the unreachable message, and
                // unmatched text gives the generic one.
                if (response.ErrorException != null || response.ResponseStatus != ResponseStatus.Completed)
                {
                    result.IsConnectivityFailure = true;
                    result.ErrorMessage = FriendlyStatusMessage(0, response.ErrorMessage);
                    return result;
                }

                // Example: a 404 logs the first 300 characters of the body and returns 'AI service
                // is not available on this server yet'. The connectivity flag below is set only
                // when the code is 0.
                if (result.StatusCode < 200 || result.StatusCode > 299)
                {
                    result.ErrorMessage = FriendlyStatusMessage(result.StatusCode, response.Content);
                    result.IsConnectivityFailure = result.StatusCode == 0;
                    CommonMethods.LogError("AI improve failed. StatusCode=" + result.StatusCode +
                                           ", Endpoint=" + AppConstants.AI_IMPROVE_FINDING +
                                           ", Response=" + Truncate(response.Content, 300),
                                           "AiFindingClient.TrySuggest", false);
                    return result;
                }

                // A 2xx with no body counts as success with an empty response: ErrorMessage stays
                // null and ReadWording will report no suggestion.
                if (string.IsNullOrWhiteSpace(response.Content))
                {
                    result.Response = new ImproveFindingResponse();
                    return result;
                }

                // Unknown or null fields are ignored, and a body of literal null becomes an empty
                // response, so Response is not null on this path. Malformed JSON throws and lands
                // in the catch block.
                result.Response = JsonConvert.DeserializeObject<ImproveFindingResponse>(
                    response.Content, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    }) ?? new ImproveFindingResponse();
                return result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AiFindingClient.TrySuggest", false);
                // Connectivity is judged from the exception's full ToString text, which includes
                // inner exceptions, while the shown message is built from ex.Message alone.
                result.IsConnectivityFailure = IsConnectivityFailure(ex);
                result.ErrorMessage = FriendlyError(ex);
                return result;
            }
        }

        /// <summary>
        /// Builds a new client per call and reads the token each time, which lets the resend in
        /// TrySuggest pick up a refreshed token. The JSON string is attached as the raw request
        /// body.
        /// </summary>
        private static IRestResponse ExecuteImproveRequest(string json)
        {
            RestClient restClient = new RestClient
            {
                BaseUrl = new Uri(Globals.BASE_URL),
                Timeout = RequestTimeoutMilliseconds
            };

            RestRequest restRequest = new RestRequest(AppConstants.AI_IMPROVE_FINDING, Method.POST);
            restRequest.AddHeader("Accept", "application/json");
            restRequest.AddHeader("Content-Type", "application/json");

            string token = AuthSessionManager.GetAccessToken();
            if (!string.IsNullOrWhiteSpace(token))
            {
                restRequest.AddHeader("Authorization", "Bearer " + token);
            }

            restRequest.AddParameter("application/json", json, ParameterType.RequestBody);

            return restClient.Execute(restRequest);
        }

        /// <summary>
        /// Only 401 leads to a refresh; a 403 is reported as a session problem with no resend.
        /// </summary>
        private static bool IsUnauthorized(IRestResponse response)
        {
            return response != null && response.StatusCode == HttpStatusCode.Unauthorized;
        }

        /// <summary>
        /// Extract the suggested wording from the response. The recommended action only counts
        /// as a suggestion when it was requested, so a half-completed observation can be expanded
        /// while the corrective action stays empty.
        /// </summary>
        public AiWording ReadWording(ImproveFindingResponse response, bool sentRecommended)
        {
            AiWording wording = new AiWording();
            if (response == null)
            {
                return wording;
            }

            // The disclaimer is kept as sent, while both wording fields are trimmed so
            // whitespace-only text counts as empty.
            wording.Disclaimer = response.Disclaimer ?? string.Empty;
            wording.Observation = (response.ImprovedObservation ?? string.Empty).Trim();
            wording.RecomendedActions = (response.ImprovedRecommendedAction ?? string.Empty).Trim();

            // Example: Observation '' and RecomendedActions 'Replace sling' with sentRecommended
            // false gives HasSuggestion false; with sentRecommended true it gives true.
            wording.HasSuggestion = !string.IsNullOrWhiteSpace(wording.Observation) ||
                                    (sentRecommended && !string.IsNullOrWhiteSpace(wording.RecomendedActions));
            return wording;
        }

        /// <summary>
        /// Uses case-insensitive substring checks over ex.ToString(). A message such as ApiHelper's
        /// '..., StatusCode: 0, ResponseStatus: Error' matches the first test. A null exception
        /// checks an empty string and returns false.
        /// </summary>
        public static bool IsConnectivityFailure(Exception ex)
        {
            string message = ex == null ? string.Empty : ex.ToString();
            if (message.IndexOf("StatusCode: 0", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            if (message.IndexOf("ResponseStatus: TimedOut", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            if (message.IndexOf("Unable to connect", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            if (message.IndexOf("The remote name could not be resolved", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            if (message.IndexOf("No such host", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            if (message.IndexOf("actively refused", StringComparison.OrdinalIgnoreCase) >= 0) { return true; }
            return false;
        }

        public static string FriendlyError(Exception ex)
        {
            string message = ex == null ? string.Empty : ex.Message;
            // Pulls the first 'StatusCode: N' number out of the message, or 0, and lets
            // FriendlyStatusMessage choose from both that number and the message text.
            return FriendlyStatusMessage(ExtractStatusCode(message), message);
        }

        public static string FriendlyStatusMessage(int statusCode, string rawMessage)
        {
            // Branches run in order and the first match wins; each one tests the numeric code and
            // then 'StatusCode: N' text in rawMessage. Example: code 0 with text 'StatusCode: 503'
            // reaches the 5xx branch, while code 429 with no matching text falls through to the
            // generic message.
            if (statusCode == 404 ||
                (!string.IsNullOrWhiteSpace(rawMessage) &&
                 (rawMessage.IndexOf("StatusCode: 404", StringComparison.OrdinalIgnoreCase) >= 0 ||
                  rawMessage.IndexOf("No type was found that matches the controller", StringComparison.OrdinalIgnoreCase) >= 0)))
            {
                return "AI service is not available on this server yet. Your text is unchanged.";
            }
            if (statusCode == 422 || (!string.IsNullOrWhiteSpace(rawMessage) && rawMessage.IndexOf("StatusCode: 422", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return "The AI wording did not pass validation. Your text was not changed.";
            }
            if (statusCode == 400 || (!string.IsNullOrWhiteSpace(rawMessage) && rawMessage.IndexOf("StatusCode: 400", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return "The AI service could not use this finding. Check the observation and item type, then try again.";
            }
            if (statusCode == 401 || statusCode == 403 ||
                (!string.IsNullOrWhiteSpace(rawMessage) &&
                 (rawMessage.IndexOf("StatusCode: 401", StringComparison.OrdinalIgnoreCase) >= 0 ||
                  rawMessage.IndexOf("StatusCode: 403", StringComparison.OrdinalIgnoreCase) >= 0)))
            {
                return "Your session expired. Please login again.";
            }
            // The text test 'StatusCode: 5' matches any code written with a leading 5, so 500 to
            // 599 in message form all land here.
            if (statusCode >= 500 || (!string.IsNullOrWhiteSpace(rawMessage) &&
                                      rawMessage.IndexOf("StatusCode: 5", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return "AI service is temporarily unavailable. Please try again later.";
            }
            if (!string.IsNullOrWhiteSpace(rawMessage) &&
                (rawMessage.IndexOf("Unable to connect", StringComparison.OrdinalIgnoreCase) >= 0 ||
                 rawMessage.IndexOf("TimedOut", StringComparison.OrdinalIgnoreCase) >= 0 ||
                 rawMessage.IndexOf("StatusCode: 0", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return "Unable to reach the AI service. Your text is unchanged.";
            }

            return "AI wording could not be loaded. Your text is unchanged.";
        }

        /// <summary>
        /// Reads the digits right after the first 'StatusCode: '. Example: 'Endpoint: x,
        /// StatusCode: 503, ResponseStatus: Completed' gives 503. A non-digit after the marker, no
        /// marker at all, or a digit run too long for int gives 0.
        /// </summary>
        private static int ExtractStatusCode(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                return 0;
            }

            int index = message.IndexOf("StatusCode: ", StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return 0;
            }

            index += "StatusCode: ".Length;
            int end = index;
            while (end < message.Length && char.IsDigit(message[end]))
            {
                end++;
            }

            int code;
            if (end > index && int.TryParse(message.Substring(index, end - index), out code))
            {
                return code;
            }

            return 0;
        }

        /// <summary>
        /// Null becomes an empty string, and longer text is cut to maxLength characters with no
        /// marker added.
        /// </summary>
        private static string Truncate(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
            {
                return value ?? string.Empty;
            }

            return value.Substring(0, maxLength);
        }
    }
}
