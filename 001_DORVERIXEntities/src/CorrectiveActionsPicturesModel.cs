/*
 * A picture attached to a corrective action. JSON uses camelCase keys, except Id, which has no
 * attribute, while LocalCarId is kept local. Image data can travel both as a byte array and as a
 * Base64 string, and this class does not keep the two in step.
 */
using System;

namespace DORVERIX.Entities
{
    public class CorrectiveActionsPicturesModel : BaseModel
    {
        private int _id;
        private int _carpicid;
        private int _carid;
        private int _localcarid;
        private string _picturename;
        private string _picturepath;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private string _thumbnailpath;
        private byte[] _carimagebinary;
        private string _imagebase64;
        /// <summary>
        /// Serialised under its own name "Id", unlike the renamed keys below.
        /// </summary>
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        [Newtonsoft.Json.JsonProperty("car_pic_ID")]
        public int CarPicId { get => _carpicid; set => SetProperty(ref _carpicid, value); }
        [Newtonsoft.Json.JsonProperty("carID")]
        public int CarID { get => _carid; set => SetProperty(ref _carid, value); }
        /// <summary>
        /// The local link to the parent action is left out of JSON. Only CarID identifies the
        /// action in the payload.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int LocalCarId { get => _localcarid; set => SetProperty(ref _localcarid, value); }
        [Newtonsoft.Json.JsonProperty("pictureName")]
        public string PictureName { get => _picturename; set => SetProperty(ref _picturename, value); }
        [Newtonsoft.Json.JsonProperty("picturePath")]
        public string PicturePath { get => _picturepath; set => SetProperty(ref _picturepath, value); }
        [Newtonsoft.Json.JsonProperty("createdOn")]
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }
        [Newtonsoft.Json.JsonProperty("modifiedOn")]
        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }
        [Newtonsoft.Json.JsonProperty("createdById")]
        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }
        [Newtonsoft.Json.JsonProperty("modifiedById")]
        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }
        [Newtonsoft.Json.JsonProperty("thumbnailPath")]
        public string ThumbnailPath { get => _thumbnailpath; set => SetProperty(ref _thumbnailpath, value); }
        /// <summary>
        /// SetProperty compares byte arrays by reference. Assigning a new array with the same
        /// content raises a change, while editing the existing array in place raises none.
        /// Newtonsoft writes byte arrays as Base64 text.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("imageByte")]
        public byte[] CarImageBinary { get => _carimagebinary; set => SetProperty(ref _carimagebinary, value); }
        /// <summary>
        /// Independent of CarImageBinary. Setting one does not fill or clear the other.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("imageBase64")]
        public string ImageBase64 { get => _imagebase64; set => SetProperty(ref _imagebase64, value); }
    }
}
