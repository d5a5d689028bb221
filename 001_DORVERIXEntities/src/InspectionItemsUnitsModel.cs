/*
 * Holds the ids of an item, an inspection unit and an asset inventory entry, plus a sync key and
 * audit fields, shaped for Json.NET. Most properties write through the inherited SetProperty.
 * LocalItemId, CreatedById and ModifiedById are plain auto-properties and skip it.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Model for Inspection Items Units
    /// </summary>
    public class InspectionItemsUnitsModel : BaseModel
    {

        private int _id;

        /// <summary>
        /// Serialized under its own name. Id, by contrast, has JsonIgnore, which keeps it out of
        /// the JSON in both directions.
        /// </summary>
        [JsonProperty("LocalItemId")]
        public int LocalItemId { get; set; }

        [JsonIgnore]
        public int Id { get => _id; set => SetProperty(ref _id, value); }

        private int _inspectionItemsUnitsId;

        [JsonProperty("InspectionItemsUnitsId")]
        public int InspectionItemsUnitsId { get => _inspectionItemsUnitsId; set => SetProperty(ref _inspectionItemsUnitsId, value); }


        private int _itemId;

        [JsonProperty("ItemId")]
        public int ItemId { get => _itemId; set => SetProperty(ref _itemId, value); }

        private int? _inspectionUnitId;

        /// <summary>
        /// Nullable, so a JSON null or a missing key leaves it null. The key Inspection_UnitId is
        /// also used by InspectionUnitModel.
        /// </summary>
        [JsonProperty("Inspection_UnitId")]
        public int? InspectionUnitId { get => _inspectionUnitId; set => SetProperty(ref _inspectionUnitId, value); }

        private int? _assetInventoryId;

        [JsonProperty("AssetInventoryId")]
        public int? AssetInventoryId { get => _assetInventoryId; set => SetProperty(ref _assetInventoryId, value); }

        private string _syncId;


        [JsonProperty("SyncId")]
        public string SyncId { get => _syncId; set => SetProperty(ref _syncId, value); }

        private string _createdBy;

        [JsonProperty("CreatedBy")]
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }

        private DateTime? _createdOn;

        /// <summary>
        /// Nullable DateTime, so an unset value serializes as null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("CreatedOn")]
        public DateTime? CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }

        private string _modifiedBy;

        [JsonProperty("ModifiedBy")]
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }

        private DateTime? _modifiedOn;

        [JsonProperty("ModifiedOn")]
        public DateTime? ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }


        /// <summary>
        /// Auto-property, so assigning it bypasses SetProperty, as does ModifiedById below.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedById { get; set; }


        [JsonProperty("ModifiedById")]
        public string ModifiedById { get; set; }


    }
}
