namespace LiftingGear_Windows.Models
{
    /// <summary>
    /// Stages of a sync run, numbered in the order SyncData runs them. The number is what
    /// SyncSession stores as its step index.
    /// </summary>
    public enum SyncStep
    {
        ItemTypes = 1,
        Manufacturers = 2,
        SOP = 3,
        UTMInspection = 4,
        InspectionUnits = 5,
        StandardTypes = 6,
        Standards = 7,
        InspectionItems = 8,
        InspectionResults = 9,
        HelideckInspections = 10,
        HelideckHeloLinks = 11,
        InspectionItemPictures = 12,
        ContainerEquipment = 13,
        DailyMeetings = 14,
        IRATAHours = 15,
        AssetInventory = 16,
        WorkScope = 17,
        CorrectiveActions = 18,
        CraneLiftingMedia = 19,
        CorrectiveActionPictures = 20
    }
}
