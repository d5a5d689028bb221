/*
 * Describes an item type with its name, category links, a sections flag and audit fields for
 * binding and JSON exchange. Each setter stores through the inherited SetProperty without change
 * tracking. Only IsNew is kept out of JSON, and the two audit user fields travel under different
 * JSON names.
 */
using System;
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class ItemTypeModel : BaseModel
    {
        /// <summary>
        /// Id and ItemTypeID are separate keys, both written to JSON; setting one does not change
        /// the other.
        /// </summary>
        private int _id;
        private int _itemtypeid;
        private string _name;
        private int _categoryid;
        private int _categorytypeid;
        private bool _iscontainssections;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private bool _isNew;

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

        public int ItemTypeID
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


        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }
        /// <summary>
        /// CategoryTypeId and CategoryId are independent ints; nothing here checks that they agree.
        /// </summary>
        public int CategoryTypeId
        {
            get
            {
                return _categorytypeid;
            }
            set
            {
                SetProperty(ref _categorytypeid, value);
            }
        }
        public int CategoryId
        {
            get
            {
                return _categoryid;
            }
            set
            {
                SetProperty(ref _categoryid, value);
            }
        }

        public bool IsContainsSections
        {
            get
            {
                return _iscontainssections;
            }
            set
            {
                SetProperty(ref _iscontainssections, value);
            }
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

        /// <summary>
        /// Read and written as CreatedById in JSON. A plain CreatedBy key in incoming JSON is not
        /// mapped here, so the value would stay null.
        /// </summary>
        [JsonProperty("CreatedById")]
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

        /// <summary>
        /// Same renaming for ModifiedBy, which maps to ModifiedById.
        /// </summary>
        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get
            {
                return _modifiedby;
            }
            set { SetProperty(ref _modifiedby, value); }
        }

        /// <summary>
        /// Local state only: never serialized, so a deserialized item type always starts with IsNew
        /// false.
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
