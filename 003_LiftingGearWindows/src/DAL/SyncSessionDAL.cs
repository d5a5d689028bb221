/*
 * Records each sync run as a row in the SyncSession table: StartSession inserts it as InProgress,
 * UpdateStage and CompleteStep move its stage, step indexes and record counts along, and
 * CompleteSession or FailSession close it. Every public method first runs EnsureTable, which
 * creates the table if needed and adds any missing columns, so the schema is checked on each call.
 * The update methods take the session id and do nothing, returning 0, for ids of 0 or less.
 * Timestamps are local time as yyyy-MM-dd HH:mm:ss text, which sorts in time order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using LiftingGear_Windows.Classes;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    internal class SyncSessionDAL
    {
        /// <summary>
        /// Can run any number of times: each statement creates or changes only what is missing.
        /// </summary>
        public void EnsureTable()
        {
            string createSql = @"
                CREATE TABLE IF NOT EXISTS SyncSession
                (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    Status TEXT NOT NULL,
                    CurrentStage TEXT NULL,
                    CurrentStepIndex INTEGER NOT NULL DEFAULT 0,
                    LastCompletedStepIndex INTEGER NOT NULL DEFAULT 0,
                    TotalRecords INTEGER NOT NULL DEFAULT 0,
                    ProcessedRecords INTEGER NOT NULL DEFAULT 0,
                    StartedOn TEXT NOT NULL,
                    UpdatedOn TEXT NOT NULL,
                    CompletedOn TEXT NULL,
                    ErrorMessage TEXT NULL
                );";

            // CREATE TABLE IF NOT EXISTS leaves an existing table as it is, even one lacking
            // columns, which is why each column is then checked on its own.
            SQLiteHelper.ExecuteQuery(createSql);

            EnsureColumnExists("CurrentStage", "TEXT NULL");
            EnsureColumnExists("CurrentStepIndex", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("LastCompletedStepIndex", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("TotalRecords", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("ProcessedRecords", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("CompletedOn", "TEXT NULL");
            EnsureColumnExists("ErrorMessage", "TEXT NULL");

            // Replaces any NULL counter or step index with 0 so stored values match their NOT NULL
            // DEFAULT 0 definitions.
            SQLiteHelper.ExecuteQuery(@"
                UPDATE SyncSession
                SET
                    CurrentStepIndex = IFNULL(CurrentStepIndex, 0),
                    LastCompletedStepIndex = IFNULL(LastCompletedStepIndex, 0),
                    TotalRecords = IFNULL(TotalRecords, 0),
                    ProcessedRecords = IFNULL(ProcessedRecords, 0)
                WHERE CurrentStepIndex IS NULL
                    OR LastCompletedStepIndex IS NULL
                    OR TotalRecords IS NULL
                    OR ProcessedRecords IS NULL;");
        }

        public int StartSession(string currentStage)
        {
            EnsureTable();

            // Start and update share one timestamp, so a new row has StartedOn equal to UpdatedOn.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Starting sync" : currentStage),
                new SQLiteParameter("@StartedOn", timestamp),
                new SQLiteParameter("@UpdatedOn", timestamp)
            };

            string sql = @"
                INSERT INTO SyncSession
                (
                    Status,
                    CurrentStage,
                    CurrentStepIndex,
                    LastCompletedStepIndex,
                    TotalRecords,
                    ProcessedRecords,
                    StartedOn,
                    UpdatedOn
                )
                VALUES
                (
                    @Status,
                    @CurrentStage,
                    0,
                    0,
                    0,
                    0,
                    @StartedOn,
                    @UpdatedOn
                );";

            // The second flag differs from the update methods; whatever ExecuteQuery returns with
            // it is passed back to the caller as is.
            return SQLiteHelper.ExecuteQuery(sql, true, false, parameters);
        }

        public int UpdateStage(int sessionId, string currentStage, int currentStepIndex, int totalRecords = 0, int processedRecords = 0, string errorMessage = null)
        {
            // Ids of 0 or less are refused before any database work, including the schema check.
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            // Always sets Status back to InProgress and replaces ErrorMessage, clearing it when
            // errorMessage is null; LastCompletedStepIndex, StartedOn and CompletedOn are left
            // alone.
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? string.Empty : currentStage),
                new SQLiteParameter("@CurrentStepIndex", currentStepIndex),
                new SQLiteParameter("@TotalRecords", totalRecords),
                new SQLiteParameter("@ProcessedRecords", processedRecords),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@ErrorMessage", (object)errorMessage ?? DBNull.Value)
            };

            // The IFNULL wrappers change nothing for these int parameters, which are never null;
            // counts default to 0, so omitting them resets the stored totals.
            string sql = @"
                UPDATE SyncSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentStepIndex = IFNULL(@CurrentStepIndex, 0),
                    TotalRecords = IFNULL(@TotalRecords, 0),
                    ProcessedRecords = IFNULL(@ProcessedRecords, 0),
                    UpdatedOn = @UpdatedOn,
                    ErrorMessage = @ErrorMessage
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(sql, false, false, parameters);
        }

        public int CompleteStep(int sessionId, string currentStage, int completedStepIndex, int totalRecords = 0, int processedRecords = 0)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? string.Empty : currentStage),
                new SQLiteParameter("@CompletedStepIndex", completedStepIndex),
                new SQLiteParameter("@TotalRecords", totalRecords),
                new SQLiteParameter("@ProcessedRecords", processedRecords),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            };

            // Moves LastCompletedStepIndex and the counts and clears any error, but leaves Status
            // and CurrentStepIndex as UpdateStage set them.
            string sql = @"
                UPDATE SyncSession
                SET
                    CurrentStage = @CurrentStage,
                    LastCompletedStepIndex = @CompletedStepIndex,
                    TotalRecords = IFNULL(@TotalRecords, 0),
                    ProcessedRecords = IFNULL(@ProcessedRecords, 0),
                    UpdatedOn = @UpdatedOn,
                    ErrorMessage = NULL
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(sql, false, false, parameters);
        }

        public int CompleteSession(int sessionId, string message)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Both step indexes are set to 999 and CompletedOn to the same moment as UpdatedOn;
            // record counts keep their last values, and ErrorMessage is cleared.
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "Completed"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(message) ? "Sync completed" : message),
                new SQLiteParameter("@CurrentStepIndex", 999),
                new SQLiteParameter("@LastCompletedStepIndex", 999),
                new SQLiteParameter("@UpdatedOn", timestamp),
                new SQLiteParameter("@CompletedOn", timestamp)
            };

            string sql = @"
                UPDATE SyncSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentStepIndex = @CurrentStepIndex,
                    LastCompletedStepIndex = @LastCompletedStepIndex,
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = @CompletedOn,
                    ErrorMessage = NULL
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(sql, false, false, parameters);
        }

        public int FailSession(int sessionId, string currentStage, string errorMessage)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // A blank stage or message falls back to fixed text, so a failed row always has an
            // ErrorMessage.
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "Failed"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Sync failed" : currentStage),
                new SQLiteParameter("@UpdatedOn", timestamp),
                new SQLiteParameter("@CompletedOn", timestamp),
                new SQLiteParameter("@ErrorMessage", string.IsNullOrWhiteSpace(errorMessage) ? "Sync failed." : errorMessage)
            };

            // Step indexes and counts are not touched, so they still show where the run stopped;
            // CompletedOn is filled even though the run failed.
            string sql = @"
                UPDATE SyncSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = @CompletedOn,
                    ErrorMessage = @ErrorMessage
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(sql, false, false, parameters);
        }

        private void EnsureColumnExists(string columnName, string columnDefinition)
        {
            try
            {
                DataTable columns = SQLiteHelper.ExecuteTable("PRAGMA table_info(SyncSession);");
                bool exists = false;

                foreach (DataRow row in columns.Rows)
                {
                    // Names compare without regard to case, as SQLite column names do.
                    if (string.Equals(Convert.ToString(row["name"]), columnName, StringComparison.OrdinalIgnoreCase))
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    // The name and definition are joined straight into the statement, since ALTER
                    // TABLE takes no parameters; here they come only from the constants in
                    // EnsureTable.
                    SQLiteHelper.ExecuteQuery("ALTER TABLE SyncSession ADD COLUMN " + columnName + " " + columnDefinition + ";");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so EnsureTable goes on to the next column and
                // later statements may still meet the missing one.
                CommonMethods.LogError(ex.Message, "SyncSessionDAL.EnsureColumnExists");
            }
        }
    }
}
