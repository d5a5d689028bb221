/*
 * Holds one picture attached to an inspection item, bindable through BaseModel.SetProperty and
 * mapped to JSON by Newtonsoft.Json. The image can be held as raw bytes for local use only, or as
 * a Base64 string that goes into the payload only when it is set. Audit user fields use renamed
 * JSON keys, and the audit dates are non-nullable.
 */
using System;
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class InspectionItemPicturesModel : BaseModel
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        private int _pictureid;
        public int PictureId
        {
            get { return _pictureid; }
            set { SetProperty(ref _pictureid, value); }
        }
        private string _picturepath;
        public string PicturePath
        {
            get { return _picturepath; }
            set { SetProperty(ref _picturepath, value); }
        }
        private string _picture;
        public string Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }
        private int _itemid;
        public int ItemId
        {
            get { return _itemid; }
            set { SetProperty(ref _itemid, value); }
        }
        private int _itemmasterid;
        /// <summary>
        /// Ignored by Json.NET in both directions, so only code sets it.
        /// </summary>
        [JsonIgnore]
        public int ItemMasterId
        {
            get { return _itemmasterid; }
            set { SetProperty(ref _itemmasterid, value); }
        }
        /// <summary>
        /// Non-nullable, so a payload without these dates leaves them at DateTime.MinValue.
        /// </summary>
        private DateTime _createdon;
        public DateTime CreatedOn
        {
            get { return _createdon; }
            set { SetProperty(ref _createdon, value); }
        }
        private DateTime _modifiedon;
        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set { SetProperty(ref _modifiedon, value); }
        }
        private string _createdby;
        /// <summary>
        /// Read and written as "CreatedById" and "ModifiedById" rather than under the C# names.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdby; }
            set { SetProperty(ref _createdby, value); }
        }
        private string _modifiedby;
        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedby; }
            set { SetProperty(ref _modifiedby, value); }
        }
        private string _thumbnailpath;
        public string ThumbnailPath
        {
            get { return _thumbnailpath; }
            set { SetProperty(ref _thumbnailpath, value); }
        }
        private byte[] _itemimagebinary;
        /// <summary>
        /// Raw image bytes are kept out of JSON entirely, so sending an image relies on
        /// ImageBase64.
        /// </summary>
        [JsonIgnore]
        public byte[] ItemImageBinary
        {
            get { return _itemimagebinary; }
            set { SetProperty(ref _itemimagebinary, value); }
        }
        private string _imagebase64;
        /// <summary>
        /// When ImageBase64 is null the key is left out of serialized output rather than written as
        /// null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ImageBase64
        {
            get { return _imagebase64; }
            set { SetProperty(ref _imagebase64, value); }
        }
        private string _comments;
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }
        /// <summary>
        /// IsSketch and IsGraphic are separate booleans serialized under their own names, and
        /// nothing here makes them exclusive of each other.
        /// </summary>
        private bool _isSketch;
        public bool IsSketch
        {
            get { return _isSketch; }
            set { SetProperty(ref _isSketch, value); }
        }
        private bool _isGraphic;
        public bool IsGraphic
        {
            get { return _isGraphic; }
            set { SetProperty(ref _isGraphic, value); }
        }

    }
}
