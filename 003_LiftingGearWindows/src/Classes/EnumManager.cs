namespace LiftingGear_Windows.Classes
{
    public class EnumManager
    {
        /// <summary>
        /// Category ids whose keyword search adds its own columns. They count from 1, so 1 is the
        /// test and visual category, 2 MPI and 3 dye pen.
        /// </summary>
        public enum InspectionCategories
        {
            Slings = 1, Shackles, WireRopes, Swings, CrossBar, Magnets, SlingAssembly, SlingAndShackleAssembly,
            IronRopeTagLine, FibreRopeTagLine, BasketSling, Crane, WebingTagLine, AirTest, DockChain, CargoChain
        }
    }

    /// <summary>
    /// Category ids of the item editor's forms; NONE is the generic form.
    /// </summary>
    public enum FormCategories
    {
        NONE = 0,
        TEST_VISUAL_CATEGORY = 1,
        MPI_CATEGORY = 2,
        DYE_PEN_TEST_CATEGORY = 3,
        VISUAL_CATEGORY = 4,
        EDDY_CURRENT_CATEGORY = 5,
        INSPECTION_FORM_CATEGORY = 6,
        QUARANTINE_CATEGORY = 7,
        REJECTED_CATEGORY = 8,
        ULTRA_SONIC_TEST_CATEGORY = 1050
    }

    /// <summary>
    /// Local table names, written as the tables are named.
    /// </summary>
    public enum EnumTables
    {
        Corrective_Actions_Pictures
    }
}
