/*
 * Holds organization settings: name, address, office location, two logo URLs, header and footer
 * text, a logo image as bytes and two further text fields. All properties store through the
 * inherited SetProperty with no change tracking, and none is excluded from JSON.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    public class OrganizationSettingModel : BaseModel
    {
        private int _organizationId;
        private string _organizationName;
        /// <summary>
        /// Property names are the JSON keys: the first logo is written as OrganiztionLogo1URL and
        /// the second as OrganizationLogo2URL, so renaming either changes what is exchanged.
        /// </summary>
        private string _organiztionLogo1URL;
        private string _organiztionLogo2URL;
        private string _reportHeader;
        private string _reportFooter;
        private string _officeLocation;
        private string _organizationAddress;
        /// <summary>
        /// Logo image bytes, which Newtonsoft writes as a base64 string; changing the array's
        /// contents in place bypasses the setter.
        /// </summary>
        private byte[] _orgLogoImageBinary;
        private string _organization;
        private string _skyClient;
        /// <summary>
        /// Id is separate from OrganizationId; both are ints defaulting to 0 and set independently.
        /// </summary>
        private int _id;
        public int OrganizationId
        {
            get
            {
                return _organizationId;
            }
            set
            {
                SetProperty(ref _organizationId, value);
            }
        }

        public string OrganizationName
        {
            get { return _organizationName; }
            set { SetProperty(ref _organizationName, value); }
        }

        public string OrganiztionLogo1URL
        {
            get { return _organiztionLogo1URL; }
            set { SetProperty(ref _organiztionLogo1URL, value); }
        }

        public string OrganizationLogo2URL
        {
            get { return _organiztionLogo2URL; }
            set { SetProperty(ref _organiztionLogo2URL, value); }
        }

        public string ReportHeader
        {
            get { return _reportHeader; }
            set { SetProperty(ref _reportHeader, value); }
        }

        public string ReportFooter
        {
            get { return _reportFooter; }
            set { SetProperty(ref _reportFooter, value); }
        }

        public string OfficeLocation
        {
            get { return _officeLocation; }
            set { SetProperty(ref _officeLocation, value); }
        }

        public string OrganizationAddress
        {
            get { return _organizationAddress; }
            set { SetProperty(ref _organizationAddress, value); }
        }
        /// <summary>
        /// Organization and SkyClient are plain strings; this class gives them no default, so they
        /// read null until set.
        /// </summary>
        public string Organization
        {
            get { return _organization; }
            set { SetProperty(ref _organization, value); }
        }
        public string SkyClient
        {
            get { return _skyClient; }
            set { SetProperty(ref _skyClient, value); }
        }


        public byte[] OrgLogoImageBinary
        {
            get { return _orgLogoImageBinary; }
            set { SetProperty(ref _orgLogoImageBinary, value); }
        }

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

    }
}
