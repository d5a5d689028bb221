using LiftingGear_Windows;
using System.Data.SQLite;
using System.IO;
using Xunit;
using Zentanor.CodeBlocks.SQLiteManager;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LiftingGear.Tests
{
    /// <summary>
    /// A fresh local database (the DBSqlite file of App.config) and data folder for each test.
    /// </summary>
    public static class TestDb
    {
        public static void Fresh()
        {
            Globals.BASE_DIR = Path.Combine(Path.GetTempPath(), "liftinggear-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id) + Path.DirectorySeparatorChar;
            if (Directory.Exists(Globals.BASE_DIR)) Directory.Delete(Globals.BASE_DIR, true);
            Directory.CreateDirectory(Globals.BASE_DIR);
            SQLiteConnection.ClearAllPools();
            File.Delete("liftinggear-test.db");
            SQLiteHelper.Connect();
        }
    }
}
