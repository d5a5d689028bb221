/*
 * Maps one inspection item picture to camelCase JSON keys, carrying a picture path, a thumbnail
 * path and an ImageBase64 string.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class InspectionItemPicutreRequestModel
    {
        [JsonProperty("pictureId")]
        public int PictureId { get; set; }
        [JsonProperty("picturePath")]
        public string PicturePath { get; set; }
        [JsonProperty("picture")]
        public string Picture { get; set; }
        [JsonProperty("itemId")]
        public int ItemId { get; set; }
        /// <summary>
        /// CreatedOn and ModifiedOn are non-nullable, so unset ones serialize as DateTime.MinValue
        /// rather than null.
        /// </summary>
        [JsonProperty("createdOn")]
        public DateTime CreatedOn { get; set; }
        [JsonProperty("modifiedOn")]
        public DateTime ModifiedOn { get; set; }
        [JsonProperty("createdById")]
        public string CreatedBy { get; set; }
        [JsonProperty("modifiedById")]
        public string ModifiedBy { get; set; }
        [JsonProperty("thumbnailPath")]
        public string ThumbnailPath { get; set; }
        [JsonProperty("imageBase64")]
        public string ImageBase64 { get; set; }
        /// <summary>
        /// SyncId is an int in this type, so it is written as a JSON number.
        /// </summary>
        [JsonProperty("syncId")]
        public int SyncId { get; set; }
    }
}
