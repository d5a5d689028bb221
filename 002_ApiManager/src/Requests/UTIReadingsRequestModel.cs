/*
 * Holds one set of thickness readings for an optional item as nullable decimals, and nothing is
 * computed from them here.
 */
using System;

namespace ApiManager.Requests
{
   public class UTIReadingsRequestModel
    {
        public int UTIReadingId { get; set; }
        public int? ItemId { get; set; }
        public decimal? ThicknessA { get; set; }
        public decimal? ThicknessB { get; set; }
        public decimal? ThicknessC { get; set; }
        public decimal? ThicknessD { get; set; }
        public decimal? MinGaugedThickness { get; set; }
        public decimal? MinAllowedThickness { get; set; }
        /// <summary>
        /// DiminutionValue and DiminutionPercent are stored as given. No member derives them from
        /// the thickness fields, so callers must keep them consistent.
        /// </summary>
        public decimal? DiminutionValue { get; set; }
        public decimal? DiminutionPercent { get; set; }
        public string Remarks { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
