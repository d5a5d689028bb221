/*
 * Carries one inspection record for an item, with Json.NET attributes shaping two parts of its
 * JSON. RepId is left out when it is null, and the creator and modifier fields go out under names
 * ending in Id. Every other property serializes under its own name, and the many contact,
 * installation and date fields are free-text strings.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class HLLItemInspectionRequestModel
    {
        public int HLLId { get; set; }
        public int ItemId { get; set; }
        public int JobNo { get; set; }
        public int RigId { get; set; }
        /// <summary>
        /// NullValueHandling.Ignore drops RepId from the written JSON when it is null. For example,
        /// RepId = null yields no RepId key at all, while RepId = 5 writes 5. Only this member
        /// carries that setting in this type.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? RepId { get; set; }
        public int InspectorId { get; set; }
        public string SyncId { get; set; }
        public int ClassofUseId { get; set; }
        public string ClassofUseName { get; set; }
        public string Coordinates { get; set; }
        public string HLA_Limitations { get; set; }
        public string Status { get; set; }
        public string ADNOC { get; set; }
        public string LastInspDate { get; set; }
        public string LAAExpiryDate { get; set; }
        /// <summary>
        /// These four members are plain bools, so an unset one serializes as false rather than
        /// being omitted.
        /// </summary>
        public bool AW139 { get; set; }
        public bool AW169 { get; set; }
        public bool AW189 { get; set; }
        public bool BELL412 { get; set; }
        public string FREQ { get; set; }
        public string HElevation { get; set; }
        public string LastInspectionReport { get; set; }
        public string HLATemplate { get; set; }
        public string HOpsManual { get; set; }
        public string InstalLQ { get; set; }
        public string InstalBarge { get; set; }
        public string InstalRig { get; set; }
        public string InstalVessel { get; set; }
        public string InstalNPAI { get; set; }
        public string InstalDPV { get; set; }
        public string OIMName { get; set; }
        public string OIMTel { get; set; }
        public string SafteyName { get; set; }
        public string SafteyTel { get; set; }
        public string InspCarriedName { get; set; }
        public string InspCarriedTel { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// FREQId is an int that defaults to 0 and is separate from the FREQ string above, and
        /// nothing here keeps the two in step.
        /// </summary>
        public int FREQId { get; set; }
        public string AcceptApproval { get; set; }
        public string HeliportAIP { get; set; }
        public string CollocatedAerodrome { get; set; }
        public string NightOperations { get; set; }
        public string AviationFuel { get; set; }
        public string HeliportMgr { get; set; }
        public string MgrTitle { get; set; }
        public string DelegatedRep { get; set; }
        public string RepTitle { get; set; }
        public int ItemtypeId { get; set; }
        public int SubCategoryId { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// The creator and modifier are read and written as CreatedById and ModifiedById, so JSON
        /// that uses the property names would leave them empty.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get; set; }
    }
}
