/*
 * A corrective action record. Local ids are left out of JSON and server ids are sent. The
 * AI-improve request is stored as an int and exposed in JSON as a nullable bool through
 * IsAIRequested. Audit fields are renamed to CreatedById and ModifiedById.
 */
using System;

namespace DORVERIX.Entities
{
    public class CorrectiveActionsModel : BaseModel
    {
        private int _id;
        private int _carid;
        private int _localitemid;
        private int _itemid;
        private int _exiteminspectionid;
        private string _observation;
        private string _recomendedactions;
        /// <summary>
        /// The status is held as a bare int, and this class does not check it against any status
        /// list.
        /// </summary>
        private int _status;
        private string _comments;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private int _jobno;
        private int _criticalityid;
        private int _localInspectionPromptResultId;
        private int? _inspectionPromptResultId;
        private DateTime _activesince;
        private int _actionnumber;
        private int _aiImproveRequested;
        [Newtonsoft.Json.JsonIgnore]
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        /// <summary>
        /// The lower-case property carID is written to JSON under the key "CarID".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CarID")]
        public int carID { get => _carid; set => SetProperty(ref _carid, value); }
        [Newtonsoft.Json.JsonIgnore]
        public int LocalItemId { get => _localitemid; set => SetProperty(ref _localitemid, value); }
        public int ItemID { get => _itemid; set => SetProperty(ref _itemid, value); }
        [Newtonsoft.Json.JsonIgnore]
        public int ExItemInspectionId { get => _exiteminspectionid; set => SetProperty(ref _exiteminspectionid, value); }
        public string Observation { get => _observation; set => SetProperty(ref _observation, value); }
        public string RecomendedActions { get => _recomendedactions; set => SetProperty(ref _recomendedactions, value); }
        public int Status { get => _status; set => SetProperty(ref _status, value); }
        public string Comments { get => _comments; set => SetProperty(ref _comments, value); }
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }
        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }
        [Newtonsoft.Json.JsonPropertyAttribute("CreatedById")]
        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }
        [Newtonsoft.Json.JsonPropertyAttribute("ModifiedById")]
        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }
        public int JobNo { get => _jobno; set => SetProperty(ref _jobno, value); }
        public int CriticalityId { get => _criticalityid; set => SetProperty(ref _criticalityid, value); }
        [Newtonsoft.Json.JsonIgnore]
        public int LocalInspectionPromptResultId { get => _localInspectionPromptResultId; set => SetProperty(ref _localInspectionPromptResultId, value); }
        /// <summary>
        /// Nullable, unlike LocalInspectionPromptResultId, so an action with no linked prompt
        /// result is sent as null rather than 0.
        /// </summary>
        public int? InspectionPromptResultId { get => _inspectionPromptResultId; set => SetProperty(ref _inspectionPromptResultId, value); }
        public DateTime ActiveSince { get => _activesince; set => SetProperty(ref _activesince, value); }
        public int ActionNumber { get => _actionnumber; set => SetProperty(ref _actionnumber, value); }
        [Newtonsoft.Json.JsonIgnore]
        public int AiImproveRequested { get => _aiImproveRequested; set => SetProperty(ref _aiImproveRequested, value); }
        [Newtonsoft.Json.JsonProperty("IsAIRequested")]
        public bool? IsAIRequested
        {
            // Maps 1 to true and every other value to null, never to false. For example, 0 or 2
            // both read as null.
            get => _aiImproveRequested == 1 ? (bool?)true : null;
            // true stores 1, while false or null store 0. Because it goes through
            // AiImproveRequested, the change notice carries that name, not "IsAIRequested".
            set => AiImproveRequested = value == true ? 1 : 0;
        }
    }
}
