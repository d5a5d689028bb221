/*
 * Picture record keyed by Id and PictureId that also carries UTMId and UTMInspectId. It holds the
 * image as file path, thumbnail path, Picture text, base64 text and raw bytes, plus comments and a
 * sketch flag. All setters go through SetProperty, with no edit tracking. In JSON the raw bytes
 * are left out, so only the string forms travel, and CreatedBy and ModifiedBy use the keys
 * CreatedById and ModifiedById.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class UTMInspPicturesModel : BaseModel
    {
        private int _id;
        private int _uTMId;
        private int _pictureid;
        private string _picturepath;
        private string _picture;
        private int _uTMInspectId;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private string _thumbnailpath;
        private byte[] _itemimagebinary;
        private string _imagebase64;
        private string _comments;
        private bool _isSketch;
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int UTMId { get => _uTMId; set => SetProperty(ref _uTMId, value); }
        public int PictureId { get => _pictureid; set => SetProperty(ref _pictureid, value); }
        public string PicturePath { get => _picturepath; set => SetProperty(ref _picturepath, value); }
        public string Picture { get => _picture; set => SetProperty(ref _picture, value); }
        public int UTMInspectId { get => _uTMInspectId; set => SetProperty(ref _uTMInspectId, value); }
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }
        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }

        [JsonProperty("CreatedById")]
        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }

        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }
        public string ThumbnailPath { get => _thumbnailpath; set => SetProperty(ref _thumbnailpath, value); }

        /// <summary>
        /// Excluded from JSON, so bytes held here are lost on a serialize and deserialize round
        /// trip unless ImageBase64 or a path also carries the image.
        /// </summary>
        [JsonIgnore]
        public byte[] ItemImageBinary { get => _itemimagebinary; set => SetProperty(ref _itemimagebinary, value); }

        public string ImageBase64 { get => _imagebase64; set => SetProperty(ref _imagebase64, value); }
        public string Comments { get => _comments; set => SetProperty(ref _comments, value); }
        public bool IsSketch { get => _isSketch; set => SetProperty(ref _isSketch, value); }
    }

}
