using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for Bulk Asset Inventory List
    /// </summary>
    public class BulkAssetInventoryListResponse : BaseListResponse
    {
        /// <summary>
        /// Bulk Asset Inventory List
        /// </summary>
        public List<AssetInventoryModel> AssetInventoryList { get; set; }
    }
}
