/*
 * Records each fetch run as a row in the FetchSession table, as SyncSessionDAL does for sync runs:
 * StartSession inserts it as InProgress, UpdateStep and MarkStepCompleted move its step indexes
 * (FetchStep values), UpdateStage its stage text and inspection-item pages, and CompleteSession,
 * FailSession or CancelSession close it. A Failed or Cancelled row, or an InProgress one left by a
 * run that stopped, is what GetLatestIncomplete offers for resume. The update methods do nothing,
 * returning 0, for ids of 0 or less.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LiftingGear_Windows.Models;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class FetchSessionDAL
    {
        const string TABLE_NAME = "FetchSession";

        public void EnsureTable()
        {
            SQLiteHelper.ExecuteQuery(@"
                CREATE TABLE IF NOT EXISTS FetchSession
                (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    ClientId INTEGER, RigId INTEGER, JobNo INTEGER,
                    Status TEXT, CurrentStage TEXT,
                    CurrentPage INTEGER, TotalPages INTEGER, LastSuccessfulPage INTEGER,
                    StartedOn TEXT, UpdatedOn TEXT, CompletedOn TEXT, ErrorMessage TEXT,
                    IsResumeSupported INTEGER, CurrentStepIndex INTEGER, LastCompletedStepIndex INTEGER,
                    SyncId TEXT, IsUpdated INTEGER DEFAULT 0, IsDeleted INTEGER DEFAULT 0
                );");
        }

        public int StartSession(int clientId, int rigId, int jobNo, string currentStage)
        {
            EnsureTable();
            string timestamp = Now();
            return SQLiteHelper.ExecuteQuery(@"
                INSERT INTO FetchSession (ClientId, RigId, JobNo, Status, CurrentStage, CurrentPage, TotalPages, LastSuccessfulPage,
                    StartedOn, UpdatedOn, IsResumeSupported, CurrentStepIndex, LastCompletedStepIndex)
                VALUES (@ClientId, @RigId, @JobNo, 'InProgress', @CurrentStage, 0, 0, 0, @Now, @Now, 1, 0, 0);", true, false,
                new List<SQLiteParameter>
                {
                    new SQLiteParameter("@ClientId", clientId),
                    new SQLiteParameter("@RigId", rigId),
                    new SQLiteParameter("@JobNo", jobNo),
                    new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Starting fetch" : currentStage),
                    new SQLiteParameter("@Now", timestamp)
                });
        }

        /// <summary>
        /// The newest session of this client, rig and job, when it did not complete; null when it
        /// did or there is none, so an older unfinished run behind a completed one is not offered.
        /// </summary>
        public FetchSession GetLatestIncomplete(int clientId, int rigId, int jobNo)
        {
            EnsureTable();
            FetchSession latest = SQLite.GetAll2<FetchSession>(
                "SELECT * FROM FetchSession WHERE ClientId = @clientId AND RigId = @rigId AND JobNo = @jobNo ORDER BY Id DESC LIMIT 1",
                new { clientId, rigId, jobNo }).FirstOrDefault();
            return latest != null && latest.IsIncomplete ? latest : null;
        }

        /// <summary>
        /// Reopens the session at the given step; pages are kept for an inspection-items resume.
        /// </summary>
        public int ResumeFromStep(int sessionId, FetchStep step, string currentStage)
        {
            return Update(sessionId, "Status = 'InProgress', CurrentStage = @Stage, CurrentStepIndex = @Step, ErrorMessage = NULL, CompletedOn = NULL",
                new SQLiteParameter("@Stage", currentStage ?? string.Empty), new SQLiteParameter("@Step", (int)step));
        }

        public int UpdateStage(int sessionId, string currentStage, int currentPage, int totalPages, int lastSuccessfulPage, string errorMessage)
        {
            return Update(sessionId, "Status = 'InProgress', CurrentStage = @Stage, CurrentPage = @Page, TotalPages = @Total, LastSuccessfulPage = @Last, ErrorMessage = @Error",
                new SQLiteParameter("@Stage", currentStage ?? string.Empty), new SQLiteParameter("@Page", currentPage),
                new SQLiteParameter("@Total", totalPages), new SQLiteParameter("@Last", lastSuccessfulPage),
                new SQLiteParameter("@Error", (object)errorMessage ?? DBNull.Value));
        }

        public int UpdateStep(int sessionId, FetchStep step, string currentStage, int currentPage, int totalPages, int lastSuccessfulPage)
        {
            return Update(sessionId, "Status = 'InProgress', CurrentStage = @Stage, CurrentStepIndex = @Step, CurrentPage = @Page, TotalPages = @Total, LastSuccessfulPage = @Last, ErrorMessage = NULL",
                new SQLiteParameter("@Stage", currentStage ?? string.Empty), new SQLiteParameter("@Step", (int)step),
                new SQLiteParameter("@Page", currentPage), new SQLiteParameter("@Total", totalPages), new SQLiteParameter("@Last", lastSuccessfulPage));
        }

        /// <summary>
        /// With LastCompletedStepIndex equal to CurrentStepIndex, a resume moves on to the next step
        /// (FetchStepHelper.GetResumeStepIndex).
        /// </summary>
        public int MarkStepCompleted(int sessionId, FetchStep step, string currentStage)
        {
            return Update(sessionId, "CurrentStage = @Stage, LastCompletedStepIndex = @Step",
                new SQLiteParameter("@Stage", currentStage ?? string.Empty), new SQLiteParameter("@Step", (int)step));
        }

        public int CompleteSession(int sessionId)
        {
            return Update(sessionId, "Status = 'Completed', CurrentStage = 'Fetch completed', CurrentStepIndex = 999, LastCompletedStepIndex = 999, CompletedOn = @Now, ErrorMessage = NULL",
                new SQLiteParameter("@Now", Now()));
        }

        public int FailSession(int sessionId, string currentStage, string errorMessage)
        {
            return Close(sessionId, "Failed", currentStage, string.IsNullOrWhiteSpace(errorMessage) ? "Fetch failed." : errorMessage);
        }

        public int CancelSession(int sessionId, string currentStage, string message)
        {
            return Close(sessionId, "Cancelled", currentStage, message);
        }

        /// <summary>
        /// Step indexes and pages are kept, so they still show where the run stopped.
        /// </summary>
        private int Close(int sessionId, string status, string currentStage, string message)
        {
            return Update(sessionId, "Status = @Status, CurrentStage = @Stage, ErrorMessage = @Error",
                new SQLiteParameter("@Status", status), new SQLiteParameter("@Stage", currentStage ?? string.Empty),
                new SQLiteParameter("@Error", (object)message ?? DBNull.Value));
        }

        private int Update(int sessionId, string set, params SQLiteParameter[] parameters)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();
            var args = new List<SQLiteParameter>(parameters) { new SQLiteParameter("@Id", sessionId), new SQLiteParameter("@UpdatedOn", Now()) };
            return SQLiteHelper.ExecuteQuery("UPDATE " + TABLE_NAME + " SET " + set + ", UpdatedOn = @UpdatedOn WHERE Id = @Id;", false, false, args);
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
