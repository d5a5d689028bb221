/*
 * Holds one pipe specification linked to an item type through ItemTypeID. Outside diameter, grade,
 * range, weight, wall thickness, threads and tool joint are all free text, and the model also
 * carries audit fields and a sync id.
 */
using System;

namespace ApiManager.Requests
{
    public class PipeDetailRequestModel
    {
        public int PipeDetailId { get; set; }
        public string PipeOD { get; set; }
        public string Grade { get; set; }
        public string Range { get; set; }
        public string WeightlbOrft { get; set; }
        public string NomWallThickness { get; set; }
        public string ThreadConnections { get; set; }
        public string ToolJointOD { get; set; }
        public int ItemTypeID { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SyncId { get; set; }
    }
}
