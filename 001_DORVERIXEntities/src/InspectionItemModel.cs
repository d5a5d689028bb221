/*
 * Carries one inspection record as a flat model whose values Newtonsoft.Json moves to and from
 * JSON. Every property except IsModified returns its private backing field and writes by passing
 * that field by reference, with the new value, to the inherited SetProperty, so whatever
 * SetProperty does on assignment applies to all of them alike. Most values, dates included, are
 * plain strings, so no parsing, format or range rule is enforced here; lookup keys are ints and
 * the two audit stamps are DateTime. JsonProperty attributes fix the JSON key of some properties
 * apart from their C# names, and JsonIgnore keeps AssetManufacturerName out of JSON entirely.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// No constructor or field initializer is declared, so a new instance starts with null strings,
    /// 0 ints, false bools and DateTime.MinValue for the two DateTime stamps. Deserializing JSON
    /// leaves any key absent from the payload at those defaults.
    /// </summary>
    public class InspectionItemModel : BaseModel
    {
        /// <summary>
        /// Each backing field is private and is used only by its matching property, so no code
        /// outside the class can write a value without going through SetProperty. Int keys such as
        /// _id and _itemid read 0 until assigned, which cannot be told apart from an explicit 0.
        /// </summary>
        private int _id;
        private int _itemid;
        private string _dpis;
        private string _assetid;
        /// <summary>
        /// _batchno and _batchnumber are two independent fields behind BatchNo and BatchNumber.
        /// Writing one never changes the other, so code that copies a batch value has to pick the
        /// property it means.
        /// </summary>
        private string _batchno;
        private string _batchnumber;
        private string _boom;
        private string _boomlength;
        private string _boomtype;
        private string _boomradius;
        private string _calibration;
        private string _calibrationblockname;
        /// <summary>
        /// _calibrationduedate, like the other date-named string fields, keeps the value exactly as
        /// received, with no culture, format or validity check. Comparing such values as text does
        /// not order them as dates: "01/12/2020" sorts before "02/01/2019", so any date logic has
        /// to parse them first.
        /// </summary>
        private string _calibrationduedate;
        private string _calibrationequipment;
        private string _testcertdate;
        private int _certid;
        private string _testcertnum;
        private int _certtype;
        private string _clienttestprocedurenumber;
        private string _comments;
        private string _condition;
        private string _consumables;
        private string _current;
        private string _dateremovedfromservice;
        private string _defects;
        private string _demagnetisation;
        private string _description;
        private string _equiptype;
        private string _equipmentno;
        private string _frequency;
        private string _gain;
        private string _imonumber;
        private string _inspectdate;
        private int _inspectionunitid;
        private int _inspectorid;
        private string _inspectedAreas;
        private int _itemtype;
        private string _itemvalidity;
        private int _jobno;
        private int _locationid;
        private string _lotnumber;
        private string _magnettype;
        private string _mainauxiliaryhoist;
        private string _maketype;
        private int _manufacturerid;
        private string _manufacturedate;
        private string _material;
        private string _methodrecording;
        private string _minimumrequirements;
        private string _modelno;
        private string _orderno;
        private string _phase;
        private string _preparation;
        private string _probe;
        private string _proofload;
        private string _qualification;
        private string _quantity;
        private string _rating;
        private string _relativesensitivity;
        private string _restriction;
        private string _result;
        private string _safeload;
        private string _serialno;
        private string _servicedate;
        private string _size;
        private string _stageofexam;
        private int _standardid;
        private string _status;
        private string _structure;
        private int _subcategoryid;
        private string _technique;
        private string _testprocedurenumber;
        private string _testweight;
        private string _type;
        private string _wireropedia;
        private string _createdby;
        /// <summary>
        /// _createdon and _modifiedon are the only DateTime fields in the class. Unlike the string
        /// dates, they hold DateTime.MinValue until set, which reads as a date but is only the type
        /// default.
        /// </summary>
        private DateTime _createdon;
        private string _modifiedby;
        private DateTime _modifiedon;
        private string _classNo;
        private string _issueDate;
        private string _validUntil;
        private string _dateNextThExam;
        private string _dateLastThInspection;
        private string _capacity;
        private string _observation;
        private string _swl;
        private string _tareWeight;
        private string _payload;
        private string _maxgrossweight;
        private string _mpiCertNum;
        private string _mpiCertDate;
        private string _examParticulars;
        private string _isFirstExam;
        /// <summary>
        /// _isFirstExam and _isEquipInstalled are strings, unlike the bool fields _isTestLoad,
        /// _isNameplate and _isManufDrawing further down. They can therefore hold null or any text,
        /// not just two states, and code reading them must compare text rather than test a flag.
        /// </summary>
        private string _isEquipInstalled;
        private string _mpiCompany;
        private string _testerCompany;
        private string _dValue;
        private string _tValue;
        private string _pctSafeLoad;
        private string _measurementReading;
        private string _drawingRefNo;
        private string _loadCell;
        private string _installation;
        private string _cleanerBatchNo;
        private string _acceptCriteria;
        private string _lightIntensity;
        private string _lightMeterSN;
        private string _detectionMedia;
        private string _temperature;
        private string _dwellTime;
        private string _devTime;
        private string _removalMethod;
        private string _stCheck;
        private string _qcCheck;
        private string _swlUnit;
        /// <summary>
        /// _preperation is a separate field from _preparation above. Each has its own property and
        /// its own JSON key, so a value written to one is never seen through the other.
        /// </summary>
        private string _preperation;
        private string _process;
        private string _indicator;
        private string _particles;
        private string _powderConc;
        private string _wetFluorescent;
        private string _dryPowder;
        private string _reportType;
        private bool _isTestLoad;
        private bool _isNameplate;
        private string _height;
        private string _windVelocity;
        private bool _isManufDrawing;
        private string _mastPosition;
        private string _devpMakeType;
        private string _clrMakeType;
        private string _internalId;
        private string _invoice;
        private string _norm;
        /// <summary>
        /// _suspectareaid backs the property SusAreaId. JSON uses the property name as the key, not
        /// this field name.
        /// </summary>
        private int _suspectareaid;
        private int _sopid;
        private int _locallocationid;
        private int _localstandardid;
        private int _localmanufactureid;
        private int _localitemtypeid;
        private int _assetInventoryId;
        private string _chassisNumber;
        private string _previousLoadTest;
        private string _previousInspection;
        private string _loadChart;
        private string _operationManual;
        private string _dailyCheck;
        private string _speedLimit;
        private string _inspectionScope;
        private string _oemCertificate;
        /// <summary>
        /// _assetManufacturerName is reachable only through a property marked JsonIgnore, so its
        /// value can be set only from code, never from a payload.
        /// </summary>
        private string _assetManufacturerName;
        /// <summary>
        /// All properties below except IsModified follow this pattern: the getter returns the field
        /// directly, and the setter passes the field by ref plus the new value to SetProperty,
        /// which does the assignment. A new property written without that call would skip whatever
        /// SetProperty does.
        /// </summary>
        public int AssetInventoryId { get { return this._assetInventoryId; } set { this.SetProperty(ref _assetInventoryId, value); } }
        /// <summary>
        /// JsonIgnore makes Newtonsoft.Json skip this property both when writing JSON and when
        /// reading it. A payload key named AssetManufacturerName is therefore dropped, and
        /// serialized output never contains it.
        /// </summary>
        [JsonIgnore]
        public string AssetManufacturerName { get { return this._assetManufacturerName; } set { this.SetProperty(ref _assetManufacturerName, value); } }
        /// <summary>
        /// DateNextThExam and DateLastThInspection are independent strings. An empty or malformed
        /// value passes through unchanged, and nothing here checks that one date falls after the
        /// other.
        /// </summary>
        public string DateNextThExam { get { return this._dateNextThExam; } set { this.SetProperty(ref _dateNextThExam, value); } }
        public string DateLastThInspection { get { return this._dateLastThInspection; } set { this.SetProperty(ref _dateLastThInspection, value); } }
        /// <summary>
        /// Id and ItemId are separate ints, and nothing here keeps them linked. An unset one
        /// serializes as 0 under its own name.
        /// </summary>
        public int Id { get { return this._id; } set { this.SetProperty(ref _id, value); } }
        public int ItemId { get { return this._itemid; } set { this.SetProperty(ref _itemid, value); } }
        public string DPIS { get { return this._dpis; } set { this.SetProperty(ref _dpis, value); } }
        public string AssetID { get { return this._assetid; } set { this.SetProperty(ref _assetid, value); } }
        public string BatchNo { get { return this._batchno; } set { this.SetProperty(ref _batchno, value); } }
        public string BatchNumber { get { return this._batchnumber; } set { this.SetProperty(ref _batchnumber, value); } }
        public string Boom { get { return this._boom; } set { this.SetProperty(ref _boom, value); } }
        public string BoomLength { get { return this._boomlength; } set { this.SetProperty(ref _boomlength, value); } }
        public string BoomType { get { return this._boomtype; } set { this.SetProperty(ref _boomtype, value); } }
        /// <summary>
        /// JsonProperty sets the JSON key to Radius. So {"Radius":"12"} fills BoomRadius, and
        /// serializing writes Radius, not BoomRadius. Renaming the C# property keeps the key;
        /// editing the attribute string changes which key binds.
        /// </summary>
        [JsonProperty("Radius")]
        public string BoomRadius { get { return this._boomradius; } set { this.SetProperty(ref _boomradius, value); } }
        public string Calibration { get { return this._calibration; } set { this.SetProperty(ref _calibration, value); } }
        public string CalibrationBlockName { get { return this._calibrationblockname; } set { this.SetProperty(ref _calibrationblockname, value); } }
        public string InspectedAreas { get { return this._inspectedAreas; } set { this.SetProperty(ref _inspectedAreas, value); } }
        /// <summary>
        /// The attribute replaces the default key, so this property binds only to CalibrationDueOn.
        /// A payload that carries CalibrationDueDate leaves it null.
        /// </summary>
        [JsonProperty("CalibrationDueOn")]
        public string CalibrationDueDate { get { return this._calibrationduedate; } set { this.SetProperty(ref _calibrationduedate, value); } }
        public string CalibrationEquipment { get { return this._calibrationequipment; } set { this.SetProperty(ref _calibrationequipment, value); } }
        public string TestCertDate { get { return this._testcertdate; } set { this.SetProperty(ref _testcertdate, value); } }
        public int CertId { get { return this._certid; } set { this.SetProperty(ref _certid, value); } }
        public string TestCertNum { get { return this._testcertnum; } set { this.SetProperty(ref _testcertnum, value); } }
        public int CertType { get { return this._certtype; } set { this.SetProperty(ref _certtype, value); } }
        /// <summary>
        /// The underscores are part of the key Client_Test_Procedure_Number and must match the
        /// payload exactly. IMO_Number and Test_Procedure_Number below work the same way.
        /// </summary>
        [JsonProperty("Client_Test_Procedure_Number")]
        public string ClientTestProcedureNumber { get { return this._clienttestprocedurenumber; } set { this.SetProperty(ref _clienttestprocedurenumber, value); } }
        public string Comments { get { return this._comments; } set { this.SetProperty(ref _comments, value); } }
        public string Condition { get { return this._condition; } set { this.SetProperty(ref _condition, value); } }
        public string Consumables { get { return this._consumables; } set { this.SetProperty(ref _consumables, value); } }
        public string Current { get { return this._current; } set { this.SetProperty(ref _current, value); } }
        public string DateRemovedFromService { get { return this._dateremovedfromservice; } set { this.SetProperty(ref _dateremovedfromservice, value); } }
        public string Defects { get { return this._defects; } set { this.SetProperty(ref _defects, value); } }
        /// <summary>
        /// The key demagnatisation is spelled differently from the property Demagnetisation.
        /// Newtonsoft's case-insensitive fallback covers only differences in letter case, so a key
        /// spelled like the property does not bind here.
        /// </summary>
        [JsonProperty("demagnatisation")]
        public string Demagnetisation { get { return this._demagnetisation; } set { this.SetProperty(ref _demagnetisation, value); } }
        public string Description { get { return this._description; } set { this.SetProperty(ref _description, value); } }
        public string EquipType { get { return this._equiptype; } set { this.SetProperty(ref _equiptype, value); } }
        public string EquipmentNo { get { return this._equipmentno; } set { this.SetProperty(ref _equipmentno, value); } }
        public string Frequency { get { return this._frequency; } set { this.SetProperty(ref _frequency, value); } }
        public string Gain { get { return this._gain; } set { this.SetProperty(ref _gain, value); } }
        /// <summary>
        /// Without this attribute the key would be IMONumber; with it, only IMO_Number binds and is
        /// written.
        /// </summary>
        [JsonProperty("IMO_Number")]
        public string IMONumber { get { return this._imonumber; } set { this.SetProperty(ref _imonumber, value); } }
        public string InspectDate { get { return this._inspectdate; } set { this.SetProperty(ref _inspectdate, value); } }
        public int InspectionUnitId { get { return this._inspectionunitid; } set { this.SetProperty(ref _inspectionunitid, value); } }
        public int InspectorId { get { return this._inspectorid; } set { this.SetProperty(ref _inspectorid, value); } }
        public int ItemType { get { return this._itemtype; } set { this.SetProperty(ref _itemtype, value); } }
        public string ItemValidity { get { return this._itemvalidity; } set { this.SetProperty(ref _itemvalidity, value); } }
        /// <summary>
        /// JobNo is an int, while OrderNo and Invoice are strings. A JSON value that cannot convert
        /// to int, such as one containing letters, makes deserialization fail rather than being
        /// stored.
        /// </summary>
        public int JobNo { get { return this._jobno; } set { this.SetProperty(ref _jobno, value); } }
        public int LocationId { get { return this._locationid; } set { this.SetProperty(ref _locationid, value); } }
        public string LotNumber { get { return this._lotnumber; } set { this.SetProperty(ref _lotnumber, value); } }
        public string MagnetType { get { return this._magnettype; } set { this.SetProperty(ref _magnettype, value); } }
        public string MainAuxiliaryHoist { get { return this._mainauxiliaryhoist; } set { this.SetProperty(ref _mainauxiliaryhoist, value); } }
        public string MakeType { get { return this._maketype; } set { this.SetProperty(ref _maketype, value); } }
        public string DevpMakeType { get { return this._devpMakeType; } set { this.SetProperty(ref _devpMakeType, value); } }
        public string ClrMakeType { get { return this._clrMakeType; } set { this.SetProperty(ref _clrMakeType, value); } }
        public int ManufacturerId { get { return this._manufacturerid; } set { this.SetProperty(ref _manufacturerid, value); } }
        public string ManufactureDate { get { return this._manufacturedate; } set { this.SetProperty(ref _manufacturedate, value); } }
        public string Material { get { return this._material; } set { this.SetProperty(ref _material, value); } }
        public string MethodRecording { get { return this._methodrecording; } set { this.SetProperty(ref _methodrecording, value); } }
        public string MinimumRequirements { get { return this._minimumrequirements; } set { this.SetProperty(ref _minimumrequirements, value); } }
        public string ModelNo { get { return this._modelno; } set { this.SetProperty(ref _modelno, value); } }
        /// <summary>
        /// The key orderNum also fixes the casing on output, so serializing writes a lowercase o.
        /// When reading, {"OrderNum":"A1"} still fills OrderNo, because Newtonsoft falls back to a
        /// case-insensitive match when no exact match is found.
        /// </summary>
        [JsonProperty("orderNum")]
        public string OrderNo { get { return this._orderno; } set { this.SetProperty(ref _orderno, value); } }
        public string Phase { get { return this._phase; } set { this.SetProperty(ref _phase, value); } }
        public string Preparation { get { return this._preparation; } set { this.SetProperty(ref _preparation, value); } }
        public string Probe { get { return this._probe; } set { this.SetProperty(ref _probe, value); } }
        /// <summary>
        /// ProofLoad, SafeLoad, TestWeight, Capacity, SWL and PctSafeLoad all store their numbers
        /// as text. Nothing here computes with them, so comparing a load against SafeLoad needs
        /// parsing first, and text such as "5 t" would not parse as a plain number.
        /// </summary>
        public string ProofLoad { get { return this._proofload; } set { this.SetProperty(ref _proofload, value); } }
        public string Qualification { get { return this._qualification; } set { this.SetProperty(ref _qualification, value); } }
        public string Quantity { get { return this._quantity; } set { this.SetProperty(ref _quantity, value); } }
        public string Rating { get { return this._rating; } set { this.SetProperty(ref _rating, value); } }
        public string RelativeSensitivity { get { return this._relativesensitivity; } set { this.SetProperty(ref _relativesensitivity, value); } }
        public string Restriction { get { return this._restriction; } set { this.SetProperty(ref _restriction, value); } }
        public string Result { get { return this._result; } set { this.SetProperty(ref _result, value); } }
        public string SafeLoad { get { return this._safeload; } set { this.SetProperty(ref _safeload, value); } }
        /// <summary>
        /// SerialNo reads and writes the key ItemSerialNumber, so a payload key named SerialNo is
        /// not bound to this property.
        /// </summary>
        [JsonProperty("ItemSerialNumber")]
        public string SerialNo { get { return this._serialno; } set { this.SetProperty(ref _serialno, value); } }
        public string ServiceDate { get { return this._servicedate; } set { this.SetProperty(ref _servicedate, value); } }
        public string Size { get { return this._size; } set { this.SetProperty(ref _size, value); } }
        public string StageOfExam { get { return this._stageofexam; } set { this.SetProperty(ref _stageofexam, value); } }
        public int StandardId { get { return this._standardid; } set { this.SetProperty(ref _standardid, value); } }
        public string Status { get { return this._status; } set { this.SetProperty(ref _status, value); } }
        public string Structure { get { return this._structure; } set { this.SetProperty(ref _structure, value); } }
        public int SubCategoryId { get { return this._subcategoryid; } set { this.SetProperty(ref _subcategoryid, value); } }
        public string Technique { get { return this._technique; } set { this.SetProperty(ref _technique, value); } }
        [JsonProperty("Test_Procedure_Number")]
        public string TestProcedureNumber { get { return this._testprocedurenumber; } set { this.SetProperty(ref _testprocedurenumber, value); } }
        public string TestWeight { get { return this._testweight; } set { this.SetProperty(ref _testweight, value); } }
        public string Type { get { return this._type; } set { this.SetProperty(ref _type, value); } }
        public string WireRopeDia { get { return this._wireropedia; } set { this.SetProperty(ref _wireropedia, value); } }
        /// <summary>
        /// CreatedBy and ModifiedBy are strings whose JSON keys, CreatedById and ModifiedById, end
        /// in Id. Whatever text arrives under those keys is stored as it is.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get { return this._createdby; } set { this.SetProperty(ref _createdby, value); } }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get { return this._modifiedby; } set { this.SetProperty(ref _modifiedby, value); } }
        /// <summary>
        /// Because CreatedOn and ModifiedOn are DateTime, Newtonsoft parses their JSON text on
        /// read. An unparseable value or a JSON null makes deserialization fail, since the type is
        /// not nullable, whereas the string dates accept anything.
        /// </summary>
        public DateTime CreatedOn { get { return this._createdon; } set { this.SetProperty(ref _createdon, value); } }
        public DateTime ModifiedOn { get { return this._modifiedon; } set { this.SetProperty(ref _modifiedon, value); } }
        public string ClassNo { get { return this._classNo; } set { this.SetProperty(ref _classNo, value); } }
        public string IssueDate { get { return this._issueDate; } set { this.SetProperty(ref _issueDate, value); } }
        public string ValidUntil { get { return this._validUntil; } set { this.SetProperty(ref _validUntil, value); } }
        public string Capacity { get { return this._capacity; } set { this.SetProperty(ref _capacity, value); } }
        public string Observation { get { return this._observation; } set { this.SetProperty(ref _observation, value); } }
        public string SWL { get { return this._swl; } set { this.SetProperty(ref _swl, value); } }
        public string TareWeight { get { return this._tareWeight; } set { this.SetProperty(ref _tareWeight, value); } }
        public string PayLoad { get { return this._payload; } set { this.SetProperty(ref _payload, value); } }
        public string MaxGrossWeight { get { return this._maxgrossweight; } set { this.SetProperty(ref _maxgrossweight, value); } }
        public string MPICertNum { get { return this._mpiCertNum; } set { this.SetProperty(ref _mpiCertNum, value); } }
        public string MPICertDate { get { return this._mpiCertDate; } set { this.SetProperty(ref _mpiCertDate, value); } }
        public string ExamParticulars { get { return this._examParticulars; } set { this.SetProperty(ref _examParticulars, value); } }
        public string IsFirstExam { get { return this._isFirstExam; } set { this.SetProperty(ref _isFirstExam, value); } }
        public string IsEquipInstalled { get { return this._isEquipInstalled; } set { this.SetProperty(ref _isEquipInstalled, value); } }
        public string MPICompany { get { return this._mpiCompany; } set { this.SetProperty(ref _mpiCompany, value); } }
        public string TesterCompany { get { return this._testerCompany; } set { this.SetProperty(ref _testerCompany, value); } }
        public string DValue { get { return this._dValue; } set { this.SetProperty(ref _dValue, value); } }
        public string TValue { get { return this._tValue; } set { this.SetProperty(ref _tValue, value); } }
        public string PctSafeLoad { get { return this._pctSafeLoad; } set { this.SetProperty(ref _pctSafeLoad, value); } }
        public string MeasurementReading { get { return this._measurementReading; } set { this.SetProperty(ref _measurementReading, value); } }
        public string DrawingRefNo { get { return this._drawingRefNo; } set { this.SetProperty(ref _drawingRefNo, value); } }
        public string LoadCell { get { return this._loadCell; } set { this.SetProperty(ref _loadCell, value); } }
        public string Installation { get { return this._installation; } set { this.SetProperty(ref _installation, value); } }
        public string CleanerBatchNo { get { return this._cleanerBatchNo; } set { this.SetProperty(ref _cleanerBatchNo, value); } }
        public string AcceptCriteria { get { return this._acceptCriteria; } set { this.SetProperty(ref _acceptCriteria, value); } }
        public string LightIntensity { get { return this._lightIntensity; } set { this.SetProperty(ref _lightIntensity, value); } }
        public string LightMeterSN { get { return this._lightMeterSN; } set { this.SetProperty(ref _lightMeterSN, value); } }
        public string DetectionMedia { get { return this._detectionMedia; } set { this.SetProperty(ref _detectionMedia, value); } }
        public string Temperature { get { return this._temperature; } set { this.SetProperty(ref _temperature, value); } }
        public string DwellTime { get { return this._dwellTime; } set { this.SetProperty(ref _dwellTime, value); } }
        public string DevTime { get { return this._devTime; } set { this.SetProperty(ref _devTime, value); } }
        public string RemovalMethod { get { return this._removalMethod; } set { this.SetProperty(ref _removalMethod, value); } }
        public string STCheck { get { return this._stCheck; } set { this.SetProperty(ref _stCheck, value); } }
        public string QCCheck { get { return this._qcCheck; } set { this.SetProperty(ref _qcCheck, value); } }
        public string SWLUnit { get { return this._swlUnit; } set { this.SetProperty(ref _swlUnit, value); } }
        /// <summary>
        /// The key is pinned to lowercase preperation, so output carries both Preparation and
        /// preperation as distinct keys. On read the two stay separate only by spelling, since case
        /// alone would not tell them apart.
        /// </summary>
        [JsonProperty("preperation")]
        public string Preperation { get { return this._preperation; } set { this.SetProperty(ref _preperation, value); } }
        public string Process { get { return this._process; } set { this.SetProperty(ref _process, value); } }
        public string Indicator { get { return this._indicator; } set { this.SetProperty(ref _indicator, value); } }
        public string Particles { get { return this._particles; } set { this.SetProperty(ref _particles, value); } }
        public string PowderConc { get { return this._powderConc; } set { this.SetProperty(ref _powderConc, value); } }
        public string WetFluorescent { get { return this._wetFluorescent; } set { this.SetProperty(ref _wetFluorescent, value); } }
        public string DryPowder { get { return this._dryPowder; } set { this.SetProperty(ref _dryPowder, value); } }
        public string ReportType { get { return this._reportType; } set { this.SetProperty(ref _reportType, value); } }
        /// <summary>
        /// IsTestLoad, IsNameplate and IsManufDrawing are real bools. A missing key leaves false,
        /// so a false value does not show whether the payload set it.
        /// </summary>
        public bool IsTestLoad { get { return this._isTestLoad; } set { this.SetProperty(ref _isTestLoad, value); } }
        public bool IsNameplate { get { return this._isNameplate; } set { this.SetProperty(ref _isNameplate, value); } }
        public string Height { get { return this._height; } set { this.SetProperty(ref _height, value); } }
        public string WindVelocity { get { return this._windVelocity; } set { this.SetProperty(ref _windVelocity, value); } }
        public bool IsManufDrawing { get { return this._isManufDrawing; } set { this.SetProperty(ref _isManufDrawing, value); } }
        public string MastPosition { get { return this._mastPosition; } set { this.SetProperty(ref _mastPosition, value); } }
        public string InternalId { get { return this._internalId; } set { this.SetProperty(ref _internalId, value); } }
        public string Invoice { get { return this._invoice; } set { this.SetProperty(ref _invoice, value); } }
        public string Norm { get { return this._norm; } set { this.SetProperty(ref _norm, value); } }
        /// <summary>
        /// With no JsonProperty, the JSON key is the property name SusAreaId, not the field name:
        /// {"SusAreaId":7} sets _suspectareaid to 7.
        /// </summary>
        public int SusAreaId { get { return this._suspectareaid; } set { this.SetProperty(ref _suspectareaid, value); } }
        public int SopId { get { return this._sopid; } set { this.SetProperty(ref _sopid, value); } }
        /// <summary>
        /// The Local* ints are separate from LocationId, StandardId, ManufacturerId and ItemType.
        /// No code here keeps a local id and its counterpart in step, so each must be assigned on
        /// its own.
        /// </summary>
        public int LocalLocationId { get { return this._locallocationid; } set { this.SetProperty(ref _locallocationid, value); } }
        public int LocalStandardId { get { return this._localstandardid; } set { this.SetProperty(ref _localstandardid, value); } }
        public int LocalManufactureId { get { return this._localmanufactureid; } set { this.SetProperty(ref _localmanufactureid, value); } }
        public int LocalItemTypeId { get { return this._localitemtypeid; } set { this.SetProperty(ref _localitemtypeid, value); } }
        public string ChassisNumber { get { return this._chassisNumber; } set { this.SetProperty(ref _chassisNumber, value); } }
        public string PreviousLoadTest { get { return this._previousLoadTest; } set { this.SetProperty(ref _previousLoadTest, value); } }
        public string PreviousInspection { get { return this._previousInspection; } set { this.SetProperty(ref _previousInspection, value); } }
        public string LoadChart { get { return this._loadChart; } set { this.SetProperty(ref _loadChart, value); } }
        public string OperationManual { get { return this._operationManual; } set { this.SetProperty(ref _operationManual, value); } }
        public string DailyCheck { get { return this._dailyCheck; } set { this.SetProperty(ref _dailyCheck, value); } }
        public string SpeedLimit { get { return this._speedLimit; } set { this.SetProperty(ref _speedLimit, value); } }
        public string InspectionScope { get { return this._inspectionScope; } set { this.SetProperty(ref _inspectionScope, value); } }
        public string OEMCertificate { get { return this._oemCertificate; } set { this.SetProperty(ref _oemCertificate, value); } }
        /// <summary>
        /// IsModified is an auto-property, so assigning it does not go through SetProperty, and no
        /// setter in this class changes it. Edits to other properties leave it as it was unless
        /// code sets it explicitly. It has no JsonIgnore, so it is serialized under the key
        /// IsModified.
        /// </summary>
        public bool IsModified { get; set; }
    }
}
