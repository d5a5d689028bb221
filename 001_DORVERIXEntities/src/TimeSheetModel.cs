/*
 * Time-sheet entry whose properties all store into private fields through BaseModel's SetProperty,
 * except IsValidForm, which is a plain auto-property. Validate checks five required fields and
 * writes the outcome into IsValidForm before returning it, so that flag only reflects the state at
 * the last Validate call. With Newtonsoft JSON, CreatedBy and ModifiedBy are written and read
 * under the keys CreatedById and ModifiedById, and IsValidForm is left out.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DORVERIX.Entities
{
    public class TimeSheetModel : BaseModel
    {
        /// <summary>
        /// Unlike the local ids in the other entity models here, LocalId has no JsonIgnore, so it
        /// is serialized along with TimeSheetId.
        /// </summary>
        private int _localId;
        private int _timeSheetId;
        /// <summary>
        /// Date, FromTime and ToTime are free text; Validate rejects only null, empty or whitespace
        /// values and parses no format.
        /// </summary>
        private string _date;
        private string _fromTime;
        private string _toTime;
        private string _activity;
        private string _comments;
        private string _clientRepresentativeSignature;
        private string _inspectorSignature;
        /// <summary>
        /// Nullable, so an unset inspector can be told apart; Validate counts both null and 0 as
        /// missing.
        /// </summary>
        private int? _inspectorId;
        private string _inspectorName;
        private string _shift;
        private string _createdBy;
        private string _modifiedBy;
        private int _jobId;
        private DateTime _modifiedOn;
        private DateTime _createdOn;
        private string _syncId;
        private string _syncStatus;
        private int _isDeleted;
        private int _isUpdated;

        /// <summary>
        /// Not routed through SetProperty and excluded from JSON; a field changed after Validate
        /// leaves this value stale until Validate runs again.
        /// </summary>
        [JsonIgnore]
        public bool IsValidForm { get; set; }
        public int LocalId { get { return _localId; } set { SetProperty(ref _localId, value); } }
        public int TimeSheetId { get { return _timeSheetId; } set { SetProperty(ref _timeSheetId, value); } }
        public string Date { get { return _date; } set { SetProperty(ref _date, value); } }
        public string FromTime { get { return _fromTime; } set { SetProperty(ref _fromTime, value); } }
        public string ToTime { get { return _toTime; } set { SetProperty(ref _toTime, value); } }
        public string Activity { get { return _activity; } set { SetProperty(ref _activity, value); } }
        public string Comments { get { return _comments; } set { SetProperty(ref _comments, value); } }
        public string ClientRepresentativeSignature { get { return _clientRepresentativeSignature; } set { SetProperty(ref _clientRepresentativeSignature, value); } }
        public string InspectorSignature { get { return _inspectorSignature; } set { SetProperty(ref _inspectorSignature, value); } }
        public int? InspectorId { get { return _inspectorId; } set { SetProperty(ref _inspectorId, value); } }
        public string InspectorName { get { return _inspectorName; } set { SetProperty(ref _inspectorName, value); } }
        public string Shift { get { return _shift; } set { SetProperty(ref _shift, value); } }

        [JsonProperty("CreatedById")]
        public string CreatedBy { get { return _createdBy; } set { SetProperty(ref _createdBy, value); } }

        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get { return _modifiedBy; } set { SetProperty(ref _modifiedBy, value); } }
        public int JobId { get { return _jobId; } set { SetProperty(ref _jobId, value); } }
        public DateTime CreatedOn { get { return _createdOn; } set { SetProperty(ref _createdOn, value); } }
        public DateTime ModifiedOn { get { return _modifiedOn; } set { SetProperty(ref _modifiedOn, value); } }
        public string SyncId { get => _syncId; set => SetProperty(ref _syncId, value); }
        public string SyncStatus { get => _syncStatus; set => SetProperty(ref _syncStatus, value); }
        public int IsDeleted { get => _isDeleted; set => SetProperty(ref _isDeleted, value); }
        public int IsUpdated { get => _isUpdated; set => SetProperty(ref _isUpdated, value); }

        /// <summary>
        /// Returns true only when Date, Shift, FromTime and ToTime hold non-blank text and
        /// InspectorId has a non-zero value. For example, all text fields filled with InspectorId =
        /// 0 adds one message and returns false; callers get only the bool result.
        /// </summary>
        public bool Validate(bool setErrors = false)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(Date))
                errors.Add("Date is required.");

            if (!InspectorId.HasValue || InspectorId.Value == 0)
                errors.Add("Inspector is required.");

            if (string.IsNullOrWhiteSpace(Shift))
                errors.Add("Shift is required.");

            if (string.IsNullOrWhiteSpace(FromTime))
                errors.Add("From Date is required.");

            if (string.IsNullOrWhiteSpace(ToTime))
                errors.Add("To Date is required.");


            IsValidForm = errors.Count == 0;
            return IsValidForm;
        }

    }
}
