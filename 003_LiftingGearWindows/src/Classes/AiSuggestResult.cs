using ApiManager.Response;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Outcome of AiFindingClient.TrySuggest. Response is set only after a 2xx reply, so that is
    /// what Succeeded means; every failure sets ErrorMessage instead.
    /// </summary>
    public class AiSuggestResult
    {
        public bool Succeeded => Response != null;
        public ImproveFindingResponse Response { get; set; }
        public int StatusCode { get; set; }
        public bool IsConnectivityFailure { get; set; }
        public string ErrorMessage { get; set; }
    }
}
