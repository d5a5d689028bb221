/*
 * Groups an item type with its category links and a category type; only CategoryType assigns
 * through SetProperty, while the other two are plain auto-properties.
 */
using System.Collections.Generic;
using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    public class ItemTypeDataModel : BaseModel
    {
        private CategoryTypeModel _categoryType;
        public ItemTypeModel ItemType { get; set; }
        public List<ItemTypeCategoryModel> Categories { get; set; }
        public CategoryTypeModel CategoryType
        {
            get => _categoryType;
            set => SetProperty(ref _categoryType, value);
        }
    }
}
