/*
 * Plain suspect-area record with a sync id and created and modified audit fields.
 */
using System;

namespace LiftingGear_Windows.Models
{
    public class SuspectAreaPopupModel
    {
        public int Id { get; set; }
        public int SusAreaId { get; set; }
        public string SusAreaName { get; set; }
        public string SyncId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Id stays 0, and both dates stay DateTime.MinValue. The name defaults to "UnKnown" and
        /// the other strings to empty.
        /// </summary>
        public SuspectAreaPopupModel()
        {
            this.SusAreaId = 0;
            this.SusAreaName ="UnKnown";
            this.SyncId = "";
            this.CreatedBy = "";
            this.ModifiedBy = "";
        }
    }
}
