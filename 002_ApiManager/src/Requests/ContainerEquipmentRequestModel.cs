/*
 * Holds one container equipment record as settable properties with no behaviour of their own.
 */
using System;

namespace ApiManager.Requests
{
   public class ContainerEquipmentRequestModel
    {
        public int ContainerEquipmentId { get; set; }
        public int ItemId { get; set; }
        public string Type { get; set; }
        public string EquipmentName { get; set; }
        public string Description { get; set; }
        public string SerialNumber { get; set; }
        public string SWL { get; set; }
        public string CoCNumber { get; set; }
        public string ConformsTo { get; set; }
        /// <summary>
        /// InService and PreviousExamination are nullable and stay null when unset. The
        /// non-nullable CreatedOn below defaults to DateTime.MinValue.
        /// </summary>
        public DateTime? InService { get; set; }
        public DateTime? PreviousExamination { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        /// <summary>
        /// IsUpdated and IsDeleted are ints rather than bools, and both default to 0.
        /// </summary>
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
