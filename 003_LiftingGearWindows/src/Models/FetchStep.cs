/*
 * Gives each fetch step a fixed number, and a stored number can be turned back into the step it
 * names. Steps run from 1 to 38, and Completed sits apart from that range.
 */
namespace LiftingGear_Windows.Models
{
    /// <summary>
    /// Steps of a fetch run, numbered in FetchStepHelper.GetOrderedSteps order. The number is what
    /// FetchSession stores; 999 marks a finished run.
    /// </summary>
    public enum FetchStep
    {
        SubCategories = 1,
        CorrectiveActionStatus = 2,
        InspectionResultOptions = 3,
        Rigs = 4,
        JobEquipment = 5,
        Jobs = 6,
        Clients = 7,
        InspectionUnits = 8,
        CategoryTypes = 9,
        Categories = 10,
        ItemTypes = 11,
        ItemTypeCategories = 12,
        InspectionPrompts = 13,
        Criticality = 14,
        Sections = 15,
        Manufacturers = 16,
        ItemTypeManufacturers = 17,
        PipeDetails = 18,
        PipeInspectionTools = 19,
        /// <summary>
        /// Standard types are numbered before Standards, so in the numbered order the types come
        /// first.
        /// </summary>
        StandardTypes = 20,
        Standards = 21,
        Inspectors = 22,
        AssetInventory = 23,
        RACategory = 24,
        RAEquipType = 25,
        CraneLiftingMedia = 26,
        InspectionItems = 27,
        Well = 28,
        OrganizationSettings = 29,
        Locations = 30,
        DailyMeetings = 31,
        UTMInspections = 32,
        SOP = 33,
        IRATAHours = 34,
        InternalRigLocations = 35,
        HelicopterTypes = 36,
        HelideckItems = 37,
        SuspectAreas = 38,
        Completed = 999
    }
}
