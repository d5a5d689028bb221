/*
 * Links an inspection record to a helicopter type by holding both ids, bindable through
 * BaseModel.SetProperty and mapped to JSON by Newtonsoft.Json. mHelicopterId and mHLLId are plain
 * auto-properties that skip SetProperty, while the server-side ids and the shared local id go
 * through it. The state flags are ignored by Json.NET.
 */
using System;
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class HelideckInspHeloTypeModel : BaseModel
    {
        /// <summary>
        /// Shared by mHInspHeloTypeId and LocalId, so both names always hold the same number; only
        /// the first is serialized.
        /// </summary>
        private int _localId;
        public int mHInspHeloTypeId
        {
            get { return _localId; }
            set { SetProperty(ref _localId, value); }
        }

        [JsonIgnore]
        public int LocalId
        {
            get { return _localId; }
            set { SetProperty(ref _localId, value); }
        }
        private int _hInspHeloTypeId;
        public int HInspHeloTypeId
        {
            get { return _hInspHeloTypeId; }
            set { SetProperty(ref _hInspHeloTypeId, value); }
        }
        /// <summary>
        /// Unlike HelicopterId below, this auto-property has no backing field and does not call
        /// SetProperty, so changes to it skip BaseModel's change handling.
        /// </summary>
        public int mHelicopterId { get; set; }
        private int _helicopterId;
        public int HelicopterId
        {
            get { return _helicopterId; }
            set { SetProperty(ref _helicopterId, value); }
        }
        /// <summary>
        /// Same pattern as mHelicopterId: a plain auto-property set apart from HLLId, and nothing
        /// here keeps the two in step.
        /// </summary>
        public int mHLLId { get; set; }
        private int _hllId;
        public int HLLId
        {
            get { return _hllId; }
            set { SetProperty(ref _hllId, value); }
        }

        private string _createdBy;
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        private DateTime? _createdOn;
        public DateTime? CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        private string _modifiedBy;
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        private DateTime? _modifiedOn;
        public DateTime? ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }

        /// <summary>
        /// The four flags are JsonIgnore, so they keep only locally assigned values.
        /// </summary>
        private bool _isUpdated;
        [JsonIgnore]
        public bool IsUpdated
        {
            get { return _isUpdated; }
            set { SetProperty(ref _isUpdated, value); }
        }
        private bool _isDeleted;
        [JsonIgnore]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { SetProperty(ref _isDeleted, value); }
        }
        private bool _isSynced;
        [JsonIgnore]
        public bool IsSynced
        {
            get { return _isSynced; }
            set { SetProperty(ref _isSynced, value); }
        }
        private bool _isModified;
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }



    }
}
