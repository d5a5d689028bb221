/*
 * Holds the SOP text for one item type at one reporting office. It has a general SOP field and
 * separate per-region texts (SOPUAE, SOPKSA, SOPQatar), and it carries display names next to the
 * item type, office and user ids.
 */
using System;

namespace ApiManager.Requests
{
    public class SOPAreaRequestModel
    {
        public int SopId { get; set; }
        public int ItemtypeId { get; set; }
        public int ReportingOfficeId { get; set; }
        public string OfficeName { get; set; }
        public string SOP { get; set; }
        public string SOPUAE { get; set; }
        public string SOPKSA { get; set; }
        public string SOPQatar { get; set; }
        public string ItemTypeName { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// SyncId is a string in this model, whereas several sibling models use an int.
        /// </summary>
        public string SyncId { get; set; }
        public string CreatedById { get; set; }
        public string ModifiedById { get; set; }
        public string CreatedByName { get; set; }
        public string ModifiedByName { get; set; }
    }
}
