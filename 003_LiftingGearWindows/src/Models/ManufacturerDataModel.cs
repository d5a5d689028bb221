/*
 * Bindable manufacturer record tied to an item type. Each property raises change notification
 * through SetProperty from BaseModel.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.Models
{
    public class ManufacturerDataModel : BaseModel
    {

        private int _manufactureid;
        private string _manufacturename;
        private int _itemtypeid;
        private string _address;
        private int _id;

        public int ManufactureId
        {
            get { return _manufactureid; }
            set { SetProperty(ref _manufactureid, value); }
        }
        public string ManufactureName
        {
            get { return _manufacturename; }
            set { SetProperty(ref _manufacturename, value); }
        }

        public int ItemtypeId
        {
            get { return _itemtypeid; }
            set { SetProperty(ref _itemtypeid, value); }
        }

        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value); }
        }
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// Sets the numbers to 0 and the strings to empty, so bound text starts blank rather than
        /// null. Each assignment goes through the notifying setters.
        /// </summary>
        public ManufacturerDataModel()
            : base()
        {
            this.ManufactureId = 0;
            this.ManufactureName = "";
            this.ItemtypeId = 0;
            this.Address = "";
            this.Id = 0;

        }
    }
}
