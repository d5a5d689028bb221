/*
 * Pairs one timesheet with a list of asset inventory ids rather than a single id, along with audit
 * and sync fields.
 */
using System;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class TimeSheetAssetInventoryRequestModel
    {
        public int TimeSheetAssetInventoryId { get; set; }
        public int TimeSheetId { get; set; }
        /// <summary>
        /// The list is not initialized here, so it is null until a caller assigns one.
        /// </summary>
        public List<int> AssetInventoryIds { get; set; }
        public string UserId { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
