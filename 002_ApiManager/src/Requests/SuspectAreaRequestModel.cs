/*
 * Holds a suspect area's id and name with a string sync id and audit fields.
 */
using System;

namespace ApiManager.Requests
{
    public class SuspectAreaRequestModel
    {
        public int SusAreaId { get; set; }
        public string SusAreaName { get; set; }
        public string SyncId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
