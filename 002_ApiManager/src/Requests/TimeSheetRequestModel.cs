/*
 * Holds one timesheet entry for a job, with two signatures stored as raw byte arrays and the from
 * and to times kept as strings.
 */
using System;

namespace ApiManager.Requests
{
    public class TimeSheetRequestModel
    {
        public int TimeSheetId { get; set; }
        public DateTime? Date { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        public string Activity { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Json.NET and System.Text.Json both write a byte array as a Base64 string, so these
        /// signatures travel as text when serialized with either one.
        /// </summary>
        public byte[] ClientRepresentativeSignature { get; set; }
        public byte[] InspectorSignature { get; set; }
        public int? InspectorId { get; set; }
        public string Equipment { get; set; }
        public string Shift { get; set; }
        public int JobId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
