/*
 * Tracks one work scope line for a job, with optional daily meeting link, estimated, spent and
 * remaining days, percent completed, and audit and sync data.
 */
using System;

namespace ApiManager.Requests
{
    public class WorkScopeRequestModel
    {
        public int WorkScopeId { get; set; }
        /// <summary>
        /// Nullable, so a work scope can exist without a daily meeting and its day counts can be
        /// left unset.
        /// </summary>
        public int? DailyMeetingId { get; set; }
        public int JobNo { get; set; }
        public string WorkScope { get; set; }
        public decimal? EstDaysOnTask { get; set; }
        public decimal? DaysOnTask { get; set; }
        public decimal? DaysRemaining { get; set; }
        public decimal? PctCompleted { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        /// <summary>
        /// IsUpdated and IsDeleted are ints rather than bools.
        /// </summary>
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
