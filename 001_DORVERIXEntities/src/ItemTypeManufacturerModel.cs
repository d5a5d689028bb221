/*
 * Links an item type to a manufacturer as a bindable record with audit fields and local keys. All
 * properties store through the inherited SetProperty without change tracking, and no property is
 * excluded from JSON, so Id and both local keys are serialized too.
 */
using System;
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class ItemTypeManufacturerModel : BaseModel
    {
        private int _itemtypemanufactureid;
        private int _itemtypeid;
        private int _manufacturerid;
        private DateTime _createdon;
        /// <summary>
        /// Audit dates are non-nullable, so an unset one reads DateTime.MinValue, and a JSON null
        /// for either makes deserialization throw.
        /// </summary>
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private int _id;
        private int _localManId;
        private int _localItemTypeId;

        public int ItemTypeManufactureId
        {
            get
            {
                return _itemtypemanufactureid;
            }
            set
            {
                SetProperty(ref _itemtypemanufactureid, value);
            }
        }
        public int ItemTypeId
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
        /// <summary>
        /// The JSON name is ManufactureId, matching ManufacturerModel.ManufactureId. A JSON key
        /// spelled ManufacturerId is not mapped to this property and leaves it at 0.
        /// </summary>
        [JsonProperty("ManufactureId")]
        public int ManufacturerId
        {
            get
            {
                return _manufacturerid;
            }
            set { SetProperty(ref _manufacturerid, value); }
        }
        public DateTime CreatedOn
        {
            get
            {
                return _createdon;
            }
            set
            {
                SetProperty(ref _createdon, value);
            }
        }
        public DateTime ModifiedOn
        {
            get
            {
                return _modifiedon;
            }
            set { SetProperty(ref _modifiedon, value); }
        }
        public string CreatedBy
        {
            get
            {
                return _createdby;
            }
            set
            {
                SetProperty(ref _createdby, value);
            }
        }
        public string ModifiedBy
        {
            get
            {
                return _modifiedby;
            }
            set { SetProperty(ref _modifiedby, value); }
        }
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// LocalManId and LocalItemTypeId sit beside ManufacturerId and ItemTypeId; nothing in this
        /// class keeps each pair in step.
        /// </summary>
        public int LocalManId
        {
            get { return _localManId; }
            set { SetProperty(ref _localManId, value); }
        }
        public int LocalItemTypeId
        {
            get { return _localItemTypeId; }
            set { SetProperty(ref _localItemTypeId, value); }
        }

    }
}
