using ApiManager.Response;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Outcome of AiFindingClient.TrySuggest. Response is set only after a 2xx reply.
    /// </summary>
    public class AiSuggestResult
    {
        public ImproveFindingResponse Response { get; set; }
        public int StatusCode { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsConnectivityFailure { get; set; }
        public bool Succeeded => Response != null;
    }

    /// <summary>
    /// Suggested wording read from an ImproveFindingResponse.
    /// </summary>
    public class AiWording
    {
        public string Observation { get; set; }
        public string RecomendedActions { get; set; }
        public string Disclaimer { get; set; }
        public bool HasSuggestion { get; set; }
    }
}
