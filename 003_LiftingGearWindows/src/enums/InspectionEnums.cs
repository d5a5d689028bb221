namespace LiftingGear_Windows.enums
{
    /// <summary>
    /// Inspection categories by their category id, as the item editor's tab switch reads them.
    /// </summary>
    public enum ProcessCategory
    {
        TestVisual = 1,
        MPI = 2,
        DyePenetrant = 3,
        Visual = 4,
        EddyCurrents = 5,
        GearBox = 6,
        Quarantine = 7,
        Rejected = 8,
        UltrasonicFlawDetection = 1050
    }

    /// <summary>
    /// Tab values that have no category of their own. No category id uses -1.
    /// </summary>
    public enum AsNewTestCategory
    {
        HiddenFlawDetection = -1
    }

    public enum WorkMode
    {
    }
}
