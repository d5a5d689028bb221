/*
 * Pairs an item type with a manufacturer. The constructor fills both with new empty models, so
 * neither starts null.
 */
namespace LiftingGear_Windows.Models
{
    using DORVERIX.Entities;
    public class ItemTypePopupModel
    {
        public ItemTypeModel ItemType { get; set; }
        public ManufacturerModel Manufacturer { get; set; }
        public ItemTypePopupModel()
        {
            ItemType = new ItemTypeModel();
            Manufacturer = new ManufacturerModel();


        }
    }
}
