/*
 * Carries one inspection unit's test setup as JSON: probe and equipment details, dwell and dry
 * times, application and removal methods, magnetic current and pole spacing, and calibration
 * results. Every property has an explicit JsonProperty key, and these keys mix camelCase and
 * underscore forms such as "inspection_UnitId".
 */
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class InspectionUnitRequestModel
    {
        [JsonProperty("inspection_UnitId")]
        public int InspectionUnitId { get; set; }
        [JsonProperty("categoryId")]
        public int CategoryId { get; set; }
        [JsonProperty("unitSerialNumber")]
        public string UnitSerialNumber { get; set; }
        [JsonProperty("thickness")]
        public string Thickness { get; set; }
        /// <summary>
        /// A nullable int rather than a bool, so null (not recorded) is kept apart from 0, and a
        /// JSON null reads without error.
        /// </summary>
        [JsonProperty("isThicknessChecked")]
        public int? IsThicknessChecked { get; set; }
        [JsonProperty("thicknessResult")]
        public string ThicknessResult { get; set; }
        [JsonProperty("probeType")]
        public string ProbeType { get; set; }
        [JsonProperty("probe_Type_Serial_Number")]
        public string ProbeTypeSerialNumber { get; set; }
        [JsonProperty("probe_Type_Model_Number")]
        public string ProbeTypeModelNumber { get; set; }
        [JsonProperty("equipment_Type")]
        public string EquipmentType { get; set; }
        [JsonProperty("equipment_Type_Serial_Number")]
        public string EquipmentTypeSerialNumber { get; set; }
        [JsonProperty("equipment_Type_Model_Number")]
        public string EquipmentTypeModelNumber { get; set; }
        [JsonProperty("dwell_Time")]
        public string DwellTime { get; set; }
        [JsonProperty("dry_Time")]
        public string DryTime { get; set; }
        [JsonProperty("method_Of_Application")]
        public string MethodOfApplication { get; set; }
        [JsonProperty("contrast_Media")]
        public string ContrastMedia { get; set; }
        [JsonProperty("method_Of_Removal")]
        public string MethodOfRemoval { get; set; }
        [JsonProperty("indicator")]
        public string Indicator { get; set; }
        [JsonProperty("current")]
        public string Current { get; set; }
        [JsonProperty("poleSpacing")]
        public string PoleSpacing { get; set; }
        /// <summary>
        /// FluxReading is written under the key "fluxRading", which must stay exactly as written.
        /// </summary>
        [JsonProperty("fluxRading")]
        public string FluxReading { get; set; }
        [JsonProperty("calibrationResults")]
        public string CalibrationResults { get; set; }
        [JsonProperty("syncId")]
        public string SyncId { get; set; }
    }
}
