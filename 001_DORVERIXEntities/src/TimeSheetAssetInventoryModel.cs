/*
 * Holds the asset inventory ids tied to one time sheet and user as bindable properties, each
 * setter routed through BaseModel's SetProperty.
 */
using System;
using System.Collections.Generic;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Assets of a time sheet; same member set as TimeSheetAssetInventoryRequestModel.
    /// </summary>
    public class TimeSheetAssetInventoryModel : BaseModel
    {
        private int _timeSheetAssetInventoryId;
        private int _timeSheetId;
        /// <summary>
        /// The list is held by reference. Adding or removing ids changes it in place without
        /// calling the AssetInventoryIds setter; only assigning a new list does. It is null until
        /// assigned.
        /// </summary>
        private List<int> _assetInventoryIds;
        private string _userId;
        private string _createdBy;
        private DateTime _createdOn;
        private string _modifiedBy;
        /// <summary>
        /// ModifiedOn is nullable, while CreatedOn reads as DateTime.MinValue when unset.
        /// </summary>
        private DateTime? _modifiedOn;

        public int TimeSheetAssetInventoryId { get => _timeSheetAssetInventoryId; set => SetProperty(ref _timeSheetAssetInventoryId, value); }
        public int TimeSheetId { get => _timeSheetId; set => SetProperty(ref _timeSheetId, value); }
        public List<int> AssetInventoryIds { get => _assetInventoryIds; set => SetProperty(ref _assetInventoryIds, value); }
        public string UserId { get => _userId; set => SetProperty(ref _userId, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime? ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
