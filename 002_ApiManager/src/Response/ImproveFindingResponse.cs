/*
 * Holds a suggested rewrite of an observation and a recommended action, all exchanged under
 * camelCase JSON keys set by attributes.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response of an improved finding
    /// </summary>
    public class ImproveFindingResponse
    {
        [JsonProperty("suggestionId")]
        public string SuggestionId { get; set; }
        [JsonProperty("improvedObservation")]
        public string ImprovedObservation { get; set; }
        [JsonProperty("improvedRecommendedAction")]
        public string ImprovedRecommendedAction { get; set; }
        [JsonProperty("itemType")]
        public string ItemType { get; set; }
        [JsonProperty("standardName")]
        public string StandardName { get; set; }
        /// <summary>
        /// Every property is a plain string, so an absent key leaves null, and no value is checked.
        /// </summary>
        [JsonProperty("disclaimer")]
        public string Disclaimer { get; set; }
    }
}
