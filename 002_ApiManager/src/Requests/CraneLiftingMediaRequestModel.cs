/*
 * Carries one crane lifting media record. DateOfInstallation may be null, but CreatedOn and
 * ModifiedOn are non-nullable and hold DateTime.MinValue unless set.
 */
using System;

namespace ApiManager.Requests
{
    public class CraneLiftingMediaRequestModel
    {
        public int MediaId { get; set; }
        public int ItemId { get; set; }
        public string Description { get; set; }
        public string IDNumber { get; set; }
        /// <summary>
        /// This is kept as free text, so no numeric value is parsed or checked here.
        /// </summary>
        public string MBL_SWL { get; set; }
        public string Manufacturer_DOM { get; set; }
        public string ECDeclarationOfConformity { get; set; }
        public DateTime? DateOfInstallation { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
