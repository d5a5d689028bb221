namespace LiftingGear_Windows
{
    /// <summary>
    /// The job, client and rig details the reports print, as GetJobContextInfo reads them from the
    /// Job row and the current client and rig.
    /// </summary>
    public class JobContextInfo
    {
        public string ClientName { get; set; }
        public string RigName { get; set; }
        public string JobNumber { get; set; }
        public string WONumber { get; set; }
        public string PoNumber { get; set; }
        public string CertifiedEquipmentColor { get; set; }
        public string ReportIssueDate { get; set; }
        public string CompanyAddress { get; set; }
        public string RigLocation { get; set; }
        public string ClientRepName { get; set; }
        public string ClientRepSignatureUrl { get; set; }
        public string JobDescription { get; set; }
        public string ManagerName { get; set; }
        public string ManagerSignatureUrl { get; set; }
        public string InspectionDate { get; set; }
        public string ModelNo { get; set; }
        public byte[] SingImageManagerBinary { get; set; }
    }
}
