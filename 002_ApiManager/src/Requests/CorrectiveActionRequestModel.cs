/*
 * Maps a corrective action record to fixed camelCase JSON keys through Json.NET attributes, while
 * the local Id is kept out of the JSON entirely.
 */
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class CorrectiveActionRequestModel
    {
        /// <summary>
        /// JsonIgnore means Id is neither written nor read, so it never goes into or comes from the
        /// JSON payload.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }
        [JsonProperty("syncId")]
        public string SyncId { get; set; }
        [JsonProperty("jobNo")]
        public string JobNo { get; set; }
        [JsonProperty("carID")]
        public int carID { get; set; }
        [JsonProperty("itemID")]
        public string ItemID { get; set; }
        [JsonProperty("inspectionPromptResultId")]
        public string InspectionPromptResultId { get; set; }
        [JsonProperty("observation")]
        public string Observation { get; set; }
        /// <summary>
        /// The JSON key is matched exactly as spelled in this attribute, so changing the string
        /// changes the key the payload must use.
        /// </summary>
        [JsonProperty("recomendedActions")]
        public string RecomendedActions { get; set; }
        [JsonProperty("status")]
        public int status { get; set; }
        [JsonProperty("criticalityId")]
        public string CriticalityId { get; set; }
        [JsonProperty("comments")]
        public string Comments { get; set; }
        /// <summary>
        /// The timestamps are plain strings here, so their format is whatever the caller supplies.
        /// </summary>
        [JsonProperty("createdOn")]
        public string CreatedOn { get; set; }
        [JsonProperty("modifiedOn")]
        public string ModifiedOn { get; set; }
        [JsonProperty("activeSince")]
        public string ActiveSince { get; set; }
        /// <summary>
        /// CreatedBy and ModifiedBy serialize under createdById and modifiedById, not under their
        /// property names.
        /// </summary>
        [JsonProperty("createdById")]
        public string CreatedBy { get; set; }
        [JsonProperty("modifiedById")]
        public string ModifiedBy { get; set; }
        [JsonProperty("actionNumber")]
        public int ActionNumber { get; set; }
    }
}
