/*
 * Item record that flags itself as edited: ItemName and IsActive set IsModified when SetProperty
 * reports a change, while the ids, audit fields and sync fields do not. LocalUTIItemId and
 * IsModified stay out of JSON, so only UTIItemId identifies the item when serialized.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class UTIItemsModel : BaseModel
    {
        private int _localUTIItemId;
        private int _utiItemId;
        private string _itemName;
        private bool _isActive;
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private string _syncId;
        private int _isUpdated;
        private int _isDeleted;
        private bool _isModified;

        [JsonIgnore]
        public int LocalUTIItemId { get => _localUTIItemId; set => SetProperty(ref _localUTIItemId, value); }
        public int UTIItemId { get => _utiItemId; set => SetProperty(ref _utiItemId, value); }
        public string ItemName
        {
            get => _itemName;
            set
            {
                // Only a true result from SetProperty marks the item, so reassigning the same name
                // leaves IsModified as it was.
                if (SetProperty(ref _itemName, value))
                    IsModified = true;
            }
        }
        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (SetProperty(ref _isActive, value))
                    IsModified = true;
            }
        }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public string SyncId { get => _syncId; set => SetProperty(ref _syncId, value); }
        public int IsUpdated { get => _isUpdated; set => SetProperty(ref _isUpdated, value); }
        public int IsDeleted { get => _isDeleted; set => SetProperty(ref _isDeleted, value); }

        /// <summary>
        /// Nothing in this class sets it back to false. Setters also run when a deserializer
        /// populates the object, so a freshly loaded item can already have it true.
        /// </summary>
        [JsonIgnore]
        public bool IsModified { get => _isModified; set => SetProperty(ref _isModified, value); }
    }

}
