/*
 * Holds a named entry with two int ids, a RigId and creation and modification audit values; every
 * property stores into its backing field through the inherited SetProperty, and with no JSON
 * attributes each key equals its property name.
 */
using System;

namespace DORVERIX.Entities
{
    public class InternalRigLocationModel : BaseModel
    {
        private int _id;
        /// <summary>
        /// LocalId is a separate int from Id; both read 0 until assigned, and nothing here ties
        /// them together.
        /// </summary>
        private int _localId;
        private string _name;
        private int _rigid;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        public int Id { get { return this._id; } set { this.SetProperty(ref _id, value); } }
        public int LocalId { get { return this._localId; } set { this.SetProperty(ref _localId, value); } }
        public string Name { get { return this._name; } set { this.SetProperty(ref _name, value); } }
        public int RigId { get { return this._rigid; } set { this.SetProperty(ref _rigid, value); } }
        public DateTime CreatedOn { get { return this._createdon; } set { this.SetProperty(ref _createdon, value); } }
        public DateTime ModifiedOn { get { return this._modifiedon; } set { this.SetProperty(ref _modifiedon, value); } }
        public string CreatedBy { get { return this._createdby; } set { this.SetProperty(ref _createdby, value); } }
        public string ModifiedBy { get { return this._modifiedby; } set { this.SetProperty(ref _modifiedby, value); } }
    }
}
