/*
 * Well record that ties a well number to a rig id and a client id, with audit fields; every setter
 * stores through SetProperty, and nothing is computed. With no JSON attributes, the property names
 * are the serialized keys exactly as written, so renaming WellNUmber or ClientID changes the wire
 * format.
 */
using System;

namespace DORVERIX.Entities
{
    public class WellModel : BaseModel
    {
        private int _wellid;
        private string _wellnumber;
        private int _rigid;
        private int _clientid;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private int _id;

        /// <summary>
        /// WellId and Id are two separate integer keys; neither is set from the other.
        /// </summary>
        public int WellId
        {
            get { return _wellid; }
            set { SetProperty(ref _wellid, value); }
        }

        /// <summary>
        /// Stored as a string, so any leading zeros or letters in the number are kept as entered.
        /// </summary>
        public string WellNUmber
        {
            get { return _wellnumber; }
            set { SetProperty(ref _wellnumber, value); }
        }

        public int RigId
        {
            get { return _rigid; }
            set { SetProperty(ref _rigid, value); }
        }

        public int ClientID
        {
            get { return _clientid; }
            set { SetProperty(ref _clientid, value); }
        }

        public DateTime CreatedOn
        {
            get { return _createdon; }
            set { SetProperty(ref _createdon, value); }
        }

        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set { SetProperty(ref _modifiedon, value); }
        }

        public string CreatedBy
        {
            get { return _createdby; }
            set { SetProperty(ref _createdby, value); }
        }

        public string ModifiedBy
        {
            get { return _modifiedby; }
            set { SetProperty(ref _modifiedby, value); }
        }

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
    }
}
