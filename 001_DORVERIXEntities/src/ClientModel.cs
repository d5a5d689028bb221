/*
 * A client record with change notification. Its audit fields are renamed in JSON to CreatedById
 * and ModifiedById, and its timestamps are non-nullable DateTime values.
 */
using System;

namespace DORVERIX.Entities
{
    public class ClientModel : BaseModel
    {
        private int _id;
        private int _clientid;
        private string _clientname;
        private string _clientaddress;
        private string _location;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        /// <summary>
        /// ClientID is stored separately from Id, and nothing here links the two.
        /// </summary>
        public int ClientID { get => _clientid; set => SetProperty(ref _clientid, value); }
        public string ClientName { get => _clientname; set => SetProperty(ref _clientname, value); }
        public string ClientAddress { get => _clientaddress; set => SetProperty(ref _clientaddress, value); }
        public string Location { get => _location; set => SetProperty(ref _location, value); }
        /// <summary>
        /// These DateTime fields cannot be null, so an unset timestamp reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }
        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }
        [Newtonsoft.Json.JsonProperty("CreatedById")]
        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }
        [Newtonsoft.Json.JsonProperty("ModifiedById")]
        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }
    }
}
