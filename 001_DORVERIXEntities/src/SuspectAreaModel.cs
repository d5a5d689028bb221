/*
 * Holds one suspect area as bindable properties, each setter passing its backing field by
 * reference to BaseModel's SetProperty.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Suspect area; same member set as SuspectAreaRequestModel.
    /// </summary>
    public class SuspectAreaModel : BaseModel
    {
        /// <summary>
        /// Id and SusAreaId are separate values and both default to 0. The name is free text.
        /// </summary>
        private int _id;
        private int _susAreaId;
        private string _susAreaName;
        private string _createdBy;
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int SusAreaId { get => _susAreaId; set => SetProperty(ref _susAreaId, value); }
        public string SusAreaName { get => _susAreaName; set => SetProperty(ref _susAreaName, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
