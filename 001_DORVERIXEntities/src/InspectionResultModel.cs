/*
 * Holds one answer to an inspection prompt for an item: the chosen result option, comments, a date
 * kept as text, a certificate number and audit fields. Most properties write through the inherited
 * SetProperty, but SectionId is an auto-property and bypasses it. JsonIgnore drops ItemMasterId,
 * AMC and the two DateTime audit fields from the JSON in both directions.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class InspectionResultModel : BaseModel
    {
        private int _id;
        private int _inspectionpromptresultid;
        private int _itemmasterid;
        private int _itemid;
        private int _inspectionpromptid;
        private string _comments;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private int _inspecpromptresultoptionid;
        private string _certnumber;
        private string _resultDate;
        private string _amc;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int InspectionPromptResultId { get => _inspectionpromptresultid; set => SetProperty(ref _inspectionpromptresultid, value); }

        [JsonIgnore]
        public int ItemMasterId { get => _itemmasterid; set => SetProperty(ref _itemmasterid, value); }
        public int ItemId { get => _itemid; set => SetProperty(ref _itemid, value); }
        public int InspectionPromptId { get => _inspectionpromptid; set => SetProperty(ref _inspectionpromptid, value); }
        public string Comments { get => _comments; set => SetProperty(ref _comments, value); }
        /// <summary>
        /// Auto-property, so assignments skip SetProperty, unlike the properties around it.
        /// </summary>
        public int SectionId { get; set; }

        /// <summary>
        /// Kept as a string under the JSON key Date, so this model does no date parsing or format
        /// check.
        /// </summary>
        [JsonProperty("Date")]
        public string ResultDate { get => _resultDate; set => SetProperty(ref _resultDate, value); }


        [JsonIgnore]
        public string AMC { get => _amc; set => SetProperty(ref _amc, value); }

        [JsonIgnore]
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }

        [JsonIgnore]
        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }

        [JsonProperty("CreatedBy")]
        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }

        [JsonProperty("ModifiedBy")]
        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }

        /// <summary>
        /// Carries the same name as the id property on InspectionResultOptionModel. It is a plain
        /// int, so an absent key leaves it at 0.
        /// </summary>
        public int InspecPromptResultOptionId { get => _inspecpromptresultoptionid; set => SetProperty(ref _inspecpromptresultoptionid, value); }
        public string CertNumber { get => _certnumber; set => SetProperty(ref _certnumber, value); }
    }
}
