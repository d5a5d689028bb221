/*
 * Holds one pipe inspection tool as bindable properties whose setters go through BaseModel's
 * SetProperty with the backing field by reference.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Pipe inspection tool; same member set as PipeInspectionToolRequest.
    /// </summary>
    public class PipeInspectionToolModel : BaseModel
    {
        private int _id;
        /// <summary>
        /// InspectionToolId is kept apart from Id. Both default to 0, and this class never copies
        /// one into the other.
        /// </summary>
        private int _inspectionToolId;
        private string _name;
        private string _serialNumber;
        private string _model;
        private string _createdBy;
        /// <summary>
        /// Both audit dates are non-nullable DateTime, so an unset date reads as DateTime.MinValue.
        /// </summary>
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int InspectionToolId { get => _inspectionToolId; set => SetProperty(ref _inspectionToolId, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string SerialNumber { get => _serialNumber; set => SetProperty(ref _serialNumber, value); }
        public string Model { get => _model; set => SetProperty(ref _model, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
