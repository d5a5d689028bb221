/*
 * Describes an item type with its name, linked category ids, section flag and audit fields. The
 * constructor gives every property a non-null starting value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class ItemTypeRequestModel
    {
        public int ItemTypeID { get; set; }
        /// <summary>
        /// Name is read and written under the key "ItemTypeName".
        /// </summary>
        [JsonProperty("ItemTypeName")]
        public string Name { get; set; }
        public List<int> CategoryId { get; set; }
        public int CategoryTypeId { get; set; }
        public bool IsContainsSections { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public int SyncId { get; set; }
        public bool IsNew { get; set; }
        /// <summary>
        /// Newtonsoft runs this constructor before filling properties, so keys missing from the
        /// JSON keep these defaults. Name stays empty, and both timestamps hold the local time of
        /// construction.
        /// </summary>
        public ItemTypeRequestModel()
        {
            ItemTypeID = 0;
            Name = "";
            CategoryId = new List<int>();
            CategoryTypeId = 0;
            IsContainsSections = false;
            CreatedOn = DateTime.Now;
            ModifiedOn = DateTime.Now;
            CreatedBy = "";
            ModifiedBy = "";
            SyncId = 0;
        }
    }
}
