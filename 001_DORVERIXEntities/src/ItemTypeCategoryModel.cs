/*
 * Maps an item type to a category as a plain bindable record; every setter just stores through the
 * inherited SetProperty with no change tracking.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    public class ItemTypeCategoryModel : BaseModel
    {
        private int _id;
        private int _itemtypeid;
        private int _categoryid;
        private int _itemtypecategoryid;
        private int _localitemtypeid;

        /// <summary>
        /// Id and LocalItemTypeId are excluded from JSON, so deserialization leaves them at 0. Only
        /// ItemtypeId, CategoryId and ItemtypeCategoryId are exchanged.
        /// </summary>
        [JsonIgnore]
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
        /// Numeric item type key; LocalItemTypeId is a separate field, not derived from it.
        /// </summary>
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
        public int ItemtypeCategoryId
        {
            get
            {
                return _itemtypecategoryid;
            }
            set
            {
                SetProperty(ref _itemtypecategoryid, value);
            }
        }
        [JsonIgnore]
        public int LocalItemTypeId
        {
            get { return _localitemtypeid; }
            set { SetProperty(ref _localitemtypeid, value); }
        }

    }
}
