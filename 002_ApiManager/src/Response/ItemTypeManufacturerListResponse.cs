using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the item type manufacturer list response
    /// </summary>
    public class ItemTypeManufacturerListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the item type manufacturer list
        /// </summary>
        public List<ItemTypeManufacturerModel> ItemType_M_List { get; set; }
    }
}
