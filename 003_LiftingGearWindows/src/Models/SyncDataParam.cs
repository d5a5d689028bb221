/*
 * Process-wide static state for syncing. It holds the current session id, whether a sync is
 * running, whether the last one started automatically, and its status message.
 */
namespace LiftingGear_Windows.Models
{
    using System.Data.SQLite;
    using Newtonsoft.Json;
    using LiftingGear_Windows.ViewModels;
    public class SyncDataParam
    {
        public static int syncSessionId { get; set; }

        public static bool isSyncInProgress { get; set; }

        public static bool lastSyncWasAutomatic { get; set; }

        public static string lastSyncStatusMessage { get; set; }
    }
}
