/*
 * Holds one rig as bindable properties, each setter handing the value and its backing field to
 * BaseModel's SetProperty.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Rig of a client.
    /// </summary>
    public class RigModel : BaseModel
    {
        private int _rigID;
        private string _rigName;
        private string _rigLocation;
        /// <summary>
        /// ClientID links the rig to its client by number alone. It defaults to 0 until assigned.
        /// </summary>
        private int _clientID;
        private string _createdBy;
        /// <summary>
        /// Both dates are non-nullable, so unset values read as DateTime.MinValue.
        /// </summary>
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int RigID { get => _rigID; set => SetProperty(ref _rigID, value); }
        public string RigName { get => _rigName; set => SetProperty(ref _rigName, value); }
        public string RigLocation { get => _rigLocation; set => SetProperty(ref _rigLocation, value); }
        public int ClientID { get => _clientID; set => SetProperty(ref _clientID, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
