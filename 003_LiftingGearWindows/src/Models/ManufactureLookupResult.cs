/*
 * Links a record id and a sync id to a manufacturer id.
 */
namespace LiftingGear_Windows.Models
{
    public class ManufactureLookupResult
    {
        public int Id { get; set; }
        public string SyncId { get; set; }
        public int ManufactureId { get; set; }
    }
}
