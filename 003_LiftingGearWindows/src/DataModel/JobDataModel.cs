/*
 * A plain holder of rig, job and client details with inspection dates; it does not implement
 * change notification, so setting a property after binding is not announced to views.
 */
using System;

namespace LiftingGear_Windows.DataModel
{
    public class JobDataModel
    {
        public int RigId { get; set; }
        public string RigName { get; set; }
        public string RigLocation { get; set; }
        public string JobNumber { get; set; }
        public string JobDescription { get; set; }
        public DateTime InspectionDate { get; set; }
        public DateTime NextInpsection { get; set; }
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
        public string Location { get; set; }
    }
}
