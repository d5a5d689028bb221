/*
 * Holds a job's header data for binding and JSON exchange: identifiers, rig and office links,
 * client and manager sign-off details, inspection dates, status and stage, report settings and
 * equipment status colours. Every property stores through the inherited SetProperty with no change
 * tracking and no JSON exclusion; only the audit user fields are renamed in JSON. Signatures
 * appear both as URLs and as raw image bytes, held side by side.
 */
using Newtonsoft.Json;
using System;
namespace DORVERIX.Entities
{
    public class JobModel : BaseModel
    {
        /// <summary>
        /// Id, JobNo and JobNumber are three separate identifiers, two numeric and one text; none
        /// is derived from another.
        /// </summary>
        private int _id;
        private int _rigid;
        private string _jobnumber;
        private string _companyAddress;
        private string _wonumber;
        /// <summary>
        /// The equipment colour strings are stored as given; this class applies no colour format or
        /// check.
        /// </summary>
        private string _certifiedEquipmentColor;
        private string _rigLocation;
        private string _jobdescription;
        private string _clientRepName;
        private string _clientRepSignatureUrl;
        /// <summary>
        /// Inspection and next-inspection dates are non-nullable. A job that never had them set
        /// holds DateTime.MinValue, and a JSON null for them makes Newtonsoft throw;
        /// ReportIssueDate, by contrast, is nullable and accepts null.
        /// </summary>
        private DateTime _inspectiondate;
        private DateTime _nextinpsection;
        /// <summary>
        /// Status may be null; CurrentStage cannot be null and defaults to 0.
        /// </summary>
        private int? _jobstauts;
        private int _currentstage;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private DateTime? _reportissuedate;
        private string _createdby;
        private string _modifiedby;
        private int _jobno;
        private string _ponumber;
        private string _reportype;
        private string _officename;
        private int _reportingofficeid;
        private string _modelNo;
        private string _managerName;
        private string _managerSignatureUrl;
        /// <summary>
        /// Raw image bytes, which Newtonsoft writes as a base64 string and reads back the same way.
        /// Changing the array's contents in place does not go through the setter, so no SetProperty
        /// call happens.
        /// </summary>
        private byte[] _singImageBinary;
        private byte[] _singImageManagerBinary;
        private string _quarantinedEquipmentColor;
        private string _rejectedEquipmentColor;

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }

        /// <summary>
        /// The same int JobNo is carried by JobEquipementModel and JobInspectorModel; matching them
        /// up is left to callers.
        /// </summary>
        public int JobNo
        {
            get
            {
                return _jobno;
            }
            set
            {
                SetProperty(ref _jobno, value);
            }
        }
        public int RigID
        {
            get
            {
                return _rigid;
            }
            set
            {
                SetProperty(ref _rigid, value);
            }
        }
        /// <summary>
        /// The office id is numeric while OfficeName is text; the two are set independently.
        /// </summary>
        public int ReportingOfficeId
        {
            get
            {
                return _reportingofficeid;
            }
            set
            {
                SetProperty(ref _reportingofficeid, value);
            }
        }

        public string JobNumber
        {
            get
            {
                return _jobnumber;
            }
            set
            {
                SetProperty(ref _jobnumber, value);
            }
        }
        public string CompanyAddress
        {
            get
            {
                return _companyAddress;
            }
            set
            {
                SetProperty(ref _companyAddress, value);
            }
        }
        public string WONumber
        {
            get
            {
                return _wonumber;
            }
            set
            {
                SetProperty(ref _wonumber, value);
            }
        }

        /// <summary>
        /// PO and WO numbers are plain strings; neither is validated here.
        /// </summary>
        public string PoNumber
        {
            get { return _ponumber; }
            set { SetProperty(ref _ponumber, value); }
        }

        public string RigLocation
        {
            get
            {
                return _rigLocation;
            }
            set
            {
                SetProperty(ref _rigLocation, value);
            }
        }
        public string CertifiedEquipmentColor
        {
            get
            {
                return _certifiedEquipmentColor;
            }
            set
            {
                SetProperty(ref _certifiedEquipmentColor, value);
            }
        }

        public string ClientRepName
        {
            get
            {
                return _clientRepName;
            }
            set
            {
                SetProperty(ref _clientRepName, value);
            }
        }
        /// <summary>
        /// Signature held as a URL only; any image bytes live in the separately set byte-array
        /// properties.
        /// </summary>
        public string ClientRepSignatureUrl
        {
            get
            {
                return _clientRepSignatureUrl;
            }
            set
            {
                SetProperty(ref _clientRepSignatureUrl, value);
            }
        }

        public string JobDescription
        {
            get
            {
                return _jobdescription;
            }
            set
            {
                SetProperty(ref _jobdescription, value);
            }
        }
        /// <summary>
        /// Report type is free text; no set of allowed values is enforced.
        /// </summary>
        public string ReportType
		{
            get { return _reportype; }
            set { SetProperty(ref _reportype, value); }
        }

        public string OfficeName
        {
            get { return _officename; }
            set { SetProperty(ref _officename, value); }
        }
        public DateTime InspectionDate
        {
            get
            {
                return _inspectiondate;
            }
            set
            {
                SetProperty(ref _inspectiondate, value);
            }
        }
        public DateTime NextInpsection
        {
            get
            {
                return _nextinpsection;
            }
            set
            {
                SetProperty(ref _nextinpsection, value);
            }
        }

        public DateTime? ReportIssueDate
        {
            get
            {
                return _reportissuedate;
            }
            set
            {
                SetProperty(ref _reportissuedate, value);
            }
        }

        /// <summary>
        /// Returns null when no status was assigned, so callers comparing it with a number must
        /// handle that case.
        /// </summary>
        public int? JobStauts
        {
            get
            {
                return _jobstauts;
            }
            set
            {
                SetProperty(ref _jobstauts, value);
            }
        }

        public int CurrentStage
        {
            get
            {
                return _currentstage;
            }
            set
            {
                SetProperty(ref _currentstage, value);
            }
        }
        public DateTime CreatedOn
        {
            get
            {
                return _createdon;
            }
            set
            {
                SetProperty(ref _createdon, value);
            }
        }
        public DateTime ModifiedOn
        {
            get
            {
                return _modifiedon;
            }
            set { SetProperty(ref _modifiedon, value); }
        }

        /// <summary>
        /// CreatedBy and ModifiedBy travel as CreatedById and ModifiedById in JSON, as in
        /// ItemTypeModel; keys named CreatedBy or ModifiedBy are not mapped.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get
            {
                return _createdby;
            }
            set
            {
                SetProperty(ref _createdby, value);
            }
        }

        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get
            {
                return _modifiedby;
            }
            set { SetProperty(ref _modifiedby, value); }
        }

        public string ModelNo
        {
            get { return _modelNo; }
            set { SetProperty(ref _modelNo, value); }
        }


        public string ManagerName
        {
            get { return _managerName; }
            set { SetProperty(ref _managerName, value); }
        }
        /// <summary>
        /// The manager signature is held as a URL next to SingImageManagerBinary; nothing here
        /// keeps them consistent or fills one from the other.
        /// </summary>
        public string ManagerSignatureUrl
        {
            get { return _managerSignatureUrl; }
            set { SetProperty(ref _managerSignatureUrl, value); }
        }
        public byte[] SingImageBinary
        {
            get { return _singImageBinary; }
            set { SetProperty(ref _singImageBinary, value); }
        }

        public byte[] SingImageManagerBinary
        {
            get { return _singImageManagerBinary; }
            set { SetProperty(ref _singImageManagerBinary, value); }
        }

        /// <summary>
        /// The quarantined and rejected colours pair with CertifiedEquipmentColor above; each is an
        /// independent string.
        /// </summary>
        public string QuarantinedEquipmentColor
        {
            get
            {
                return _quarantinedEquipmentColor;
            }
            set
            {
                SetProperty(ref _quarantinedEquipmentColor, value);
            }
        }

        public string RejectedEquipmentColor
        {
            get
            {
                return _rejectedEquipmentColor;
            }
            set
            {
                SetProperty(ref _rejectedEquipmentColor, value);
            }
        }
    }

}
