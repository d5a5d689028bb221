/*
 * Holds one standard as bindable properties, each setter routed through BaseModel's SetProperty.
 * When it is serialised with Newtonsoft.Json, the creator and modifier appear under the JSON names
 * CreatedById and ModifiedById.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Saved standard; the API's StandardRequestModel carries the same record.
    /// </summary>
    public class StandardModel : BaseModel
    {
        private int _id;
        private int _standardID;
        /// <summary>
        /// Standardtypeid and ItemtypeID are plain numbers. StandardTypeName and ItemTypeName sit
        /// beside them and are not refreshed when the ids change.
        /// </summary>
        private int _standardtypeid;
        private string _standardTypeName;
        private int _itemtypeID;
        private string _itemTypeName;
        private string _name;
        /// <summary>
        /// IsNew and CurrentInspection are flags that default to false.
        /// ConvertToStandardRequestModel copies IsNew but not CurrentInspection, Id or the two
        /// names.
        /// </summary>
        private bool _isNew;
        private bool _currentInspection;
        private string _createdBy;
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int StandardID { get => _standardID; set => SetProperty(ref _standardID, value); }
        public int Standardtypeid { get => _standardtypeid; set => SetProperty(ref _standardtypeid, value); }
        public string StandardTypeName { get => _standardTypeName; set => SetProperty(ref _standardTypeName, value); }
        public int ItemtypeID { get => _itemtypeID; set => SetProperty(ref _itemtypeID, value); }
        public string ItemTypeName { get => _itemTypeName; set => SetProperty(ref _itemTypeName, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public bool IsNew { get => _isNew; set => SetProperty(ref _isNew, value); }
        public bool CurrentInspection { get => _currentInspection; set => SetProperty(ref _currentInspection, value); }
        /// <summary>
        /// Newtonsoft.Json writes and reads this property as "CreatedById". A JSON key spelled
        /// "CreatedBy" is not mapped to it.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
