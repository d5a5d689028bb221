/*
 * Records an inspector's hours split into four nullable parts plus training hours, and derives
 * totals from them on every read. The three totals have no setter, so they always reflect the
 * current part values and cannot be assigned.
 */
using System;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class IRATAHoursRequestModel
    {
        public int IRATAExpId { get; set; }
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }
        public decimal? OS_RopeHrs { get; set; }
        public decimal? OS_OtherHrs { get; set; }
        public decimal? OF_RopeHrs { get; set; }
        public decimal? OF_OtherHrs { get; set; }
        public string WorkingHrs { get; set; }
        public string PermitNo { get; set; }
        public decimal? TrainingHrs { get; set; }
        public string Details { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// GetValueOrDefault turns a null part into 0, so OS_RopeHrs = 2.5 with OF_RopeHrs null
        /// gives 2.5.
        /// </summary>
        public decimal TotalRopeHrs { get => OS_RopeHrs.GetValueOrDefault() + OF_RopeHrs.GetValueOrDefault(); }
        public decimal TotalOtherHrs { get => OS_OtherHrs.GetValueOrDefault() + OF_OtherHrs.GetValueOrDefault(); }
        /// <summary>
        /// Adds all four parts and TrainingHrs. For example, rope 2.5, other 1 and training 0.5
        /// give 4. WorkingHrs is a string and is not counted.
        /// </summary>
        public decimal TotalHrs { get => OS_RopeHrs.GetValueOrDefault() + OF_RopeHrs.GetValueOrDefault() + OS_OtherHrs.GetValueOrDefault() + OF_OtherHrs.GetValueOrDefault() + TrainingHrs.GetValueOrDefault(); }
    }
}
