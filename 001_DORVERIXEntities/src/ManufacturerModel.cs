/*
 * Describes a manufacturer with a name, an item type link, an address and keys, for binding and
 * JSON exchange. The constructor seeds every property, so the string properties start empty rather
 * than null.
 */
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class ManufacturerModel : BaseModel
    {
        private int _manufactureid;
        private string _manufacturename;
        private int _itemtypeid;
        private string _address;
        private int _id;
        private bool _isNew;
        /// <summary>
        /// Assigning through the properties rather than the fields sends each default through
        /// SetProperty. ManufactureName and Address therefore start as empty strings, and
        /// Newtonsoft still overwrites them with any value found in JSON, null included.
        /// </summary>
        public ManufacturerModel()
        {
            ManufactureId = 0;
            ManufactureName = "";
            ItemtypeId = 0;
            Address = "";
            Id = 0;
            IsNew = false;
        }
        public int ManufactureId
        {
            get
            {
                return _manufactureid;
            }
            set
            {
                SetProperty(ref _manufactureid, value);
            }
        }
        public string ManufactureName
        {
            get
            {
                return _manufacturename;
            }
            set
            {
                SetProperty(ref _manufacturename, value);
            }
        }
        public int ItemtypeId
        {
            get
            {
                return _itemtypeid;
            }
            set
            {
                SetProperty(ref _itemtypeid, value);
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                SetProperty(ref _address, value);
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        /// <summary>
        /// Never serialized, so after deserialization it keeps the false set by the constructor.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set { SetProperty(ref _isNew, value); }
        }
    }
}
