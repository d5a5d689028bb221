/*
 * Holds one inspection prompt: its text, display order, section and audit fields, each written
 * through the inherited SetProperty. Only Id is excluded from JSON, and PromptText is read and
 * written under the key Text.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class InspectionPromptModel : BaseModel
    {
        private int _id;
        private int _inspectionPromptId;
        private string _promptText;
        private bool _isShowDateAndCert;
        private string _inspectionPromptOrder;
        private string _amc;
        private int _sectionId;

        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;

        [JsonIgnore]
        public int Id { get => _id; set => SetProperty(ref _id, value); }

        public int InspectionPromptId { get => _inspectionPromptId; set => SetProperty(ref _inspectionPromptId, value); }

        [JsonProperty("Text")]
        public string PromptText { get => _promptText; set => SetProperty(ref _promptText, value); }

        public bool IsShowDateAndCert { get => _isShowDateAndCert; set => SetProperty(ref _isShowDateAndCert, value); }

        /// <summary>
        /// Order is kept as a string, so sorting by it compares text and "10" comes before "2".
        /// </summary>
        public string InspectionPromptOrder { get => _inspectionPromptOrder; set => SetProperty(ref _inspectionPromptOrder, value); }

        /// <summary>
        /// AMC is serialized here, whereas InspectionResultModel marks its AMC with JsonIgnore.
        /// </summary>
        public string AMC { get => _amc; set => SetProperty(ref _amc, value); }

        public int SectionId { get => _sectionId; set => SetProperty(ref _sectionId, value); }

        /// <summary>
        /// Non-nullable DateTime, so when the JSON omits it the value stays default(DateTime),
        /// which is DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }

        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }

        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }

        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }
    }
}
