/*
 * Holds one standard type as bindable properties, each setter routed through BaseModel's
 * SetProperty. The creator and modifier map to the JSON names CreatedById and ModifiedById.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Saved standard type; same member set as StandardTypeRequestModel.
    /// </summary>
    public class StandardTypeModel : BaseModel
    {
        private int _id;
        private int _standardID;
        private string _standardName;
        private bool _currentInspection;
        private bool _isNew;
        private string _createdBy;
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int StandardID { get => _standardID; set => SetProperty(ref _standardID, value); }
        public string StandardName { get => _standardName; set => SetProperty(ref _standardName, value); }
        public bool CurrentInspection { get => _currentInspection; set => SetProperty(ref _currentInspection, value); }
        public bool IsNew { get => _isNew; set => SetProperty(ref _isNew, value); }
        /// <summary>
        /// This property is serialised as "CreatedById", and ModifiedBy below as "ModifiedById".
        /// Both stay plain strings in code.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
