namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Suggested wording read from an ImproveFindingResponse by AiFindingClient.ReadWording.
    /// </summary>
    public class AiWording
    {
        public string Observation { get; set; }
        public string RecomendedActions { get; set; }
        public string Disclaimer { get; set; }
        public bool HasSuggestion { get; set; }
    }
}
