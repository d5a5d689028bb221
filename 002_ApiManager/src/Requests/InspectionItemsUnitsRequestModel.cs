/*
 * Maps a record that ties an item id to a nullable inspection unit id and a nullable asset
 * inventory id, using camelCase JSON keys.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class InspectionItemsUnitsRequestModel
    {
        [JsonProperty("inspectionItemsUnitsId")]
        public int InspectionItemsUnitsId { get; set; }
        [JsonProperty("itemId")]
        public int ItemId { get; set; }
        /// <summary>
        /// The JSON key here is inspection_UnitId, which differs from the property name, so
        /// payloads must use that exact key.
        /// </summary>
        [JsonProperty("inspection_UnitId")]
        public int? InspectionUnitId { get; set; }
        [JsonProperty("assetInventoryId")]
        public int? AssetInventoryId { get; set; }
        [JsonProperty("syncId")]
        public string SyncId { get; set; }
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }
        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }
        [JsonProperty("modifiedBy")]
        public string ModifiedBy { get; set; }
        [JsonProperty("modifiedOn")]
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// The createdById and modifiedById keys are separate from createdBy and modifiedBy above,
        /// so both pairs are written and each property is filled only from its own key.
        /// </summary>
        [JsonProperty("createdById")]
        public string CreatedById { get; set; }
        [JsonProperty("modifiedById")]
        public string ModifiedById { get; set; }
    }
}
