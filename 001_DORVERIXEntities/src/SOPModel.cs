/*
 * Holds one SOP record for an item type and reporting office as bindable properties, each setter
 * routed through BaseModel's SetProperty. Alongside the ids it carries the display names of the
 * item type, the office and the two users. The setters do not keep those names in step with their
 * ids.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Standard operating procedure of an item type; same member set as SOPAreaRequestModel.
    /// </summary>
    public class SOPModel : BaseModel
    {
        private int _id;
        private int _sopId;
        /// <summary>
        /// SOP, SOPUAE, SOPKSA and SOPQatar are four independent text fields. Setting one leaves
        /// the others as they were.
        /// </summary>
        private string _sOP;
        private string _sOPUAE;
        private string _sOPKSA;
        private string _sOPQatar;
        /// <summary>
        /// ItemtypeId and ItemTypeName are stored side by side. Changing the id does not refresh
        /// the name.
        /// </summary>
        private int _itemtypeId;
        private string _itemTypeName;
        /// <summary>
        /// ReportingOfficeId and OfficeName pair up the same way: two separate fields that nothing
        /// here links.
        /// </summary>
        private int _reportingOfficeId;
        private string _officeName;
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        /// <summary>
        /// The creator and modifier are each kept twice, once as an id string and once as a name
        /// string.
        /// </summary>
        private string _createdById;
        private string _modifiedById;
        private string _createdByName;
        private string _modifiedByName;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int SopId { get => _sopId; set => SetProperty(ref _sopId, value); }
        public string SOP { get => _sOP; set => SetProperty(ref _sOP, value); }
        public string SOPUAE { get => _sOPUAE; set => SetProperty(ref _sOPUAE, value); }
        public string SOPKSA { get => _sOPKSA; set => SetProperty(ref _sOPKSA, value); }
        public string SOPQatar { get => _sOPQatar; set => SetProperty(ref _sOPQatar, value); }
        public int ItemtypeId { get => _itemtypeId; set => SetProperty(ref _itemtypeId, value); }
        public string ItemTypeName { get => _itemTypeName; set => SetProperty(ref _itemTypeName, value); }
        public int ReportingOfficeId { get => _reportingOfficeId; set => SetProperty(ref _reportingOfficeId, value); }
        public string OfficeName { get => _officeName; set => SetProperty(ref _officeName, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedById { get => _createdById; set => SetProperty(ref _createdById, value); }
        public string ModifiedById { get => _modifiedById; set => SetProperty(ref _modifiedById, value); }
        public string CreatedByName { get => _createdByName; set => SetProperty(ref _createdByName, value); }
        public string ModifiedByName { get => _modifiedByName; set => SetProperty(ref _modifiedByName, value); }
    }
}
