/*
 * Lists inspection prompts inside the shared list response; each prompt carries its options, text,
 * order, section and audit fields.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response of an inspection prompt list
    /// </summary>
    public class InspectionPromptListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the inspection prompt list
        /// </summary>
        public List<InspectionPromptRequestModel> InspectionPromptList { get; set; }
    }

    public class InspectionPromptRequestModel
    {
        public List<InspectionPromptOptionModel> PromptOptionsList { get; set; }
        public int InspectionPromptId { get; set; }
        /// <summary>
        /// Read and written under the key Text, not PromptText.
        /// </summary>
        [JsonProperty("Text")]
        public string PromptText { get; set; }
        public bool IsShowDateAndCert { get; set; }
        /// <summary>
        /// The order is held as text, so sorting it as a string puts "10" before "2".
        /// </summary>
        public string InspectionPromptOrder { get; set; }
        public string AMC { get; set; }
        public int SectionId { get; set; }
        public string CreatedBy { get; set; }

        /// <summary>
        /// Non-nullable DateTime, so a missing key gives DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime ModifiedOn { get; set; }

    }
}
