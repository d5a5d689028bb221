/*
 * A change-notifying row for the inventory and stock-receive grid, built on BaseModel. Every
 * settable property stores its value through SetProperty, so PropertyChanged is raised only when
 * the value actually differs. Dates and quantities are kept as plain text, so this class does no
 * parsing or range checking. Newtonsoft attributes rename CreatedBy and ModifiedBy in JSON and
 * leave out the local-only flags and the two computed labels. GroupLabel and DisplayName are
 * worked out each time they are read, from IsKitBoxHeader, KitBoxId, KitBoxName, AssetName and
 * SerialNumber.
 */
using Newtonsoft.Json;      // For JsonProperty/JsonIgnore
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Represents a single line item in the Inventory / Stock Receive grid.
    /// </summary>
    public class AssetInventoryModel : BaseModel
    {
        // ─── Private backing fields ──────────────────────────────────────────────
        private int _id;
        /// <summary>
        /// AssetInventoryId is kept apart from Id, and nothing in this class keeps the two numbers
        /// in step.
        /// </summary>
        private int _assetInventoryId;
        private string _description;
        private string _typesofAsset;
        private string _assetName;
        private string _category;
        private string _brand;
        private string _useFor;
        private string _serialNumber;
        /// <summary>
        /// Purchase, delivery, manufacture, calibration and expiry dates are all held as strings,
        /// so any format is accepted and nothing here compares or validates them.
        /// </summary>
        private string _purchaseDate;
        private string _deliveryDate;
        private string _condition;
        /// <summary>
        /// Quantities are strings too, so arithmetic on UnitQty, TotalQtyOrder, QtyDistributed or
        /// CurrentQtyStock needs a parse first, and this class never checks that the values agree
        /// with each other.
        /// </summary>
        private string _unitQty;
        private string _totalQtyOrder;
        private string _qtyDistributed;
        private string _currentQtyStock;
        private string _stockLocation;
        private string _reOrder;
        private string _itemReOrderQty;
        private string _remarks;
        private string _createdBy;
        private string _createdOn;
        private string _modifiedBy;
        private string _modifiedOn;
        /// <summary>
        /// The nullable ids use null for "not set". KitBoxId also feeds GroupLabel, so only a value
        /// above zero moves a row into the kit-box group.
        /// </summary>
        private int? _storePersonnelId;
        private int? _kitBoxId;
        private string _assetNo;
        private string _batchAndCertNo;
        private string _manufactureDate;
        private string _manufacturerName;
        private bool _isNew;
        private string _userId;
        private string _sNo;
        private string _kitBoxName;
        private int? _raCategoryId;
        private int? _raEquipTypeId;
        private int _jobNo;
        private string _equipment;
        private string _type;
        private string _angle;
        private string _frequency;
        private string _dac;
        private string _sensitivity;
        private string _crystal;
        private string _calRange;
        private string _calibrationDate;
        private string _nextCalibDueDate;
        private string _expiryDate;
        /// <summary>
        /// Input to both computed labels. Changing it raises PropertyChanged under "IsKitBoxHeader"
        /// only, not under "GroupLabel" or "DisplayName".
        /// </summary>
        private bool _isKitBoxHeader;
        private bool _isSelectedForGrid;
        private bool _isSelected;
        // ─── Public properties ───────────────────────────────────────────────────
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int AssetInventoryId { get => _assetInventoryId; set => SetProperty(ref _assetInventoryId, value); }
        public string Description { get => _description; set => SetProperty(ref _description, value); }
        public string TypesofAsset { get => _typesofAsset; set => SetProperty(ref _typesofAsset, value); }
        public string AssetName { get => _assetName; set => SetProperty(ref _assetName, value); }
        public string Category { get => _category; set => SetProperty(ref _category, value); }
        public string Brand { get => _brand; set => SetProperty(ref _brand, value); }
        public string UseFor { get => _useFor; set => SetProperty(ref _useFor, value); }

        /// <summary>Serial number of the asset.</summary>
        public string SerialNumber { get => _serialNumber; set => SetProperty(ref _serialNumber, value); }

        /// <summary>
        /// Manufacture / purchase date as a string.
        /// </summary>
        public string PurchaseDate { get => _purchaseDate; set => SetProperty(ref _purchaseDate, value); }

        /// <summary>
        /// Date the item was physically delivered/received.
        /// </summary>
        public string DeliveryDate { get => _deliveryDate; set => SetProperty(ref _deliveryDate, value); }
        
        /// <summary>
        /// Condition of the item.
        /// </summary>
        public string Condition
        {
            get => _condition;
            set => SetProperty(ref _condition, value);
        }

        /// <summary>Calibration date as a string.</summary>
        public string CalibrationDate { get => _calibrationDate; set => SetProperty(ref _calibrationDate, value); }

        /// <summary>Next calibration due date as a string.</summary>
        public string NextCalibDueDate { get => _nextCalibDueDate; set => SetProperty(ref _nextCalibDueDate, value); }

        /// <summary>
        /// Stored as text like every other quantity here, so "5" and "05" count as different values
        /// and each raises a change.
        /// </summary>
        public string UnitQty { get => _unitQty; set => SetProperty(ref _unitQty, value); }

        /// <summary>Total ordered quantity.</summary>
        public string TotalQtyOrder { get => _totalQtyOrder; set => SetProperty(ref _totalQtyOrder, value); }
        public string QtyDistributed { get => _qtyDistributed; set => SetProperty(ref _qtyDistributed, value); }

        /// <summary>Quantity currently in stock.</summary>
        public string CurrentQtyStock { get => _currentQtyStock; set => SetProperty(ref _currentQtyStock, value); }
        public string StockLocation { get => _stockLocation; set => SetProperty(ref _stockLocation, value); }
        public string ReOrder { get => _reOrder; set => SetProperty(ref _reOrder, value); }
        public string ItemReOrderQty { get => _itemReOrderQty; set => SetProperty(ref _itemReOrderQty, value); }
        public string Remarks { get => _remarks; set => SetProperty(ref _remarks, value); }

        /// <summary>
        /// Serialised as "CreatedById".
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }

        /// <summary>
        /// CreatedOn keeps its own name in JSON. Only CreatedBy and ModifiedBy are renamed.
        /// </summary>
        public string CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }

        /// <summary>
        /// Serialised as "ModifiedById".
        /// </summary>
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public string ExpiryDate { get => _expiryDate; set => SetProperty(ref _expiryDate, value); }
        public string ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public int? StorePersonnelId { get => _storePersonnelId; set => SetProperty(ref _storePersonnelId, value); }
        /// <summary>
        /// GroupLabel returns "Kit Boxes" when the row is a header or KitBoxId is above zero. For
        /// example, KitBoxId 3 gives "Kit Boxes", while null, 0 or -1 give "Asset Items" unless
        /// IsKitBoxHeader is true.
        /// </summary>
        public int? KitBoxId { get => _kitBoxId; set => SetProperty(ref _kitBoxId, value); }
        public int? RACategoryId { get => _raCategoryId; set => SetProperty(ref _raCategoryId, value); }
        public int? RAEquipTypeId { get => _raEquipTypeId; set => SetProperty(ref _raEquipTypeId, value); }

        public string AssetNo { get => _assetNo; set => SetProperty(ref _assetNo, value); }

        public string BatchAndCertNo { get => _batchAndCertNo; set => SetProperty(ref _batchAndCertNo, value); }
        public string ManufactureDate { get => _manufactureDate; set => SetProperty(ref _manufactureDate, value); }
        public string ManufacturerName { get => _manufacturerName; set => SetProperty(ref _manufacturerName, value); }

        /// <summary>
        /// True while this record is new.
        /// Not serialised — local-only flag.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get => _isNew; set => SetProperty(ref _isNew, value); }

        public string UserId { get => _userId; set => SetProperty(ref _userId, value); }
        public string SNo { get => _sNo; set => SetProperty(ref _sNo, value); }
        /// <summary>
        /// DisplayName reads KitBoxName on header rows. On other rows it gives AssetName alone when
        /// SerialNumber is null or whitespace, otherwise "AssetName - SerialNumber"; for example
        /// "Probe" with "A1" gives "Probe - A1". Changing any of these inputs raises
        /// PropertyChanged only under the input's own name.
        /// </summary>
        public string KitBoxName { get => _kitBoxName; set => SetProperty(ref _kitBoxName, value); }

        /// <summary>
        /// True on the single header row that represents an entire KitBox.
        /// Not serialised — used to drive GroupLabel and DisplayName.
        /// </summary>
        [JsonIgnore]
        public bool IsKitBoxHeader { get => _isKitBoxHeader; set => SetProperty(ref _isKitBoxHeader, value); }

        /// <summary>
        /// Group-header label shown in the grid.
        /// "Kit Boxes" for kit-box rows, "Asset Items" for regular rows.
        /// </summary>
        [JsonIgnore]
        public string GroupLabel =>
            IsKitBoxHeader || (KitBoxId.HasValue && KitBoxId > 0)
                ? "Kit Boxes"
                : "Asset Items";

        /// <summary>
        /// Human-readable row label.
        /// Kit-box header row  → "📦 DCB04"
        /// Regular asset row   → "Angle Beam Probe"
        /// </summary>
        [JsonIgnore]
        public string DisplayName =>
            IsKitBoxHeader
                ? $"📦 {KitBoxName}"
                : string.IsNullOrWhiteSpace(SerialNumber)
                    ? AssetName
                    : $"{AssetName} - {SerialNumber}";

        /// <summary>
        /// Left out of JSON, so this selection state exists only on the local object and is lost
        /// when the row is serialised.
        /// </summary>
        [JsonIgnore]
        public bool IsSelectedForGrid { get => _isSelectedForGrid; set => SetProperty(ref _isSelectedForGrid, value); }

        // ─── Calibration fields ──
        public int JobNo { get => _jobNo; set => SetProperty(ref _jobNo, value); }
        /// <summary>
        /// No JsonProperty is applied, so the upper-case property name "EQUIPMENT" is used as the
        /// JSON key as written.
        /// </summary>
        public string EQUIPMENT { get => _equipment; set => SetProperty(ref _equipment, value); }
        public string Type { get => _type; set => SetProperty(ref _type, value); }
        public string Angle { get => _angle; set => SetProperty(ref _angle, value); }
        public string Frequency { get => _frequency; set => SetProperty(ref _frequency, value); }
        /// <summary>
        /// DAC, like the other calibration values, is free text with no unit or format enforced
        /// here.
        /// </summary>
        public string DAC { get => _dac; set => SetProperty(ref _dac, value); }
        public string Sensitivity { get => _sensitivity; set => SetProperty(ref _sensitivity, value); }
        public string Crystal { get => _crystal; set => SetProperty(ref _crystal, value); }

        /// <summary>
        /// Calibration range (e.g. "X2, X20, X2500").
        /// </summary>
        public string CalRange { get => _calRange; set => SetProperty(ref _calRange, value); }

        /// <summary>
        /// A second selection flag, separate from IsSelectedForGrid. It is also left out of JSON,
        /// and setting one flag does not change the other.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
