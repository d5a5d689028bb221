/*
 * Pairs a HelicopterId with an HLLId, both non-nullable ints that default to 0, and renames the
 * creator and modifier to CreatedById and ModifiedById in JSON.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class HelideckInspHeloTypeRequestModel
    {
        public int HInspHeloTypeId { get; set; }
        public int HelicopterId { get; set; }
        public int HLLId { get; set; }
        public string SyncId { get; set; }

        [JsonProperty("CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
