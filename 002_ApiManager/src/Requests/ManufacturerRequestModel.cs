/*
 * Describes a manufacturer and the item types it is linked to, both as a bare id list and as link
 * rows carrying ids and names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class ManufacturerRequestModel
    {
        public int ManufactureId { get; set; }
        public string ManufactureName { get; set; }
        public string Address { get; set; }
        public int SyncId { get; set; }
        public List<int> ItemTypeIdList { get; set; }
        /// <summary>
        /// JsonIgnore keeps IsNew out of JSON; it is only a local flag.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get; set; }
        public List<ItemTypeManufacturerRequest> ItemTypeManufacturer { get; set; }
    }

    /// <summary>
    /// A single manufacturer to item type link row, with both names carried next to their ids.
    /// </summary>
    public class ItemTypeManufacturerRequest
    {
        public int ItemTypeManufactureId { get; set; }
        public int ManufactureId { get; set; }
        public int ItemTypeId { get; set; }
        public string ManufactureName { get; set; }
        public string ItemTypeName { get; set; }
    }
}
