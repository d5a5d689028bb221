using DORVERIX.Entities;
using System;
using System.IO;

namespace LiftingGear_Windows
{
    /// <summary>
    /// Process-wide settings: the data folder beside the local database, the files kept in it,
    /// the server address and the organisation of the fetched data.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Ends with a separator, since callers append names to it.
        /// </summary>
        public static string BASE_DIR { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "HeliDeckInspection") + Path.DirectorySeparatorChar;
        public static string BASE_URL { get; set; }
        public static string SettingsFilePath => BASE_DIR + "settings.json";
        public static string ErrorLogFilePath => BASE_DIR + "errorlogs.json";
        public static string SyncLogFilePath => BASE_DIR + "synclogs.json";
        public static OrganizationSettingModel CurrentOrganization { get; set; }
        public static bool IsLoadTestChecked { get; set; }

        /// <summary>
        /// Whole calendar months from one date to the other.
        /// </summary>
        public static int GetMonthsBetween(DateTime from, DateTime to)
        {
            return (to.Year - from.Year) * 12 + to.Month - from.Month;
        }
    }
}
