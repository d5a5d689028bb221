/*
 * Holds per-entity sync outcomes and two ways to keep them. SyncResult entries are appended to a
 * JSON array in the file at Globals.SyncLogFilePath, and that file can be read back, overwritten
 * or cleared. SaveError instead writes one error row to a SyncResult table in the local SQLite
 * database, creating the table on first use. SyncResponseWrapper holds a list of results under
 * Message, and SyncSession records the progress of one sync run.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

using System.IO;
using Newtonsoft.Json;
using LiftingGear_Windows.Classes;


namespace LiftingGear_Windows.Models
{
    public class SyncResponseWrapper
    {
        public List<SyncResult> Message { get; set; }
    }
    public class SyncResult
    {
        public string SyncId { get; set; }
        public int AutoNumber { get; set; }
        public string EntityId { get; set; }
        public string PictureId { get; set; }
        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }
        public string EntityName { get; set; }
        public string ImagePath { get; set; }
        public string ImageThumbnailPath { get; set; }
        /// <summary>
        /// Reads, modifies and rewrites the whole file: the stored list is loaded, this entry
        /// appended and the full array written back, so each call costs more as the log grows.
        /// Returns 1. A write failure throws to the caller, while read failures are absorbed by
        /// GetAll.
        /// </summary>
        public int Save()
        {
            var logs = GetAll();

            logs.Add(this);

            var json = JsonConvert.SerializeObject(logs);

            File.WriteAllText(Globals.SyncLogFilePath, json);
            return 1;
        }
        /// <summary>
        /// Returns the number of rows inserted, 1 on success. Any exception from opening the
        /// connection onward is logged through CommonMethods.LogError, and the method then returns
        /// 0.
        /// </summary>
        public int SaveError()
        {
            string sql = @"INSERT INTO SyncResult
                    (SyncDate, SyncId, EntityName, EntityId, ErrorMessage)
                    VALUES
                    (@SyncDate, @SyncId, @EntityName, @EntityId, @ErrorMessage)";

            int result = 0;
            using (SQLiteConnection conn = Classes.Connections.GetSqliteConnection())
            {
                try
                {
                    conn.Open();

                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        // sqlite_master lists the database's tables, so a count of 0 means the
                        // table must be created before the insert.
                        cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='SyncResult'";
                        int exists = Convert.ToInt32(cmd.ExecuteScalar());

                        if (exists <= 0)
                        {
                            using (SQLiteCommand createCmd = new SQLiteCommand(conn))
                            {
                                createCmd.CommandText = @"CREATE TABLE SyncResult (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            SyncDate DATETIME NOT NULL,
                            SyncId NVARCHAR,
                            EntityName NVARCHAR,
                            EntityId NVARCHAR,
                            ErrorMessage NVARCHAR
                        )";
                                createCmd.ExecuteNonQuery();
                            }
                        }
                    }

                    using (SQLiteTransaction tran = conn.BeginTransaction())
                    {
                        using (SQLiteCommand command = new SQLiteCommand(sql, conn, tran))
                        {
                            // SyncDate is the local time of this call.
                            command.Parameters.AddWithValue("@SyncDate", DateTime.Now);
                            command.Parameters.AddWithValue("@SyncId", this.SyncId);
                            command.Parameters.AddWithValue("@EntityName", this.EntityName);
                            command.Parameters.AddWithValue("@EntityId", EntityId);
                            command.Parameters.AddWithValue("@ErrorMessage", this.ErrorMessage);

                            result = command.ExecuteNonQuery();
                            tran.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "SyncResult.SaveError()", false);
                }
            }
            return result;
        }
        /// <summary>
        /// Replaces the file contents with the given list; entries already stored are not merged
        /// in.
        /// </summary>
        public void SaveAll(List<SyncResult> logs)
        {
            var json = JsonConvert.SerializeObject(logs);

            File.WriteAllText(Globals.SyncLogFilePath, json);
        }
        /// <summary>
        /// Returns an empty list when the file is missing or unreadable, when the JSON does not
        /// parse, or when the file is empty, as after ClearAll.
        /// </summary>
        public List<SyncResult> GetAll()
        {
            try
            {
              

                var logs = new List<SyncResult>();

                string json = File.ReadAllText(Globals.SyncLogFilePath);

                if (!string.IsNullOrEmpty(json))
                    logs = JsonConvert.DeserializeObject<List<SyncResult>>(json);

                return logs;
            }
            catch (Exception)
            {
                return new List<SyncResult>();
            }
        }
        /// <summary>
        /// Leaves an empty file, which GetAll reads as an empty list. Returns true unless the write
        /// throws.
        /// </summary>
        public bool ClearAll()
        {
            File.WriteAllText(Globals.SyncLogFilePath, "");
            return true;
        }
    }
    /// <summary>
    /// Progress record for one sync run, tracked by step index and by processed versus total record
    /// counts.
    /// </summary>
    public class SyncSession
    {
        public int Id { get; set; }
        public string Status { get; set; }
        public string CurrentStage { get; set; }
        public int CurrentStepIndex { get; set; }
        public int LastCompletedStepIndex { get; set; }
        public int TotalRecords { get; set; }
        public int ProcessedRecords { get; set; }
        public string StartedOn { get; set; }
        public string UpdatedOn { get; set; }
        public string CompletedOn { get; set; }
        public string ErrorMessage { get; set; }
    }
}
