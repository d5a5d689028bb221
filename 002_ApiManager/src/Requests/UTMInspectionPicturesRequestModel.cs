/*
 * Holds one picture attached to an inspection through UTMInspectId, with path, thumbnail path and
 * ImageBase64 strings and an int SyncId. Both timestamps are non-nullable and default to
 * DateTime.MinValue.
 */
using System;

namespace ApiManager.Requests
{
    public class UTMInspectionPicturesRequestModel
    {
        public int PictureId { get; set; }
        public string PicturePath { get; set; }
        public string Picture { get; set; }
        public int UTMInspectId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string ThumbnailPath { get; set; }
        public string ImageBase64 { get; set; }
        public int SyncId { get; set; }

    }
}
