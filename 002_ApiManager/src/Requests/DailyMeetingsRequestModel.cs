/*
 * Holds one daily meeting entry tied to a job through JobId, as settable properties with no logic.
 */
using System;

namespace ApiManager.Requests
{
    public class DailyMeetingsRequestModel
    {
        public int DailyMeetingId { get; set; }
        public DateTime? MeetingDate { get; set; }
        public string Activity { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// JobId is non-nullable, so when it is unset it is 0 rather than null.
        /// </summary>
        public int JobId { get; set; }
        public string SyncId { get; set; }
        public string WorkScope { get; set; }
        public string ConReport { get; set; }
        public string AddWork { get; set; }
        public string Delays { get; set; }
        /// <summary>
        /// The percentage, day counts and time estimate are strings, so no numeric parsing or range
        /// check happens in this type.
        /// </summary>
        public string PctWorkscope { get; set; }
        public string AlloctDays { get; set; }
        public string OnSiteDays { get; set; }
        public string EstTime { get; set; }
        public string ChargedEqup { get; set; }
        public string Toolbox { get; set; }
        public string TimeKeep { get; set; }
        public string PerformSwp { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
