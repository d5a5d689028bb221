using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the Crane inspection time sheet asset inventory response 
    /// </summary>
    public class TimeSheetAssetInventoryResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the Crane inspection time sheet records
        /// </summary>
        public List<TimeSheetAssetInventoryModel> TimeSheetAssetList { get; set; }
    }


    /// <summary>
    /// Represents the Crane inspection time sheet response 
    /// </summary>
    public class TimeSheetResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the Crane inspection time sheet records
        /// </summary>
        public List<TimeSheetModel> TimeSheetList { get; set; }
    }
}
