/*
 * Holds the inspection item being viewed and exposes up to four of its pictures as bindable
 * images. Assigning CurrentItem stores the item, then loads each picture path through
 * CommonMethods.GetBitmapImage into the matching slot. Each picture property that changes raises
 * its own change notification.
 */
using LiftingGear_Windows.Classes;
using System.Windows.Media.Imaging;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.ViewModels
{
    public class BaseItemViewModel : BaseViewModel
    {

        private BitmapImage _pic1;
        public BitmapImage Pic1 { get => _pic1; set => SetProperty(ref _pic1, value); }

        private BitmapImage _pic2;
        public BitmapImage Pic2 { get => _pic2; set => SetProperty(ref _pic2, value); }

        private BitmapImage _pic3;
        public BitmapImage Pic3 { get => _pic3; set => SetProperty(ref _pic3, value); }

        private BitmapImage _pic4;
        public BitmapImage Pic4 { get => _pic4; set => SetProperty(ref _pic4, value); }

        private ItemInspectionDataModel _currentItem;
        public ItemInspectionDataModel CurrentItem
        {
            get => _currentItem;
            set
            {
                // The pictures are reloaded on every assignment, even when SetProperty reports
                // that the item has not changed.
                SetProperty(ref _currentItem, value);
                // Assigning null returns here, so Pic1 to Pic4 keep the images of the previous
                // item.
                if (_currentItem == null) return;
                // Pictures map by list position to Pic1 to Pic4; any after the fourth are not
                // shown, and slots with no picture at their index are emptied.
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 1)
                {
                    Pic1 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[0].PicturePath, false);
                }
                else
                {
                    Pic1 = null;
                }
                // Example: a list of two pictures fills Pic1 and Pic2 and sets Pic3 and Pic4 to
                // null; a null list empties all four slots.
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 2)
                {
                    Pic2 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[1].PicturePath, false);
                }
                else
                {
                    Pic2 = null;
                }
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 3)
                {
                    Pic3 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[2].PicturePath, false);
                }
                else
                {
                    Pic3 = null;
                }
                if (_currentItem.InspectionItemPictures != null && _currentItem.InspectionItemPictures.Count >= 4)
                {
                    Pic4 = CommonMethods.GetBitmapImage(_currentItem.InspectionItemPictures[3].PicturePath, false);
                }
                else
                {
                    Pic4 = null;
                }
            }
        }
    }
}
