/*
 * Defines the JSON shape of one inspection item record sent and received through Newtonsoft.Json.
 * It holds link ids, equipment details, test and calibration readings, certificate data and audit
 * fields. Most properties carry a JsonProperty attribute that fixes the exact wire key, which
 * often differs from the C# name in case, underscores or wording. The rest fall back to their own
 * names. Nearly all measurements and dates are plain strings, so the model does no parsing or
 * validation and passes text through unchanged. Only Id is kept out of JSON entirely.
 */
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class InspectionItemRequestModel
    {
        /// <summary>
        /// JsonIgnore keeps Id out of both serialization and deserialization, so a deserialized
        /// instance always has Id 0 until code sets it; ItemId is the value that travels.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }
        [JsonProperty("itemId")]
        public int ItemId { get; set; }
        [JsonProperty("dpis")]
        public string DPIS { get; set; }
        [JsonProperty("assetID")]
        public string AssetID { get; set; }
        /// <summary>
        /// BatchNo and BatchNumber map to two separate keys, "batchNo" and "batchNumber"; both are
        /// written, and setting one leaves the other untouched.
        /// </summary>
        [JsonProperty("batchNo")]
        public string BatchNo { get; set; }
        [JsonProperty("batchNumber")]
        public string BatchNumber { get; set; }
        [JsonProperty("boom")]
        public string Boom { get; set; }
        [JsonProperty("boomLength")]
        public string BoomLength { get; set; }
        [JsonProperty("boomType")]
        public string BoomType { get; set; }
        /// <summary>
        /// The wire key is "radius", not "boomRadius"; renaming the property is harmless, but
        /// editing the attribute string changes what the other side receives.
        /// </summary>
        [JsonProperty("radius")]
        public string BoomRadius { get; set; }
        [JsonProperty("calibration")]
        public string Calibration { get; set; }
        [JsonProperty("calibrationBlockName")]
        public string CalibrationBlockName { get; set; }
        /// <summary>
        /// Dates such as this due date are strings, so whatever text is assigned is sent as is,
        /// with no format check or conversion.
        /// </summary>
        [JsonProperty("calibrationDueOn")]
        public string CalibrationDueDate { get; set; }
        [JsonProperty("calibrationEquipment")]
        public string CalibrationEquipment { get; set; }
        [JsonProperty("testCertDate")]
        public string TestCertDate { get; set; }
        /// <summary>
        /// Non-nullable ints such as CertID and CertType read as 0 when their key is absent, and a
        /// JSON null for them makes Newtonsoft throw while converting.
        /// </summary>
        [JsonProperty("certId")]
        public int CertID { get; set; }
        [JsonProperty("testCertNum")]
        public string TestCertNum { get; set; }
        [JsonProperty("certType")]
        public int CertType { get; set; }
        /// <summary>
        /// Keys with underscores and mixed case, like "client_Test_Procedure_Number", must match
        /// the attribute exactly when writing, so the attribute string is the contract.
        /// </summary>
        [JsonProperty("client_Test_Procedure_Number")]
        public string ClientTestProcedureNumber { get; set; }
        [JsonProperty("comments")]
        public string Comments { get; set; }
        [JsonProperty("condition")]
        public string Condition { get; set; }
        [JsonProperty("consumables")]
        public string Consumables { get; set; }
        [JsonProperty("current")]
        public string Current { get; set; }
        [JsonProperty("dateRemovedFromService")]
        public string DateRemovedFromService { get; set; }
        [JsonProperty("defects")]
        public string Defects { get; set; }
        /// <summary>
        /// The key is spelled "demagnatisation" while the property is Demagnetisation; the key
        /// spelling is what goes over the wire.
        /// </summary>
        [JsonProperty("demagnatisation")]
        public string Demagnetisation { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("equipType")]
        public string EquipType { get; set; }
        [JsonProperty("equipmentNo")]
        public string EquipmentNo { get; set; }
        [JsonProperty("frequency")]
        public string Frequency { get; set; }
        [JsonProperty("gain")]
        public string Gain { get; set; }
        [JsonProperty("imO_Number")]
        public string IMONumber { get; set; }
        [JsonProperty("inspectDate")]
        public string InspectDate { get; set; }
        [JsonProperty("inspectionUnitId")]
        public int InspectionUnitId { get; set; }
        [JsonProperty("inspectorId")]
        public int InspectorId { get; set; }
        [JsonProperty("itemType")]
        public int ItemType { get; set; }
        [JsonProperty("itemValidity")]
        public string ItemValidity { get; set; }
        [JsonProperty("jobNo")]
        public string JobNo { get; set; }
        [JsonProperty("locationId")]
        public int LocationId { get; set; }
        [JsonProperty("lotnumber")]
        public string LotNumber { get; set; }
        [JsonProperty("magnetType")]
        public string MagnetType { get; set; }
        [JsonProperty("mainAuxiliaryHoist")]
        public string MainAuxiliaryHoist { get; set; }
        [JsonProperty("makeType")]
        public string MakeType { get; set; }
        /// <summary>
        /// Unlike the other id fields, ManufacturerId is nullable, so "no manufacturer" can be sent
        /// as JSON null instead of 0.
        /// </summary>
        [JsonProperty("manufacturerId")]
        public int? ManufacturerId { get; set; }
        [JsonProperty("manufDate")]
        public string ManufactureDate { get; set; }
        [JsonProperty("material")]
        public string Material { get; set; }
        [JsonProperty("methodRecording")]
        public string MethodRecording { get; set; }
        [JsonProperty("minimum_Requirements")]
        public string MinimumRequirements { get; set; }
        [JsonProperty("modelNo")]
        public string ModelNo { get; set; }
        [JsonProperty("orderNum")]
        public string OrderNo { get; set; }
        [JsonProperty("phase")]
        public string Phase { get; set; }
        [JsonProperty("probe")]
        public string Probe { get; set; }
        [JsonProperty("proofLoad")]
        public string ProofLoad { get; set; }
        [JsonProperty("qualification")]
        public string Qualification { get; set; }
        [JsonProperty("quantity")]
        public string Quantity { get; set; }
        [JsonProperty("rating")]
        public string Rating { get; set; }
        [JsonProperty("relativeSensitivity")]
        public string RelativeSensitivity { get; set; }
        [JsonProperty("restriction")]
        public string Restriction { get; set; }
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("safeLoad")]
        public string SafeLoad { get; set; }
        /// <summary>
        /// SerialNo travels under "itemSerialNumber", and OrderNo under "orderNum".
        /// </summary>
        [JsonProperty("itemSerialNumber")]
        public string SerialNo { get; set; }
        [JsonProperty("serviceDate")]
        public string ServiceDate { get; set; }
        [JsonProperty("size")]
        public string Size { get; set; }
        [JsonProperty("stageOfExam")]
        public string StageOfExam { get; set; }
        [JsonProperty("standardId")]
        public string StandardId { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("structure")]
        public string Structure { get; set; }
        [JsonProperty("subCategoryId")]
        public int SubCategoryId { get; set; }
        [JsonProperty("technique")]
        public string Technique { get; set; }
        [JsonProperty("test_Procedure_Number")]
        public string TestProcedureNumber { get; set; }
        [JsonProperty("testWeight")]
        public string TestWeight { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("wireRopeDia")]
        public string WireRopeDia { get; set; }
        /// <summary>
        /// CreatedBy and ModifiedBy hold identifier strings and are written under the keys
        /// "createdById" and "modifiedById".
        /// </summary>
        [JsonProperty("createdById")]
        public string CreatedBy { get; set; }
        [JsonProperty("modifiedById")]
        public string ModifiedBy { get; set; }
        /// <summary>
        /// These DateTime values are not nullable: if never set, DateTime.MinValue is written, and
        /// Newtonsoft uses ISO 8601 text by default.
        /// </summary>
        [JsonProperty("createdOn")]
        public System.DateTime CreatedOn { get; set; }
        [JsonProperty("modifiedOn")]
        public System.DateTime ModifiedOn { get; set; }
        [JsonProperty("syncId")]
        public string SyncId { get; set; }
        [JsonProperty("issueDate")]
        public string IssueDate { get; set; }
        [JsonProperty("class_Number")]
        public string ClassNo { get; set; }
        [JsonProperty("rigId")]
        public int RigId { get; set; }
        /// <summary>
        /// From here, properties without JsonProperty are written under their own C# names, for
        /// example "AssetInventoryId", unless the serializer settings apply a naming strategy.
        /// </summary>
        public int AssetInventoryId { get; set; }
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
        /// IsFirstExam and IsEquipInstalled are strings, unlike the bool flags further down, so any
        /// text value passes through.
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
        public string HelideckInspection { get; set; }
        public string SWLUnit { get; set; }
        /// <summary>
        /// The key is "preperation", spelled as in the attribute.
        /// </summary>
        [JsonProperty("preperation")]
        public string Preperation { get; set; }
        public string Process { get; set; }
        public string Indicator { get; set; }
        public string Particles { get; set; }
        public string PowderConc { get; set; }
        public string InspectedAreas { get; set; }
        public string WetFluorescent { get; set; }
        public string DryPowder { get; set; }
        public string ReportType { get; set; }
        /// <summary>
        /// Bool flags default to false and are always written as true or false, so "not answered"
        /// cannot be told apart from false.
        /// </summary>
        public bool IsTestLoad { get; set; }
        public bool IsNameplate { get; set; }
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
        /// Explicit camelCase keys resume for this group of fields.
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
        /// SusAreaId and SopId have no attribute, so they travel in PascalCase and read as 0 when
        /// missing; their names match the ids in SuspectAreaRequestModel and SOPAreaRequestModel.
        /// </summary>
        public int SusAreaId { get; set; }
        public int SopId { get; set; }
    }
}
