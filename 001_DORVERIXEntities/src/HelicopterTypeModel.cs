/*
 * Holds one helicopter type with its dimension and capacity values as strings, bindable through
 * BaseModel.SetProperty and mapped to JSON by Newtonsoft.Json. Dimension values such as HDValue,
 * RotorDiam and MaxWeight are kept as text, and nothing here parses them. The audit user fields
 * use renamed JSON keys, and the four state flags are ignored by Json.NET and stay local.
 */
using System;
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class HelicopterTypeModel : BaseModel
    {
        /// <summary>
        /// Shared by mHelicopterId and LocalId: mHelicopterId is serialized, while LocalId is the
        /// same value under a JsonIgnore name.
        /// </summary>
        private int _localId;
        public int mHelicopterId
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
        private int _helicopterId;
        public int HelicopterId
        {
            get { return _helicopterId; }
            set { SetProperty(ref _helicopterId, value); }
        }
        private string _typeName;
        public string TypeName
        {
            get { return _typeName; }
            set { SetProperty(ref _typeName, value); }
        }
        private string _hdValue;
        public string HDValue
        {
            get { return _hdValue; }
            set { SetProperty(ref _hdValue, value); }
        }
        private string _hd33;
        public string HD33
        {
            get { return _hd33; }
            set { SetProperty(ref _hd33, value); }
        }
        private string _hd12;
        public string HD12
        {
            get { return _hd12; }
            set { SetProperty(ref _hd12, value); }
        }
        private string _hd05;
        public string HD05
        {
            get { return _hd05; }
            set { SetProperty(ref _hd05, value); }
        }
        private string _minimumTValue;
        public string MinimumTValue
        {
            get { return _minimumTValue; }
            set { SetProperty(ref _minimumTValue, value); }
        }
        private string _rotorDiam;
        public string RotorDiam
        {
            get { return _rotorDiam; }
            set { SetProperty(ref _rotorDiam, value); }
        }
        private string _maxWeight;
        public string MaxWeight
        {
            get { return _maxWeight; }
            set { SetProperty(ref _maxWeight, value); }
        }
        private string _paxCapacity;
        public string PaxCapacity
        {
            get { return _paxCapacity; }
            set { SetProperty(ref _paxCapacity, value); }
        }

        /// <summary>
        /// Read and written as "CreatedById", so a payload key "CreatedBy" would not fill it.
        /// </summary>
        private string _createdBy;
        [JsonProperty("CreatedById")]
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
        /// <summary>
        /// Read and written as "ModifiedById", matching the renaming of CreatedBy.
        /// </summary>
        [JsonProperty("ModifiedById")]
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
        /// The state flags are never sent or read from JSON; only local code sets them.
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
