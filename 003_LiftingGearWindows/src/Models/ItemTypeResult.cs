namespace LiftingGear_Windows.Models
{
    /// <summary>
    /// Item type and serial number of one local ItemMaster row.
    /// </summary>
    public class ItemTypeResult
    {
        public int ItemTypeId { get; set; }
        public string SerialNo { get; set; }
    }
}
