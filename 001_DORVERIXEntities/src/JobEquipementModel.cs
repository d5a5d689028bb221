/*
 * Carries one equipment line attached to a job, combining identifiers, display names, asset
 * details, certificate file info and a sync id. Every property is a plain store through the
 * inherited SetProperty, with no change tracking and nothing excluded from JSON. Dates are held as
 * strings, so any parsing or formatting is left to callers.
 */
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class JobEquipementModel : BaseModel
    {
        private int _jobEquipmentsId;
        /// <summary>
        /// EquipmentId and AssetInventoryId are nullable, so a JSON null deserializes to null here.
        /// The same null into a plain int such as JobNo makes Newtonsoft throw.
        /// </summary>
        private int? _equipmentId;
        private int? _assetInventoryId;
        private int _jobNo;
        private string _equipmentName;
        private string _assetName;
        /// <summary>
        /// EQSerialNumber and SerialNumber are separate fields; neither is derived from the other.
        /// </summary>
        private string _eqSerialNumber;
        /// <summary>
        /// Stored as text exactly as received. No format is enforced, so an empty or unparseable
        /// date string is kept as is.
        /// </summary>
        private string _dueDate;
        private string _itemtype;
        /// <summary>
        /// Numeric category key. The text fields Category and CategoryName declared below are
        /// stored independently and are not looked up from it.
        /// </summary>
        private int _categoryId;
        private string _loadCell;
        private string _deliveryDate;

        public int JobEquipmentsId
        {
            get
            {
                return _jobEquipmentsId;
            }
            set
            {
                SetProperty(ref _jobEquipmentsId, value);
            }
        }
        public int? EquipmentId
        {
            get
            {
                return _equipmentId;
            }
            set
            {
                SetProperty(ref _equipmentId, value);
            }
        }
        public int? AssetInventoryId
        {
            get
            {
                return _assetInventoryId;
            }
            set
            {
                SetProperty(ref _assetInventoryId, value);
            }
        }
        public int JobNo
        {
            get
            {
                return _jobNo;
            }
            set
            {
                SetProperty(ref _jobNo, value);
            }
        }

        public string EquipmentName
        {
            get
            {
                return _equipmentName;
            }
            set
            {
                SetProperty(ref _equipmentName, value);
            }
        }

        public string AssetName
        {
            get
            {
                return _assetName;
            }
            set
            {
                SetProperty(ref _assetName, value);
            }
        }

        public string EQSerialNumber
        {
            get
            {
                return _eqSerialNumber;
            }
            set
            {
                SetProperty(ref _eqSerialNumber, value);
            }
        }

        public string DueDate
        {
            get
            {
                return _dueDate;
            }
            set
            {
                SetProperty(ref _dueDate, value);
            }
        }

        public string Itemtype
        {
            get
            {
                return _itemtype;
            }
            set
            {
                SetProperty(ref _itemtype, value);
            }
        }

        public int CategoryId
        {
            get
            {
                return _categoryId;
            }
            set
            {
                SetProperty(ref _categoryId, value);
            }
        }
        /// <summary>
        /// Free text with no numeric parsing.
        /// </summary>
        public string LoadCell
        {
            get { return _loadCell; }
            set { SetProperty(ref _loadCell, value); }
        }

        public string DeliveryDate
        {
            get { return _deliveryDate; }
            set { SetProperty(ref _deliveryDate, value); }
        }

        /// <summary>
        /// From here on each backing field sits beside its property rather than in the block above;
        /// behaviour is the same plain SetProperty store.
        /// </summary>
        private string _categoryName;
        public string CategoryName
        {
            get { return _categoryName; }
            set { SetProperty(ref _categoryName, value); }
        }
        private string _personalName;
        public string PersonalName
        {
            get { return _personalName; }
            set { SetProperty(ref _personalName, value); }
        }
        private string _subCategoryName;
        public string SubCategoryName
        {
            get { return _subCategoryName; }
            set { SetProperty(ref _subCategoryName, value); }
        }
        private string _description;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        private string _typesofAsset;
        public string TypesofAsset
        {
            get { return _typesofAsset; }
            set { SetProperty(ref _typesofAsset, value); }
        }
        private string _category;
        public string Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }
        }
        private string _brand;
        public string Brand
        {
            get { return _brand; }
            set { SetProperty(ref _brand, value); }
        }
        private string _serialNumber;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }
        private string _useFor;
        public string UseFor
        {
            get { return _useFor; }
            set { SetProperty(ref _useFor, value); }
        }
        /// <summary>
        /// ModifiedBy is the only audit field on this model; there is no CreatedBy and no
        /// timestamp.
        /// </summary>
        private string _modifiedBy;
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        /// <summary>
        /// Certificate name and path are two independent strings. This class neither builds the
        /// path from the name nor checks that the file exists.
        /// </summary>
        private string _pdfEQPtCertName;
        public string PdfEQPtCertName
        {
            get
            {
                return _pdfEQPtCertName;
            }
            set
            {
                SetProperty(ref _pdfEQPtCertName, value);
            }
        }
        private string _pdfEQPtCertPath;
        public string PdfEQPtCertPath
        {
            get
            {
                return _pdfEQPtCertPath;
            }
            set
            {
                SetProperty(ref _pdfEQPtCertPath, value);
            }
        }
        /// <summary>
        /// Sync id as text; unlike IRATAHoursModel, there are no IsUpdated or IsDeleted flags here.
        /// </summary>
        private string _syncId;
        public string SyncId
        {
            get
            {
                return _syncId;
            }
            set
            {
                SetProperty(ref _syncId, value);
            }
        }
    }
}
