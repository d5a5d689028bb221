namespace LiftingGear_Windows.Models
{
    /// <summary>
    /// Totals and synced counts of the local rows, as CommonMethods.GetSyncInfo counts them.
    /// </summary>
    public class SyncDetail
    {
        public int TotalItems { get; set; }
        public int SyncedItems { get; set; }
        public int TotalItemPictures { get; set; }
        public int SyncedItemPictures { get; set; }
        public int TotalContainerEquip { get; set; }
        public int SyncedContainerEquip { get; set; }
        public int TotalCorrectiveActions { get; set; }
        public int SyncedCorrectiveActions { get; set; }
        public int TotalCorrectiveActionPictures { get; set; }
        public int SyncedCorrectiveActionPictures { get; set; }
    }
}
