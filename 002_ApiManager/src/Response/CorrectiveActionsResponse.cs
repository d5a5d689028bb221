/*
 * Carries one corrective action record in JSON: its ids, text, status, timestamps, an optional
 * image string and a picture list. The creator and modifier keys are renamed by attribute.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class CorrectiveActionsResponse
    {
        
        public string SyncId { get; set; }

        public int JobNo { get; set; }

        public int carID { get; set; }

        public int ItemID { get; set; }

        /// <summary>
        /// The only nullable id here; the other ids read 0 when absent.
        /// </summary>
        public int? ExItemInspectionId { get; set; }

        public int InspectionPromptResultId { get; set; }

        public string Observation { get; set; }
        
        public string RecomendedActions { get; set; }

        public int Status { get; set; }

        public int CriticalityId { get; set; }

        public string Comments { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Holds the image as a Base64 string, and nothing here decodes or checks it.
        /// </summary>
        public string ImageBase64 { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime ActiveSince { get; set; }

        [JsonProperty("CreatedById")]
        public string CreatedBy { get; set; }

        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get; set; }
        public int ActionNumber { get; set; }
        public string CorrectiveActionStatus { get; set; }

        /// <summary>
        /// Not initialized, so it is null when the JSON omits it.
        /// </summary>
        public List<CorrectiveActionsPicturesModel> CorrectiveActionPictures { get; set; }
    }
}
