/*
 * Sends an item type, standard name, observation and recommended action as JSON, each under a key
 * identical to its property name.
 */
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class ImproveFindingRequest
    {
        [JsonProperty("ItemType")]
        public string ItemType { get; set; }
        [JsonProperty("StandardName")]
        public string StandardName { get; set; }
        [JsonProperty("Observation")]
        public string Observation { get; set; }
        [JsonProperty("RecommendedAction")]
        public string RecommendedAction { get; set; }
    }
}
