/*
 * Holds one checklist section link as bindable properties: the section id, the item type id and
 * audit fields. Each setter is routed through BaseModel's SetProperty.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Checklist section of an item type.
    /// </summary>
    public class SectionModel : BaseModel
    {
        /// <summary>
        /// Id and SectionId are separate numbers and both default to 0.
        /// </summary>
        private int _id;
        private int _sectionId;
        private int _itemTypeId;
        private string _createdBy;
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int SectionId { get => _sectionId; set => SetProperty(ref _sectionId, value); }
        public int ItemTypeId { get => _itemTypeId; set => SetProperty(ref _itemTypeId, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
