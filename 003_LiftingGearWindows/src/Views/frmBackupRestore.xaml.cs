/*
 * Copies the SQLite database file named by the program's connection string to a file the user
 * picks (backup), or a picked file over it (restore); both buttons end in Copy, which overwrites
 * the target and then shows the done message, or hands any exception to CommonMethods.LogError.
 */
using LiftingGear_Windows.Classes;
using Microsoft.Win32;
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Copies the local database file out to a chosen file, and a chosen copy back over it.
    /// </summary>
    public partial class frmBackupRestore : Window
    {
        public frmBackupRestore()
        {
            InitializeComponent();
        }

        private static string DatabasePath()
        {
            return new SQLiteConnectionStringBuilder(Connections.GetSqliteConnection().ConnectionString).DataSource;
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            // The suggested name is stamped to the minute, so two backups in one minute suggest
            // the same name.
            var dialog = new SaveFileDialog { FileName = "LiftingGear_" + DateTime.Now.ToString("yyyyMMdd_HHmm") + ".db", Filter = "Database|*.db" };
            // ShowDialog gives null or false on cancel, so nothing is copied.
            if (dialog.ShowDialog() != true) return;
            Copy(DatabasePath(), dialog.FileName, "Backup saved.");
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Database|*.db" };
            if (dialog.ShowDialog() != true) return;
            Copy(dialog.FileName, DatabasePath(), "Database restored.");
        }

        private void Copy(string from, string to, string doneMessage)
        {
            try
            {
                // Pooled connections could still hold the database file open while it is copied.
                SQLiteConnection.ClearAllPools();
                File.Copy(from, to, true);
                new frmMessageBox { BoxTitle = "Backup / Restore", Message = doneMessage }.ShowDialog();
            }
            catch (Exception ex)
            {
                // On failure the done message is skipped.
                CommonMethods.LogError(ex.Message, "frmBackupRestore.Copy", true);
            }
        }
    }
}
