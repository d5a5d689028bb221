/*
 * An equipment record that tracks whether it has been edited. Each descriptive setter first calls
 * MarkDirty with the old and new values, then SetProperty. MarkDirty sets IsModified once a field
 * that already held a non-default value is assigned. The class declares its own PropertyChanged
 * event and its own IsUpdated, IsDeleted and SyncId with the new keyword. That splits
 * notifications and values between what code sees through this type and what it sees through
 * BaseModel.
 */
using System;
using System.Collections.Generic;

namespace DORVERIX.Entities
{
    public class ContainerEquipmentModel : BaseModel
    {
        /// <summary>
        /// Hides BaseModel's event. SetProperty still raises the base event, which
        /// INotifyPropertyChanged maps to, while OnPropertyChanged raises this one. A handler
        /// subscribed through a ContainerEquipmentModel reference therefore hears only the
        /// IsModified notices.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private int _localContainerEquipmentId;
        private int _containerEquipmentId;
        private int _localItemId;
        private int _itemId;
        private string _type;
        private string _equipmentName;
        private string _manufacturerName;
        private string _description;
        private string _serialNumber;
        private string _swl;
        private string _coCNumber;
        private string _conformsTo;
        private DateTime? _inService;
        private DateTime? _previousExamination;
        private DateTime _createdOn;
        private DateTime? _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private int _isUpdated;
        private int _isDeleted;
        private string _syncId;
        private bool _isModified;
        /// <summary>
        /// The local id is left out of JSON, while ContainerEquipmentId and both item ids are
        /// serialised.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int LocalContainerEquipmentId { get => _localContainerEquipmentId; set => SetProperty(ref _localContainerEquipmentId, value); }
        public int ContainerEquipmentId { get => _containerEquipmentId; set => SetProperty(ref _containerEquipmentId, value); }
        public int LocalItemId { get => _localItemId; set => SetProperty(ref _localItemId, value); }
        public int ItemId { get => _itemId; set => SetProperty(ref _itemId, value); }
        public string Type
        {
            get => _type;
            set
            {
                // MarkDirty must run before SetProperty, because it tests the field's current
                // value. Swapping the two calls would test the value just assigned.
                MarkDirty(_type, value);
                SetProperty(ref _type, value);
            }
        }
        public string EquipmentName
        {
            get => _equipmentName;
            set
            {
                MarkDirty(_equipmentName, value);
                SetProperty(ref _equipmentName, value);
            }
        }
        public string ManufacturerName
        {
            get => _manufacturerName;
            set
            {
                MarkDirty(_manufacturerName, value);
                SetProperty(ref _manufacturerName, value);
            }
        }
        public string Description
        {
            get => _description;
            set
            {
                MarkDirty(_description, value);
                SetProperty(ref _description, value);
            }
        }
        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                MarkDirty(_serialNumber, value);
                SetProperty(ref _serialNumber, value);
            }
        }
        public string SWL
        {
            get => _swl;
            set
            {
                MarkDirty(_swl, value);
                SetProperty(ref _swl, value);
            }
        }
        public string CoCNumber
        {
            get => _coCNumber;
            set
            {
                MarkDirty(_coCNumber, value);
                SetProperty(ref _coCNumber, value);
            }
        }
        public string ConformsTo
        {
            get => _conformsTo;
            set
            {
                MarkDirty(_conformsTo, value);
                SetProperty(ref _conformsTo, value);
            }
        }
        /// <summary>
        /// For nullable dates, default is null. Setting a date for the first time therefore leaves
        /// IsModified false, but replacing an existing date sets it.
        /// </summary>
        public DateTime? InService
        {
            get => _inService;
            set
            {
                MarkDirty(_inService, value);
                SetProperty(ref _inService, value);
            }
        }
        public DateTime? PreviousExamination
        {
            get => _previousExamination;
            set
            {
                MarkDirty(_previousExamination, value);
                SetProperty(ref _previousExamination, value);
            }
        }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime? ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        /// <summary>
        /// These hide the base properties and use their own fields. A value set through this type
        /// is not seen by code reading IsUpdated, IsDeleted or SyncId through a BaseModel
        /// reference.
        /// </summary>
        public new int IsUpdated { get => _isUpdated; set => SetProperty(ref _isUpdated, value); }
        public new int IsDeleted { get => _isDeleted; set => SetProperty(ref _isDeleted, value); }
        public new string SyncId { get => _syncId; set => SetProperty(ref _syncId, value); }
        /// <summary>
        /// The edit flag is local only and left out of JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsModified { get => _isModified; set => SetProperty(ref _isModified, value); }
        /// <summary>
        /// Raises only the event declared in this class, never the base one.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Only CurrentValue is tested and NewValue is not read. For example, SerialNumber going
        /// from null to "X" leaves IsModified false, and going from "X" to "Y" sets it.
        /// </summary>
        private void MarkDirty<T>(T CurrentValue, T NewValue)
        {
            if (!EqualityComparer<T>.Default.Equals(CurrentValue, default(T)))
            {
                if (!IsModified)
                {
                    // Assigning through the IsModified property raises the base event via
                    // SetProperty. The next line raises this class's event as well, so both sets
                    // of listeners hear the change.
                    IsModified = true;
                    OnPropertyChanged(nameof(IsModified));
                }
            }
        }
    }
}
