/*
 * Flat data carrier for one inspection item as exchanged in bulk JSON, holding many optional
 * detail fields in one class. Newtonsoft attributes rename some properties, so their JSON keys
 * differ from the C# names; properties without an attribute use their own names. Three child lists
 * start empty, while the other nested lists and the helideck object start null, so readers must
 * null-check those. Most values are plain strings, so dates and measurements pass through as
 * received text with no parsing or checking.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{

    /// <summary>
    /// Represents the response of an inspection item
    /// </summary>
    public class BulkItemResponse
    {

        /// <summary>
        /// Non-nullable int, so it reads as 0 when the JSON omits it, and a missing id cannot be
        /// told apart from a zero one.
        /// </summary>
        public int ItemId { get; set; }
        public string DPIS { get; set; }
        public string AssetID { get; set; }
        /// <summary>
        /// Independent of BatchNumber below; nothing here copies one into the other, so each must
        /// be set on its own.
        /// </summary>
        public string BatchNo { get; set; }
        public string BatchNumber { get; set; }
        public string Boom { get; set; }
        public string BoomLength { get; set; }
        public string BoomType { get; set; }
        /// <summary>
        /// Read and written under the key Radius; renaming the C# property keeps that key, but
        /// editing the attribute changes it.
        /// </summary>
        [JsonProperty("Radius")]
        public string BoomRadius { get; set; }
        public string Calibration { get; set; }
        public string CalibrationBlockName { get; set; }
        /// <summary>
        /// Exchanged as CalibrationDueOn and kept as text, so its date format is whatever the
        /// sender used.
        /// </summary>
        [JsonProperty("CalibrationDueOn")]
        public string CalibrationDueDate { get; set; }
        public string CalibrationEquipment { get; set; }
        public string TestCertDate { get; set; }
        public int CertId { get; set; }
        public string TestCertNum { get; set; }
        public int CertType { get; set; }
        /// <summary>
        /// The JSON key keeps the underscores (Client_Test_Procedure_Number) that the C# name
        /// drops.
        /// </summary>
        [JsonProperty("Client_Test_Procedure_Number")]
        public string ClientTestProcedureNumber { get; set; }
        public string Comments { get; set; }
        public string Condition { get; set; }
        public string Consumables { get; set; }
        public string Current { get; set; }
        public string DateRemovedFromService { get; set; }
        public string Defects { get; set; }
        /// <summary>
        /// The key must be spelled exactly demagnatisation; a key using the property's own spelling
        /// does not match it.
        /// </summary>
        [JsonProperty("demagnatisation")]
        public string Demagnetisation { get; set; }
        public string Description { get; set; }
        public string EquipType { get; set; }
        public string EquipmentNo { get; set; }
        public string Frequency { get; set; }
        public string Gain { get; set; }
        [JsonProperty("IMO_Number")]
        public string IMONumber { get; set; }
        public string InspectDate { get; set; }
        /// <summary>
        /// Nullable, like StandardId further down, so a missing value stays null; the other ids
        /// here read 0 instead.
        /// </summary>
        public int? InspectionUnitId { get; set; }
        public int InspectorId { get; set; }
        public int ItemType { get; set; }
        public string ItemValidity { get; set; }
        public string JobNo { get; set; }
        public int LocationId { get; set; }
        public string LotNumber { get; set; }
        public string MagnetType { get; set; }
        public string MainAuxiliaryHoist { get; set; }
        public string MakeType { get; set; }
        public int ManufacturerId { get; set; }
        /// <summary>
        /// Exchanged under ManufDate.
        /// </summary>
        [JsonProperty("ManufDate")]
        public string ManufactureDate { get; set; }
        public string Material { get; set; }
        public string MethodRecording { get; set; }
        public string MinimumRequirements { get; set; }
        public string ModelNo { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is not null after construction. By default Newtonsoft
        /// fills this existing list when the key is present, and sets null only if the JSON sends
        /// null.
        /// </summary>
        public List<CraneLiftingMediaModel> CraneLiftingMediaList { get; set; } = new List<CraneLiftingMediaModel>();
        /// <summary>
        /// Uses the camelCase key orderNum.
        /// </summary>
        [JsonProperty("orderNum")]
        public string OrderNo { get; set; }
        public string Phase { get; set; }
        public string Preparation { get; set; }
        public string Probe { get; set; }
        public string ProofLoad { get; set; }
        public string Qualification { get; set; }
        public string Quantity { get; set; }
        public string Rating { get; set; }
        public string RelativeSensitivity { get; set; }
        public string Restriction { get; set; }
        public string Result { get; set; }
        public string SafeLoad { get; set; }
        /// <summary>
        /// Exchanged as ItemSerialNumber.
        /// </summary>
        [JsonProperty("ItemSerialNumber")]
        public string SerialNo { get; set; }
        public string ServiceDate { get; set; }
        public string Size { get; set; }
        public string StageOfExam { get; set; }
        public int? StandardId { get; set; }
        public string Status { get; set; }
        public string Structure { get; set; }
        public int SubCategoryId { get; set; }        
        public string Technique { get; set; }
        [JsonProperty("Test_Procedure_Number")]
        public string TestProcedureNumber { get; set; }
        public string TestWeight { get; set; }
        public string Type { get; set; }
        public string WireRopeDia { get; set; }
        /// <summary>
        /// The key is CreatedById even though the value is a string; ModifiedBy below follows the
        /// same pattern.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get; set; }
        public List<ContainerEquipmentModel> ContainerEquipmentList { get; set; } = new List<ContainerEquipmentModel>();
        /// <summary>
        /// DateTime rather than string, unlike the other dates, so an absent key gives
        /// DateTime.MinValue and the JSON text must parse as a date.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// Exchanged as Class_Number.
        /// </summary>
        [JsonProperty("Class_Number")]
        public string ClassNo { get; set; }
        public string IssueDate { get; set; }
        public string DateNextThExam { get; set; }
        public string DateLastThInspection { get; set; }
        public string Capacity { get; set; }
        public string Observation { get; set; }
        public string SWL { get; set; }
        public string TareWeight { get; set; }
        public string PayLoad { get; set; }
        public string MaxGrossWeight { get; set; }
        public string MPICertNum { get; set; }
        public string MPICertDate { get; set; }
        public string ExamParticulars { get; set; }
        /// <summary>
        /// String rather than bool, unlike IsTestLoad and the other Is flags further down, so its
        /// values arrive as text.
        /// </summary>
        public string IsFirstExam { get; set; }
        public string IsEquipInstalled { get; set; }
        public string MPICompany { get; set; }
        public string TesterCompany { get; set; }
        public string DValue { get; set; }
        public string TValue { get; set; }
        public string PctSafeLoad { get; set; }
        public string MeasurementReading { get; set; }
        public string DrawingRefNo { get; set; }
        public string LoadCell { get; set; }
        public string Installation { get; set; }
        public string CleanerBatchNo { get; set; }
        public string AcceptCriteria { get; set; }
        public string LightIntensity { get; set; }
        public string LightMeterSN { get; set; }
        public string DetectionMedia { get; set; }
        public string Temperature { get; set; }
        public string DwellTime { get; set; }
        public string DevTime { get; set; }
        public string RemovalMethod { get; set; }
        public string STCheck { get; set; }
        public string QCCheck { get; set; }
        public string SWLUnit { get; set; }
        /// <summary>
        /// Separate from Preparation above: the key preperation fills this property, and the key
        /// Preparation fills the other.
        /// </summary>
        [JsonProperty("preperation")]
        public string Preperation { get; set; }
        public string Process { get; set; }
        public string Indicator { get; set; }
        public string Particles { get; set; }
        public string PowderConc { get; set; }
        public string WetFluorescent { get; set; }
        public string DryPowder { get; set; }
        public string ReportType { get; set; }
        /// <summary>
        /// Plain bool, so an absent key leaves false, which looks the same as an explicit false.
        /// </summary>
        public bool IsTestLoad { get; set; }
        public bool IsNameplate { get; set; }
        /// <summary>
        /// Pre-initialized like CraneLiftingMediaList, so it starts empty rather than null.
        /// </summary>
        public List<UTIReadingsModel> UTIReadingList { get; set; } = new List<UTIReadingsModel>();
        public string Height { get; set; }
        public string WindVelocity { get; set; }
        public bool IsManufDrawing { get; set; }
        public string MastPosition { get; set; }
        public string DevpMakeType { get; set; }
        public string ClrMakeType { get; set; }
        public string InternalId { get; set; }
        public string Invoice { get; set; }
        public string Norm { get; set; }
        /// <summary>
        /// This key and the next few use a lowercase first letter, unlike most keys in this class.
        /// </summary>
        [JsonProperty("chassisNumber")]
        public string ChassisNumber { get; set; }
        [JsonProperty("previousLoadTest")]
        public string PreviousLoadTest { get; set; }
        [JsonProperty("previousInspection")]
        public string PreviousInspection { get; set; }
        [JsonProperty("loadChart")]
        public string LoadChart { get; set; }
        [JsonProperty("operationManual")]
        public string OperationManual { get; set; }
        [JsonProperty("dailyCheck")]
        public string DailyCheck { get; set; }
        [JsonProperty("speedLimit")]
        public string SpeedLimit { get; set; }
        [JsonProperty("inspectionScope")]
        public string InspectionScope { get; set; }
        [JsonProperty("oemCertificate")]
        public string OEMCertificate { get; set; }

        /// <summary>
        /// Both ids are non-nullable, so a missing key reads as 0.
        /// </summary>
        public int SusAreaId { get; set; }
        public int SopId { get; set; }

        [JsonProperty("AssetInventoryId")]
        public int AssetInventoryId { get; set; }

        [JsonProperty("InspectedAreas")]
        public string InspectedAreas { get; set; }

        /// <summary>
        /// Unlike the three pre-initialized lists above, this list and the next two are null when
        /// their key is absent.
        /// </summary>
        public List<InspectionItemPicturesModel> InspectionItemPictures { get; set; }

        public List<InspectionResultModel> InspectionPromtResultList { get; set; }

        public List<CorrectiveActionsResponse> CorrectiveActions { get; set; }

        /// <summary>
        /// Nested object that is null unless the JSON supplies HelideckInspection.
        /// </summary>
        [JsonProperty("HelideckInspection")]
        public HLLItemInspectionModel HelideckInspection { get; set; }
    }
}
