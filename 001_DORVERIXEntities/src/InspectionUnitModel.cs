/*
 * Holds the details of one inspection unit: category, serial numbers, thickness readings, probe
 * and equipment data, test parameters and calibration. It is shaped for Json.NET, with many
 * snake-case key names. Every property writes through the inherited SetProperty. UnitSerialNumber
 * is the only property with custom logic: a change to it is also copied into the backing field of
 * EquipmentTypeSerialNumber, while setting EquipmentTypeSerialNumber directly leaves
 * UnitSerialNumber alone.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Model for DORVERIX InspectionUnitModel
    /// </summary>
    public class InspectionUnitModel : BaseModel
    {
        private int _id;
        private int _inspectionUnitId;
        private int _categoryId;
        private string _unitSerialNumber;
        private string _thickness;
        private int _isThicknessChecked;
        private string _thicknessResult;
        private string _probeType;
        private string _probeTypeSerialNumber;
        private string _probeTypeModelNumber;
        private string _equipmentType;
        private string _equipmentTypeSerialNumber;
        private string _equipmentTypeModelNumber;
        private string _dwellTime;
        private string _dryTime;
        private string _methodOfApplication;
        private string _contrastMedia;
        private string _methodOfRemoval;
        private string _indicator;
        private string _current;
        private string _poleSpacing;
        private string _fluxReading;
        private string _calibrationResults;
        private string _calibrationValidity;

        [JsonIgnore]
        public int Id { get => _id; set => SetProperty(ref _id, value); }

        /// <summary>
        /// Serialized as Inspection_UnitId, the same key InspectionItemsUnitsModel uses for its
        /// nullable counterpart. Here it is a plain int, so a missing key leaves 0.
        /// </summary>
        [JsonProperty("Inspection_UnitId")]
        public int InspectionUnitId { get => _inspectionUnitId; set => SetProperty(ref _inspectionUnitId, value); }

        public int CategoryId { get => _categoryId; set => SetProperty(ref _categoryId, value); }

        /// <summary>
        /// Mirrors into EquipmentTypeSerialNumber one way only. After UnitSerialNumber = "A", then
        /// EquipmentTypeSerialNumber = "B", then UnitSerialNumber = "C", both properties read "C".
        /// </summary>
        public string UnitSerialNumber
        {
            get => _unitSerialNumber;
            set
            {
                // Equal values skip both writes, so reassigning the current serial does not reset
                // a diverged equipment serial. With UnitSerialNumber "A" and
                // EquipmentTypeSerialNumber "B", setting UnitSerialNumber to "A" leaves "B" in
                // place.
                if (_unitSerialNumber != value)
                {
                    SetProperty(ref _unitSerialNumber, value);
                    // Writes the equipment serial backing field directly, passing
                    // nameof(UnitSerialNumber) as the third argument to SetProperty.
                    SetProperty(ref _equipmentTypeSerialNumber, value, nameof(UnitSerialNumber));
                }
            }
        }

        public string Thickness { get => _thickness; set => SetProperty(ref _thickness, value); }

        /// <summary>
        /// An int rather than a bool, so the JSON value is numeric.
        /// </summary>
        public int IsThicknessChecked { get => _isThicknessChecked; set => SetProperty(ref _isThicknessChecked, value); }

        public string ThicknessResult { get => _thicknessResult; set => SetProperty(ref _thicknessResult, value); }

        public string ProbeType { get => _probeType; set => SetProperty(ref _probeType, value); }

        [JsonProperty("Probe_Type_Serial_Number")]
        public string ProbeTypeSerialNumber { get => _probeTypeSerialNumber; set => SetProperty(ref _probeTypeSerialNumber, value); }

        /// <summary>
        /// Json.NET reads and writes this property under the key exactly as spelled here,
        /// Prove_Type_Model_Number.
        /// </summary>
        [JsonProperty("Prove_Type_Model_Number")]
        public string ProbeTypeModelNumber { get => _probeTypeModelNumber; set => SetProperty(ref _probeTypeModelNumber, value); }

        [JsonProperty("Equipment_Type")]
        public string EquipmentType { get => _equipmentType; set => SetProperty(ref _equipmentType, value); }

        [JsonProperty("Equipment_Type_Serial_Number")]
        public string EquipmentTypeSerialNumber { get => _equipmentTypeSerialNumber; set => SetProperty(ref _equipmentTypeSerialNumber, value); }

        [JsonProperty("Equipment_Type_Model_Number")]
        public string EquipmentTypeModelNumber { get => _equipmentTypeModelNumber; set => SetProperty(ref _equipmentTypeModelNumber, value); }

        [JsonProperty("Dwell_Time")]
        public string DwellTime { get => _dwellTime; set => SetProperty(ref _dwellTime, value); }

        [JsonProperty("Dry_Time")]
        public string DryTime { get => _dryTime; set => SetProperty(ref _dryTime, value); }

        [JsonProperty("Method_Of_Application")]
        public string MethodOfApplication { get => _methodOfApplication; set => SetProperty(ref _methodOfApplication, value); }

        [JsonProperty("Contrast_Media")]
        public string ContrastMedia { get => _contrastMedia; set => SetProperty(ref _contrastMedia, value); }

        [JsonProperty("Method_Of_Removal")]
        public string MethodOfRemoval { get => _methodOfRemoval; set => SetProperty(ref _methodOfRemoval, value); }

        /// <summary>
        /// Indicator, Current, PoleSpacing, FluxReading and the calibration fields carry no
        /// JsonProperty, so under default settings they use their own names as keys.
        /// </summary>
        public string Indicator { get => _indicator; set => SetProperty(ref _indicator, value); }

        public string Current { get => _current; set => SetProperty(ref _current, value); }

        public string PoleSpacing { get => _poleSpacing; set => SetProperty(ref _poleSpacing, value); }

        public string FluxReading { get => _fluxReading; set => SetProperty(ref _fluxReading, value); }

        public string CalibrationResults { get => _calibrationResults; set => SetProperty(ref _calibrationResults, value); }

        public string CalibrationValidity { get => _calibrationValidity; set => SetProperty(ref _calibrationValidity, value); }
    }
}
