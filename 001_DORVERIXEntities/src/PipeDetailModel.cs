/*
 * Holds one pipe detail record as bindable properties. Each setter passes the new value and its
 * backing field by reference to BaseModel's SetProperty. OD, grade, range, weight, wall thickness,
 * thread connections and tool joint OD are all kept as text, so nothing here checks that they are
 * numbers.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Pipe detail; same member set as PipeDetailRequestModel.
    /// </summary>
    public class PipeDetailModel : BaseModel
    {
        private int _id;
        /// <summary>
        /// Id and PipeDetailId are separate values. Both start at 0, and nothing here keeps them in
        /// step.
        /// </summary>
        private int _pipeDetailId;
        private string _pipeOD;
        private string _grade;
        private string _range;
        private string _weightlbOrft;
        private string _nomWallThickness;
        private string _threadConnections;
        private string _toolJointOD;
        /// <summary>
        /// ItemTypeID is the only other numeric link. It stays 0 until it is set.
        /// </summary>
        private int _itemTypeID;
        private string _createdBy;
        /// <summary>
        /// The dates are non-nullable, so an unset CreatedOn or ModifiedOn reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public int PipeDetailId { get => _pipeDetailId; set => SetProperty(ref _pipeDetailId, value); }
        public string PipeOD { get => _pipeOD; set => SetProperty(ref _pipeOD, value); }
        public string Grade { get => _grade; set => SetProperty(ref _grade, value); }
        public string Range { get => _range; set => SetProperty(ref _range, value); }
        public string WeightlbOrft { get => _weightlbOrft; set => SetProperty(ref _weightlbOrft, value); }
        public string NomWallThickness { get => _nomWallThickness; set => SetProperty(ref _nomWallThickness, value); }
        public string ThreadConnections { get => _threadConnections; set => SetProperty(ref _threadConnections, value); }
        public string ToolJointOD { get => _toolJointOD; set => SetProperty(ref _toolJointOD, value); }
        public int ItemTypeID { get => _itemTypeID; set => SetProperty(ref _itemTypeID, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
