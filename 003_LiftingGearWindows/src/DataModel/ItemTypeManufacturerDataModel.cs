/*
 * Pairs an item-type and manufacturer link with its manufacturer and item types; the constructor
 * fills all three with empty objects, so readers never meet null until a caller assigns one.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace LiftingGear_Windows.DataModel
{
    public class ItemTypeManufacturerDataModel
    {
        public ItemTypeManufacturerModel ItemTypeManufacturer { get; set; }
        public ManufacturerModel Manufacturer { get; set; }
        public List<ItemTypeModel> ItemTypes { get; set; }
        public ItemTypeManufacturerDataModel()
        {
            ItemTypeManufacturer = new ItemTypeManufacturerModel();
            Manufacturer = new ManufacturerModel();
            ItemTypes = new List<ItemTypeModel>();
        }
    }
}
