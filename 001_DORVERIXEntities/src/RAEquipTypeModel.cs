/*
 * Holds one rope-access equipment type as bindable properties, each setter routed through
 * BaseModel's SetProperty.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Rope-access equipment type of a category; same member set as RAEquipTypeRequestModel.
    /// </summary>
    public class RAEquipTypeModel : BaseModel
    {
        private int _rAEquipTypeId;
        /// <summary>
        /// RACategoryId ties the type to its category by number only. Nothing here checks that such
        /// a category exists, and it is 0 until set.
        /// </summary>
        private int _rACategoryId;
        private string _name;
        private string _description;
        private DateTime _createdOn;
        /// <summary>
        /// Only ModifiedOn is nullable, so "never modified" can be held as null.
        /// </summary>
        private DateTime? _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;

        public int RAEquipTypeId { get => _rAEquipTypeId; set => SetProperty(ref _rAEquipTypeId, value); }
        public int RACategoryId { get => _rACategoryId; set => SetProperty(ref _rACategoryId, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Description { get => _description; set => SetProperty(ref _description, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime? ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
    }
}
