/*
 * Maps a performed test's id and name to camelCase JSON, with the creator and modifier renamed to
 * createdById and modifiedById.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class TestsPerformedRequestModel
    {
        /// <summary>
        /// JsonIgnore keeps LocalTestId out of serialized and deserialized JSON, so it stays on
        /// this object only.
        /// </summary>
        [JsonIgnore]
        public int LocalTestId { get; set; }
        [JsonProperty("testId")]
        public int TestId { get; set; }
        [JsonProperty("testName")]
        public string TestName { get; set; }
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
