/*
 * Wraps a list of UTM item inspection rows in the shared list response, which adds the total count
 * and error handling from the base classes. Each row is a flat record in which nearly every number
 * and date is nullable, so an absent JSON key becomes null rather than 0 or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
namespace ApiManager.Response
{
    /// <summary>
    /// Response class for bulk UTM items list
    /// </summary>
    public class BulkUTMItemsListResponse : BaseListResponse
    {
        /// <summary>
        /// List of UTM item inspections
        /// </summary>
        public List<BulkUTMItemResponse> UTM_Item_InspectionsList { get; set; }
    }

    /// <summary>
    /// UTMId is the only non-nullable number, so it reads 0 when missing. The thickness and
    /// dimension figures are strings, and nothing here computes them.
    /// </summary>
    public class BulkUTMItemResponse
    {
        public int UTMId { get; set; }
        public int? UTMInspectId { get; set; }
        public int? ItemtypeId { get; set; }
        public string SerialNumber { get; set; }
        public string Representative { get; set; }
        public string OrgThk { get; set; }
        public string RuleThk { get; set; }
        public string MaxAllowDim { get; set; }
        public string GaugedPort { get; set; }
        public string GaugedStarboard { get; set; }
        public string DimPort { get; set; }
        public string DimPortPct { get; set; }
        public string DimStarboard { get; set; }
        public string DimStarboardPct { get; set; }
        public string Comments { get; set; }
        public int? JobNo { get; set; }
        public int? InspectorId { get; set; }
        public int? StandardId { get; set; }
        public int? SubcategoryId { get; set; }
        public int? CategoryId { get; set; }
        public string SyncId { get; set; }
        /// <summary>
        /// These flags are nullable ints rather than bools, so null, 0 and other values remain
        /// distinct.
        /// </summary>
        public int? IsUpdated { get; set; }
        public int? IsDeleted { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string ItemTypeName { get; set; }
    }
}
