/*
 * Groups a standard with its standard type and item type so a view can bind to all three from one
 * object; every setter assigns through SetProperty.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    public class StandardDataModel: BaseModel
    {
        private StandardModel _standard;
        private StandardTypeModel _standardType;
        private ItemTypeModel _itemType;

        public StandardModel Standard
        {
            get => _standard;
            set => SetProperty(ref _standard, value);
        }
        public StandardTypeModel StandardType
        {
            get => _standardType;
            set => SetProperty(ref _standardType, value);
        }
        public ItemTypeModel ItemType
        {
            get => _itemType;
            set => SetProperty(ref _itemType, value);
        }
    }
}
