/*
 * Describes a location tied to a client and a rig, with an internal rig-location key, a local key,
 * a name and audit fields. All properties store through the inherited SetProperty with no change
 * tracking. None is excluded from JSON, so the local and Id keys are serialized too.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class LocationModel : BaseModel
    {
        private int _locationid;
        private string _locationname;
        /// <summary>
        /// InternalRigLocationId and LocalInternalLocationId are separate ints; nothing in this
        /// class copies one into the other.
        /// </summary>
        private int _internalriglocationid;
        private int _clientid;
        /// <summary>
        /// ClientId and RigId are plain ints with 0 as the unset default; no check ties the rig to
        /// the client.
        /// </summary>
        private int _rigid;
        /// <summary>
        /// Audit dates are non-nullable: an unset one reads DateTime.MinValue, and a JSON null for
        /// either makes deserialization throw.
        /// </summary>
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private int _id;
        private int _localInternalLocationId;
        public int LocationId
        {
            get
            {
                return _locationid;
            }
            set
            {
                SetProperty(ref _locationid, value);
            }
        }
        public int LocalInternalLocationId
        {
            get
            {
                return _localInternalLocationId;
            }
            set
            {
                SetProperty(ref _localInternalLocationId, value);
            }
        }
        /// <summary>
        /// No default is given, so the name reads null until set.
        /// </summary>
        public string LocationName
        {
            get
            {
                return _locationname;
            }
            set
            {
                SetProperty(ref _locationname, value);
            }
        }

        public int InternalRigLocationId
        {
            get
            {
                return _internalriglocationid;
            }
            set
            {
                SetProperty(ref _internalriglocationid, value);
            }
        }
        public int ClientId
        {
            get
            {
                return _clientid;
            }
            set
            {
                SetProperty(ref _clientid, value);
            }
        }
        public int RigId
        {
            get
            {
                return _rigid;
            }
            set
            {
                SetProperty(ref _rigid, value);
            }
        }
        public DateTime CreatedOn
        {
            get
            {
                return _createdon;
            }
            set
            {
                SetProperty(ref _createdon, value);
            }
        }

        public DateTime ModifiedOn
        {
            get
            {
                return _modifiedon;
            }
            set { SetProperty(ref _modifiedon, value); }
        }
        public string CreatedBy
        {
            get
            {
                return _createdby;
            }
            set
            {
                SetProperty(ref _createdby, value);
            }
        }
        public string ModifiedBy
        {
            get
            {
                return _modifiedby;
            }
            set { SetProperty(ref _modifiedby, value); }
        }

        /// <summary>
        /// Separate from LocationId; both default to 0 and are set independently.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }
    }
}
