namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Result of the last version check, read by the main window's version warning and the
    /// "What's New" link.
    /// </summary>
    public static class VersionCheckInfo
    {
        public static bool IsLatest { get; set; }
        public static string LatestVersion { get; set; }
        public static string ErrorMessage { get; set; }
    }
}
