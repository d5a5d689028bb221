/*
 * Holds one media record attached to an inspected lifting item, as a bindable object that
 * Newtonsoft.Json can read and write. Every property stores its value in a private field and
 * assigns it through SetProperty inherited from BaseModel, so any change-handling BaseModel does
 * applies to each of them alike. Three members are marked JsonIgnore and stay local, while the
 * rest, including the audit fields, travel in the JSON payload under their C# names.
 */
using System;
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class CraneLiftingMediaModel : BaseModel
    {
        private int _id;
        /// <summary>
        /// Id and ItemMasterId are skipped by Json.NET in both directions: a payload never fills
        /// them, and serialized output never contains them, so only code can set them.
        /// </summary>
        [JsonIgnore]
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        private int _itemMasterId;
        [JsonIgnore]
        public int ItemMasterId
        {
            get { return _itemMasterId; }
            set { SetProperty(ref _itemMasterId, value); }
        }
        /// <summary>
        /// MediaId and ItemId, unlike the two ids above, are serialized and deserialized under
        /// these exact names.
        /// </summary>
        private int _mediaId;
        public int MediaId
        {
            get { return _mediaId; }
            set { SetProperty(ref _mediaId, value); }
        }
        private int _itemId;
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        private string _media;
        public string Media
        {
            get { return _media; }
            set { SetProperty(ref _media, value); }
        }
        private string _mediaType;
        public string MediaType
        {
            get { return _mediaType; }
            set { SetProperty(ref _mediaType, value); }
        }
        private string _description;
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        private string _idNumber;
        public string IDNumber
        {
            get { return _idNumber; }
            set { SetProperty(ref _idNumber, value); }
        }
        private string _mblSwl;
        public string MBL_SWL
        {
            get { return _mblSwl; }
            set { SetProperty(ref _mblSwl, value); }
        }
        private string _manufacturerDom;
        public string Manufacturer_DOM
        {
            get { return _manufacturerDom; }
            set { SetProperty(ref _manufacturerDom, value); }
        }
        private string _ecDeclarationOfConformity;
        public string ECDeclarationOfConformity
        {
            get { return _ecDeclarationOfConformity; }
            set { SetProperty(ref _ecDeclarationOfConformity, value); }
        }
        /// <summary>
        /// Nullable, so a payload without an installation date leaves null here rather than a
        /// placeholder date.
        /// </summary>
        private DateTime? _dateOfInstallation;
        public DateTime? DateOfInstallation
        {
            get { return _dateOfInstallation; }
            set { SetProperty(ref _dateOfInstallation, value); }
        }
        private string _createdBy;
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        private string _modifiedBy;
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        /// <summary>
        /// CreatedOn and ModifiedOn are non-nullable; if the payload omits them or sends null for
        /// them, they stay at default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime _createdOn;
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        private DateTime _modifiedOn;
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
        private bool _isMediaType;
        /// <summary>
        /// Ignored by Json.NET, so this flag holds only what local code assigns and is never sent.
        /// </summary>
        [JsonIgnore]
        public bool IsMediaType
        {
            get { return _isMediaType; }
            set { SetProperty(ref _isMediaType, value); }
        }
    }
}
