/*
 * Describes a standard type entry linked to a standard, with a current-inspection flag and audit
 * data.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class StandardTypeRequestModel
    {
        public int Id { get; set; }
        public int StandardID { get; set; }
        public string StandardName { get; set; }
        public bool CurrentInspection { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SyncId { get; set; }
        /// <summary>
        /// This IsNew has no JsonIgnore, so unlike StandardRequestModel it is written to and read
        /// from JSON.
        /// </summary>
        public bool IsNew { get; set; }
        [JsonProperty("CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get; set; }
    }
}
