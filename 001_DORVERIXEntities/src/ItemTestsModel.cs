/*
 * Links a test to an item by numeric ids and by a text local item id, with audit and sync fields
 * for JSON exchange. Only ItemId, TestId, LocalItemId and UserId set IsModified, and only when
 * SetProperty returns true; the other setters just store.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class ItemTestsModel : BaseModel
    {
        private int _localTestId;
        private int _itemTestId;
        private int _itemId;
        private int _testId;
        /// <summary>
        /// Kept as text alongside the int ItemId. The two are stored independently and nothing here
        /// keeps them in step.
        /// </summary>
        private string _localItemId;
        private DateTime _createdOn;
        /// <summary>
        /// Non-nullable, so a record that never had ModifiedOn assigned holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private string _userId;
        private string _syncId;
        private int _isUpdated;
        private int _isDeleted;
        /// <summary>
        /// Backing flag for IsModified. Only the tracked setters set it, and nothing in this class
        /// resets it to false.
        /// </summary>
        private bool _isModified;

        /// <summary>
        /// Excluded from JSON in both directions, so a deserialized object keeps the default 0
        /// here.
        /// </summary>
        [JsonIgnore]
        public int LocalTestId
        {
            get => _localTestId;
            set => SetProperty(ref _localTestId, value);
        }

        public int ItemTestId
        {
            get => _itemTestId;
            set => SetProperty(ref _itemTestId, value);
        }

        public int ItemId
        {
            get => _itemId;
            set
            {
                if (SetProperty(ref _itemId, value))
                    IsModified = true;
            }
        }

        public int TestId
        {
            get => _testId;
            set
            {
                if (SetProperty(ref _testId, value))
                    IsModified = true;
            }
        }

        public string LocalItemId
        {
            get => _localItemId;
            set
            {
                if (SetProperty(ref _localItemId, value))
                    IsModified = true;
            }
        }

        public DateTime CreatedOn
        {
            get => _createdOn;
            set => SetProperty(ref _createdOn, value);
        }

        public DateTime ModifiedOn
        {
            get => _modifiedOn;
            set => SetProperty(ref _modifiedOn, value);
        }

        public string CreatedBy
        {
            get => _createdBy;
            set => SetProperty(ref _createdBy, value);
        }

        public string ModifiedBy
        {
            get => _modifiedBy;
            set => SetProperty(ref _modifiedBy, value);
        }

        /// <summary>
        /// UserId is change-tracked, while CreatedBy and ModifiedBy above are not.
        /// </summary>
        public string UserId
        {
            get => _userId;
            set
            {
                if (SetProperty(ref _userId, value))
                    IsModified = true;
            }
        }

        public string SyncId
        {
            get => _syncId;
            set => SetProperty(ref _syncId, value);
        }

        public int IsUpdated
        {
            get => _isUpdated;
            set => SetProperty(ref _isUpdated, value);
        }

        public int IsDeleted
        {
            get => _isDeleted;
            set => SetProperty(ref _isDeleted, value);
        }

        /// <summary>
        /// Not serialized, but deserializing still runs the tracked setters. An object read from
        /// JSON can therefore come out with IsModified already true when SetProperty reports a
        /// change from the defaults.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get => _isModified;
            set => SetProperty(ref _isModified, value);
        }
    }
}
