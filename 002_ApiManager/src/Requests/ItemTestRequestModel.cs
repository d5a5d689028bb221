/*
 * Maps a record pairing an ItemId with a TestId to camelCase JSON, keeping the local test id out
 * of the payload.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class ItemTestRequestModel
    {
        /// <summary>
        /// JsonIgnore keeps LocalTestId out of both written and read JSON. LocalItemId below is
        /// still sent, as a string.
        /// </summary>
        [JsonIgnore]
        public int LocalTestId { get; set; }
        [JsonProperty("itemTestId")]
        public int ItemTestId { get; set; }
        [JsonProperty("itemId")]
        public int ItemId { get; set; }
        [JsonProperty("testId")]
        public int TestId { get; set; }
        [JsonProperty("localItemId")]
        public string LocalItemId { get; set; }
        [JsonProperty("syncId")]
        public string SyncId { get; set; }
        [JsonProperty("createdById")]
        public string CreatedBy { get; set; }
        [JsonProperty("modifiedById")]
        public string ModifiedBy { get; set; }
        [JsonProperty("createdOn")]
        public DateTime CreatedOn { get; set; }
        [JsonProperty("modifiedOn")]
        public DateTime ModifiedOn { get; set; }
    }
}
