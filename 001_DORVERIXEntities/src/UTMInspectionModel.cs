/*
 * Flat inspection record with integer ids for item type, job, inspector, standard, subcategory and
 * category, and with its measurement fields held as text. Every property stores through
 * SetProperty. There is no validation, no derived value, no IsModified tracking and no JSON
 * attribute, so each property serializes under its own name, CreatedBy and ModifiedBy included.
 */
using System;

namespace DORVERIX.Entities
{
    public class UTMInspectionModel : BaseModel
    {
        /// <summary>
        /// UTMInspPicturesModel has properties with the same two names, UTMId and UTMInspectId.
        /// </summary>
        private int _uTMId;
        private int _uTMInspectId;
        private int _itemtypeId;
        private string _itemTypeName;
        private int _jobNo;
        private int _inspectorId;
        private int _standardId;
        private int _subcategoryId;
        private int _categoryId;
        private string _serialNumber;
        private string _representative;
        /// <summary>
        /// Thickness and diminution values are strings, so nothing here checks that they are
        /// numeric. Any arithmetic on them, like the decimal diminution in UTIReadingsModel, has to
        /// parse them first and handle empty or non-numeric text.
        /// </summary>
        private string _orgThk;
        private string _ruleThk;
        private string _maxAllowDim;
        private string _gaugedPort;
        private string _gaugedStarboard;
        private string _dimPort;
        private string _dimPortPct;
        private string _dimStarboard;
        private string _dimStarboardPct;
        private string _comments;
        private string _syncId;

        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;

        public int UTMId { get => _uTMId; set => SetProperty(ref _uTMId, value); }
        public int UTMInspectId { get => _uTMInspectId; set => SetProperty(ref _uTMInspectId, value); }
        /// <summary>
        /// ItemtypeId pairs with ItemTypeName; both are stored as given, and neither is derived
        /// from the other.
        /// </summary>
        public int ItemtypeId { get => _itemtypeId; set => SetProperty(ref _itemtypeId, value); }
        public string ItemTypeName { get => _itemTypeName; set => SetProperty(ref _itemTypeName, value); }
        /// <summary>
        /// JobNo is an int here, as in WorkScopeModel, whereas TimeSheetModel names its job field
        /// JobId.
        /// </summary>
        public int JobNo { get => _jobNo; set => SetProperty(ref _jobNo, value); }
        public int InspectorId { get => _inspectorId; set => SetProperty(ref _inspectorId, value); }
        public int StandardId { get => _standardId; set => SetProperty(ref _standardId, value); }
        public int SubcategoryId { get => _subcategoryId; set => SetProperty(ref _subcategoryId, value); }
        public int CategoryId { get => _categoryId; set => SetProperty(ref _categoryId, value); }
        public string SerialNumber { get => _serialNumber; set => SetProperty(ref _serialNumber, value); }
        public string Representative { get => _representative; set => SetProperty(ref _representative, value); }
        public string OrgThk { get => _orgThk; set => SetProperty(ref _orgThk, value); }
        public string RuleThk { get => _ruleThk; set => SetProperty(ref _ruleThk, value); }
        public string MaxAllowDim { get => _maxAllowDim; set => SetProperty(ref _maxAllowDim, value); }
        public string GaugedPort { get => _gaugedPort; set => SetProperty(ref _gaugedPort, value); }
        public string GaugedStarboard { get => _gaugedStarboard; set => SetProperty(ref _gaugedStarboard, value); }
        public string DimPort { get => _dimPort; set => SetProperty(ref _dimPort, value); }
        public string DimPortPct { get => _dimPortPct; set => SetProperty(ref _dimPortPct, value); }
        public string DimStarboard { get => _dimStarboard; set => SetProperty(ref _dimStarboard, value); }
        public string DimStarboardPct { get => _dimStarboardPct; set => SetProperty(ref _dimStarboardPct, value); }
        public string Comments { get => _comments; set => SetProperty(ref _comments, value); }
        /// <summary>
        /// The audit fields carry no JsonProperty renaming, unlike the pictures and time-sheet
        /// models, which map them to CreatedById and ModifiedById.
        /// </summary>
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
    }
}
