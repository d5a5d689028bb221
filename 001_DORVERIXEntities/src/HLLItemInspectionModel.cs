/*
 * Models one helideck or heliport inspection record and adds a lenient JSON converter for its
 * yes/no fields. The record is loaded from and written to JSON by Newtonsoft.Json: most properties
 * keep their C# names, the JsonIgnore members stay local, and FlexibleBoolConverter turns numbers,
 * strings and nulls into plain booleans. Two id pairs share one backing field each, so a value set
 * under one name can be read under the other. Flags such as IsSynced and the display strings never
 * reach the payload.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Converts loosely typed JSON values into bool or bool?, and always writes back a plain true
    /// or false.
    /// </summary>
    public sealed class FlexibleBoolConverter : JsonConverter
    {
        /// <summary>
        /// Json.NET uses this check when the converter sits in a serializer's converter list; on
        /// the properties below it is attached directly by attribute.
        /// </summary>
        public override bool CanConvert(Type objectType)
            => objectType == typeof(bool) || objectType == typeof(bool?);

        /// <summary>
        /// Maps the current token to a boolean by token type; only a null token, or a token type
        /// handled by none of the branches, can give null, and only when the target is bool?.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = objectType == typeof(bool?);

            // A JSON null becomes null for bool? but false for bool, because a non-nullable bool
            // cannot hold null.
            if (reader.TokenType == JsonToken.Null) return isNullable ? null : (object)false;
            if (reader.TokenType == JsonToken.Boolean) return reader.Value;               // true/false
            // Any non-zero integer is true: 0 gives false, while 1, -1 and 42 give true.
            if (reader.TokenType == JsonToken.Integer) return Convert.ToInt64(reader.Value) != 0;
            // A float is true when its absolute value exceeds double.Epsilon, so 0.0 gives false
            // and 0.5 or -2.25 give true.
            if (reader.TokenType == JsonToken.Float) return Math.Abs(Convert.ToDouble(reader.Value)) > double.Epsilon;

            if (reader.TokenType == JsonToken.String)
            {
                // Surrounding whitespace is removed before matching, so " Yes " matches "yes".
                var s = (reader.Value as string ?? string.Empty).Trim();

                // The false words are compared without regard to case: "", "0", "FALSE", "No" and
                // "n" all give false.
                if (string.IsNullOrEmpty(s) || s == "0"
                    || s.Equals("false", StringComparison.OrdinalIgnoreCase)
                    || s.Equals("no", StringComparison.OrdinalIgnoreCase)
                    || s.Equals("n", StringComparison.OrdinalIgnoreCase)) return false;

                // "1", "True", "YES" and "y" give true.
                if (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)
                    || s.Equals("yes", StringComparison.OrdinalIgnoreCase)
                    || s.Equals("y", StringComparison.OrdinalIgnoreCase)) return true;

                // Other whole numbers are checked for zero: "2" and "-5" give true, and "00" or
                // "-0" parse to 0 and give false.
                if (int.TryParse(s, out var i)) return i != 0;

                // Fallback for anything unexpected
                return false;
            }

            // Final fallback
            return isNullable ? null : (object)false;
        }

        /// <summary>
        /// A boxed true writes true; false, null or any non-bool value writes false, so a null
        /// bool? is written as false, not as null.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value is bool b && b);
        }
    }

    /// <summary>
    /// Holds the fields of one inspection. Each property with a backing field assigns it through
    /// BaseModel.SetProperty; the auto-properties near the end do not.
    /// </summary>
    public class HLLItemInspectionModel : BaseModel
    {
        /// <summary>
        /// Shared by mHLLId and LocalId: mHLLId carries the value in JSON, LocalId is its code-side
        /// name and is ignored by Json.NET.
        /// </summary>
        private int _localId;
        public int mHLLId
        {
            get { return _localId; }
            set { SetProperty(ref _localId, value); }
        }
        [JsonIgnore]
        public int LocalId
        {
            get { return _localId; }
            set { SetProperty(ref _localId, value); }
        }
        /// <summary>
        /// Shared by HLLId and ApiId, so both names always read the same id, and serialized output
        /// contains both "HLLId" and "Id" with that value.
        /// </summary>
        private int _hllId;
        public int HLLId
        {
            get { return _hllId; }
            set { SetProperty(ref _hllId, value); }
        }
        /// <summary>
        /// Reads the payload key "Id", but the setter only accepts a positive value while the
        /// stored id is still zero or less. Examples: stored 0 and Id 15 gives 15; stored 7 and Id
        /// 15 keeps 7; Id 0 is ignored. When a payload holds both keys, their order matters:
        /// "HLLId": 7 read before "Id": 15 keeps 7, while "Id" read first is then overwritten by
        /// "HLLId".
        /// </summary>
        [JsonProperty("Id")]
        public int ApiId
        {
            get { return _hllId; }
            set { if (value > 0 && _hllId <= 0) SetProperty(ref _hllId, value); }
        }
        private int _itemId;
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        private int _mItemId;
        public int mItemId
        {
            get { return _mItemId; }
            set { SetProperty(ref _mItemId, value); }
        }
        private int _jobNo;
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        private int _rigId;
        public int RigId
        {
            get { return _rigId; }
            set { SetProperty(ref _rigId, value); }
        }
        private int _repId;
        public int RepId
        {
            get { return _repId; }
            set { SetProperty(ref _repId, value); }
        }
        private int _inspectorId;
        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }
        private int _classofUseId;
        public int ClassofUseId
        {
            get { return _classofUseId; }
            set { SetProperty(ref _classofUseId, value); }
        }
        private string _classofUseName;
        public string ClassofUseName
        {
            get { return _classofUseName; }
            set { SetProperty(ref _classofUseName, value); }
        }
        private string _coordinates;
        public string Coordinates
        {
            get { return _coordinates; }
            set { SetProperty(ref _coordinates, value); }
        }

        private string _hlaLimitations;
        public string HLA_Limitations
        {
            get { return _hlaLimitations; }
            set { SetProperty(ref _hlaLimitations, value); }
        }
        private string _status;
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        private bool _adnoc;
        /// <summary>
        /// With the converter, the payload may send this flag as true/false, 1/0, or strings such
        /// as "Y" and "no"; the same attribute gives the same handling to each bool field below
        /// that carries it.
        /// </summary>
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool ADNOC
        {
            get { return _adnoc; }
            set { SetProperty(ref _adnoc, value); }
        }
        /// <summary>
        /// Both inspection dates are nullable, so a missing date stays null.
        /// </summary>
        private DateTime? _lastInspDate;
        public DateTime? LastInspDate
        {
            get { return _lastInspDate; }
            set { SetProperty(ref _lastInspDate, value); }
        }
        private DateTime? _laaExpiryDate;
        public DateTime? LAAExpiryDate
        {
            get { return _laaExpiryDate; }
            set { SetProperty(ref _laaExpiryDate, value); }
        }
        private bool _aw139;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool AW139
        {
            get { return _aw139; }
            set { SetProperty(ref _aw139, value); }
        }
        private bool _aw169;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool AW169
        {
            get { return _aw169; }
            set { SetProperty(ref _aw169, value); }
        }
        private bool _aw189;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool AW189
        {
            get { return _aw189; }
            set { SetProperty(ref _aw189, value); }
        }
        private bool _bell412;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool BELL412
        {
            get { return _bell412; }
            set { SetProperty(ref _bell412, value); }
        }
        /// <summary>
        /// FREQ is a free string, kept apart from the numeric FREQId further down; neither property
        /// sets the other.
        /// </summary>
        private string _freq;
        public string FREQ
        {
            get { return _freq; }
            set { SetProperty(ref _freq, value); }
        }
        private string _helevation;
        public string HElevation
        {
            get { return _helevation; }
            set { SetProperty(ref _helevation, value); }
        }

        private string _lastInspectionReport;
        public string LastInspectionReport
        {
            get { return _lastInspectionReport; }
            set { SetProperty(ref _lastInspectionReport, value); }
        }

        private string _hlaTemplate;
        public string HLATemplate
        {
            get { return _hlaTemplate; }
            set { SetProperty(ref _hlaTemplate, value); }
        }
        private string _hOpsManual;
        public string HOpsManual
        {
            get { return _hOpsManual; }
            set { SetProperty(ref _hOpsManual, value); }
        }
        /// <summary>
        /// The installation-type flags are separate booleans, so nothing here stops more than one
        /// of them from being true.
        /// </summary>
        private bool _instalLQ;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool InstalLQ
        {
            get { return _instalLQ; }
            set { SetProperty(ref _instalLQ, value); }
        }
        private bool _instalBarge;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool InstalBarge
        {
            get { return _instalBarge; }
            set { SetProperty(ref _instalBarge, value); }
        }
        private bool _instalRig;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool InstalRig
        {
            get { return _instalRig; }
            set { SetProperty(ref _instalRig, value); }
        }
        private bool _instalVessel;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool InstalVessel
        {
            get { return _instalVessel; }
            set { SetProperty(ref _instalVessel, value); }
        }
        private bool _instalNPAI;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool InstalNPAI
        {
            get { return _instalNPAI; }
            set { SetProperty(ref _instalNPAI, value); }
        }
        private bool _instalDPV;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool InstalDPV
        {
            get { return _instalDPV; }
            set { SetProperty(ref _instalDPV, value); }
        }

        private string _oimName;
        public string OIMName
        {
            get { return _oimName; }
            set { SetProperty(ref _oimName, value); }
        }
        private string _oimTel;
        public string OIMTel
        {
            get { return _oimTel; }
            set { SetProperty(ref _oimTel, value); }
        }
        private string _safteyName;
        public string SafteyName
        {
            get { return _safteyName; }
            set { SetProperty(ref _safteyName, value); }
        }
        private string _safteyTel;
        public string SafteyTel
        {
            get { return _safteyTel; }
            set { SetProperty(ref _safteyTel, value); }
        }
        private string _inspCarriedName;
        public string InspCarriedName
        {
            get { return _inspCarriedName; }
            set { SetProperty(ref _inspCarriedName, value); }
        }
        private string _inspCarriedTel;
        public string InspCarriedTel
        {
            get { return _inspCarriedTel; }
            set { SetProperty(ref _inspCarriedTel, value); }
        }
        private string _position;
        public string Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }
        /// <summary>
        /// Integer companion of the FREQ string; a payload may fill either or both without any
        /// cross-check.
        /// </summary>
        private int _freqId;
        public int FREQId
        {
            get { return _freqId; }
            set { SetProperty(ref _freqId, value); }
        }
        private string _acceptApproval;
        public string AcceptApproval
        {
            get { return _acceptApproval; }
            set { SetProperty(ref _acceptApproval, value); }
        }
        private string _heliportAIP;
        public string HeliportAIP
        {
            get { return _heliportAIP; }
            set { SetProperty(ref _heliportAIP, value); }
        }
        private bool _collocatedAerodrome;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool CollocatedAerodrome
        {
            get { return _collocatedAerodrome; }
            set { SetProperty(ref _collocatedAerodrome, value); }
        }
        private bool _nightOperations;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool NightOperations
        {
            get { return _nightOperations; }
            set { SetProperty(ref _nightOperations, value); }
        }
        private bool _aviationFuel;
        [JsonConverter(typeof(FlexibleBoolConverter))]
        public bool AviationFuel
        {
            get { return _aviationFuel; }
            set { SetProperty(ref _aviationFuel, value); }
        }
        private string _heliportMgr;
        public string HeliportMgr
        {
            get { return _heliportMgr; }
            set { SetProperty(ref _heliportMgr, value); }
        }
        private string _mgrTitle;
        public string MgrTitle
        {
            get { return _mgrTitle; }
            set { SetProperty(ref _mgrTitle, value); }
        }
        private string _delegatedRep;
        public string DelegatedRep
        {
            get { return _delegatedRep; }
            set { SetProperty(ref _delegatedRep, value); }
        }
        private string _repTitle;
        public string RepTitle
        {
            get { return _repTitle; }
            set { SetProperty(ref _repTitle, value); }
        }

        private string _createdBy;
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        /// <summary>
        /// Unlike the crane media model, the audit dates here are nullable, so a missing date stays
        /// null rather than DateTime.MinValue.
        /// </summary>
        private DateTime? _createdOn;
        public DateTime? CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        private string _modifiedBy;
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        private DateTime? _modifiedOn;
        public DateTime? ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }

        /// <summary>
        /// The four state flags are ignored by Json.NET: they keep whatever local code sets and are
        /// neither read from nor written to the payload.
        /// </summary>
        private bool _isUpdated;
        [JsonIgnore]
        public bool IsUpdated
        {
            get { return _isUpdated; }
            set { SetProperty(ref _isUpdated, value); }
        }
        private bool _isDeleted;
        [JsonIgnore]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { SetProperty(ref _isDeleted, value); }
        }
        private bool _isSynced;
        [JsonIgnore]
        public bool IsSynced
        {
            get { return _isSynced; }
            set { SetProperty(ref _isSynced, value); }
        }
        private bool _isModified;
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }
        /// <summary>
        /// Plain auto-properties with no initializer and no SetProperty call: they remain null
        /// unless the payload or code assigns a list, and are serialized like any other property.
        /// </summary>
        public List<HelicopterTypeModel> HelicopterTypeList { get; set; }
        public List<HelicopterTypeModel> HelideckInspHeloTypeList { get; set; }

        /// <summary>
        /// The display fields below are JsonIgnore auto-properties that do not go through
        /// SetProperty, so assigning them does not run BaseModel's change handling.
        /// </summary>
        [JsonIgnore]
        public string HelideckName { get; set; }

        [JsonIgnore]
        public string InspectionDate { get; set; }

        [JsonIgnore]
        public string NextInspectionDate { get; set; }
        [JsonIgnore]
        public string Findings { get; set; }

        [JsonIgnore]
        public string Description { get; set; }
        [JsonIgnore]
        public string CertNoDisplay { get; set; }

        [JsonIgnore]
        public string HelideckTypeName { get; set; }

        [JsonIgnore]
        public string LocationName { get; set; }
        [JsonIgnore]
        public string LastInspectionDisplay { get; set; }

        /// <summary>
        /// Nullable, so null can be told apart from an explicit true or false.
        /// </summary>
        [JsonIgnore]
        public bool? ListIsHeliport { get; set; }

        /// <summary>
        /// Typed as object and ignored by Json.NET, so any picture representation can be held here
        /// for local use.
        /// </summary>
        private object _thumbnailPicture;
        [JsonIgnore]
        public object ThumbnailPicture
        {
            get { return _thumbnailPicture; }
            set { SetProperty(ref _thumbnailPicture, value); }
        }
    }
}
