/*
 * Per-item counts of prompts, results and overdue entries, keyed by item id and item type id.
 */
namespace LiftingGear_Windows.Models
{
    public class InspectionSummary
    {
        public int mItemId { get; set; }
        public int itemTypeId { get; set; }
        public int Prompts { get; set; }
        public int Results { get; set; }
        public int Overdue { get; set; }

    }
}
