/*
 * Holds one selectable option of an inspection prompt, keyed by PromptOptionsId and carrying
 * InspectionPromptId and an integer order. All properties write through the inherited SetProperty.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class InspectionPromptOptionModel : BaseModel
    {
        private int _id;
        private int _promptOptionsId;
        private int _inspectionPromptId;
        private string _optionValue;
        private int _promptOrder;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;

        /// <summary>
        /// Id has no JsonIgnore here, so unlike in InspectionPromptModel it is part of the JSON.
        /// </summary>
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int PromptOptionsId { get => _promptOptionsId; set => SetProperty(ref _promptOptionsId, value); }
        public int InspectionPromptId { get => _inspectionPromptId; set => SetProperty(ref _inspectionPromptId, value); }
        public string OptionValue { get => _optionValue; set => SetProperty(ref _optionValue, value); }

        [JsonProperty("Order")]
        public int PromptOrder { get => _promptOrder; set => SetProperty(ref _promptOrder, value); }
        /// <summary>
        /// Three of the four audit fields are excluded from JSON, and ModifiedBy below is the only
        /// one still serialized.
        /// </summary>
        [JsonIgnore]
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }
        [JsonIgnore]
        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }
        [JsonIgnore]
        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }
        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }
    }
}
