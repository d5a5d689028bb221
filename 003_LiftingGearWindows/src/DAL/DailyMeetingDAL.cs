/*
 * Keeps the local SQLite DailyMeeting table in step with the server's daily-meeting API. Local
 * saves go through InsertUpdate or BulkInsertUpdate, which fill audit fields and a SyncId before
 * handing models to the SQLite manager. Count(true) reports rows still waiting to be uploaded.
 * Sync posts pending meetings as DailyMeetingMobileSync payloads built by ToMobileSyncRequest. For
 * each accepted result it clears the matching stored sync errors, records the server id and
 * repoints picture and work-scope rows from the local key to that id. SyncDelete and Fetch handle
 * server deletions and downloads, and failures are logged and reported through return values
 * instead of being thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;


namespace LiftingGear_Windows.DAL
{
    public class DailyMeetingDAL
    {
        /// <summary>
        /// Table name used by every SQLite manager call here; the raw DELETE in SyncDelete spells
        /// the name out itself.
        /// </summary>
        private const string TABLE_NAME = "DailyMeeting";

        /// <summary>
        /// Mutates the caller's models in place, filling only missing audit fields and SyncId, then
        /// inserts the whole list in one call. Returns the manager's result, or 0 if anything
        /// throws, including a null list, because the foreach throws inside the try.
        /// </summary>
        public int BulkInsertUpdate(List<DailyMeetingModel> list)
        {
            var result = 0;
            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                    if (!model.ModifiedOn.HasValue)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }
                    // SyncId falls back to the server key, so a downloaded meeting with
                    // DailyMeetingId 42 and no SyncId is stored with SyncId "42". IsUpdated is not
                    // set here, unlike in InsertUpdate.
                    model.SyncId = model.SyncId ?? model.DailyMeetingId.ToString();
                    if (!model.CreatedOn.HasValue)
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert<DailyMeetingModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DailyMeeting.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Always stamps ModifiedOn with the current time and sets IsUpdated to 1, so Count(true)
        /// and the next upload pick up the row. Returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(DailyMeetingModel model)
        {
            var result = 0;
            try
            {

                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // If DailyMeetingId is still 0, SyncId becomes "0", which ToMobileSyncRequest
                // treats as unset and replaces with the local key.
                model.SyncId = model.SyncId ?? model.DailyMeetingId.ToString();
                model.IsUpdated = 1;
                var objExists = SQLite.Exists(TABLE_NAME, model.LocalDailyMeetingId);
                // A positive local key means the row exists and is updated in place; otherwise the
                // row is inserted and CreatedOn/CreatedBy are filled first.
                if (model.LocalDailyMeetingId > 0)
                {
                    var res = SQLite.Update<DailyMeetingModel>(TABLE_NAME, model);
                    // The update counts as a success only when the manager returns a non-null
                    // result.
                    if (res != null) result++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    // The key returned by the insert is written back onto the caller's model; a
                    // non-positive key leaves result at 0.
                    model.LocalDailyMeetingId = SQLite.Insert<DailyMeetingModel>(TABLE_NAME, model, true);
                    result = (model.LocalDailyMeetingId > 0) ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DailyMeeting.InserUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            // Empties the whole local table, whether or not rows have been synced.
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Local delete by LocalDailyMeetingId only; nothing is sent to the server.
            var result = SQLite.Delete(TABLE_NAME, "LocalDailyMeetingId", id.ToString());
            return result;
        }

        /// <summary>
        /// Posts the deleted items under the key "Ids". A failed result is stored as a sync error.
        /// A successful result clears any matching stored error and deletes the local row by its
        /// server id. Returns the success count, or -1 on an exception, and rows deleted before the
        /// exception stay deleted.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int result = 0;
            try
            {

                var request = new Dictionary<string, object>();
                request.Add("Ids", list);
                var postData = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var apiResponse = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/deleteDailyMeetings", RestSharp.Method.POST, postData);
                foreach (var item in apiResponse)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        result++;

                        //delete syncerrors
                        var errs = new SyncResult().GetAll();
                        // Keeps every error that differs in SyncId or in EntityName, so only an
                        // exact match on both is dropped before the list is saved back.
                        errs = errs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(errs);

                        var syncCommand = "DELETE FROM  DailyMeeting where DailyMeetingId = @EntityId;";
                        var rows = SQLiteHelper.ExecuteQuery(syncCommand, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId) });
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "DailyMeeting.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Requests up to maxRecords meetings for job jobNo. The server response is returned only
        /// when it reports Success. Otherwise, or after an exception, the caller gets a response
        /// whose DailyMeetingList is empty but not null.
        /// </summary>
        public DailyMeetingResponse Fetch(int jobNo = 0, int pageNumber = 1, int maxRecords = 10000, DateTime? lastSyned = null, string orderBy = "CreatedOn", string sortMethod = "DESC")
        {
            var result = new DailyMeetingResponse()
            {
                DailyMeetingList = new List<DailyMeetingModel>()
            };
            try
            {
                var request = new Dictionary<string, object>();
                request.Add("maxrecords", maxRecords);
                request.Add("JobId", jobNo);
                var apiResponse = ApiHelper.Execute2<DailyMeetingResponse>("api/dailyMeeting/getDailyMeetings", RestSharp.Method.GET, "", request);
                if (apiResponse.Success)
                {
                    result = apiResponse;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DailyMeeting.GetUnSync()");
            }
            return result;
        }

        /// <summary>
        /// model serves as the filter for GetAllDM, and matches come back ordered by DailyMeetingId
        /// ascending. On an exception this returns null, not an empty list, so callers must check.
        /// </summary>
        public List<DailyMeetingModel> Get(DailyMeetingModel model)
        {
            List<DailyMeetingModel> result;

            try
            {
                result = new List<DailyMeetingModel>();
                result = SQLite.GetAllDM<DailyMeetingModel>(TABLE_NAME, model);
                return result.OrderBy(x => x.DailyMeetingId).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DailyMeeting.Get(model)");
                result = null;
            }
            return result;

        }

        /// <summary>
        /// With unSync, counts only rows that have no SyncId or are flagged updated or deleted.
        /// Returns 0 when the query yields null or fails.
        /// </summary>
        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM " + TABLE_NAME;
                if (unSync) sql = "SELECT COUNT(*) FROM " + TABLE_NAME + " WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var output = SQLite.RunQuery(sql, true);
                if (output != null) result = Convert.ToInt32(output);
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "DailyMeeting.Get()");
            }
            return result;
        }

        /// <summary>
        /// Uploads meetings in a single request and handles each result as SyncDelete does, then
        /// records the server id and relinks child rows. Returns the success count, or -1 on an
        /// exception.
        /// </summary>
        public int Sync(List<DailyMeetingModel> list)
        {
            int result = 0;
            try
            {
                // A null list is treated as empty and null entries are skipped, so the request can
                // hold fewer items than the caller passed.
                var dailyMeetingMobileSyncRequests = (list ?? new List<DailyMeetingModel>())
                    .Where(x => x != null)
                    .Select(ToMobileSyncRequest)
                    .ToList();

                var request = new Dictionary<string, List<DailyMeetingMobileSync>>();
                request.Add("DailyMeetingList", dailyMeetingMobileSyncRequests);
                var postData = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                var apiResponse = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/saveDailyMeetings", RestSharp.Method.POST, postData);
                foreach (var item in apiResponse)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        result++;

                        //delete syncerrors
                        var errs = new SyncResult().GetAll();
                        errs = errs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(errs);

                        // Writes the result's EntityId into the DailyMeetingId column of the row
                        // matched by the result's SyncId.
                        SQLite.UpdateSyncResult(TABLE_NAME, "DailyMeetingId", item.EntityId, item.SyncId);
                        // Children are relinked only when the result's SyncId equals the local key
                        // of a sent meeting whose SyncId was blank, "0" or already that value.
                        // Example: local key 7 with SyncId "0" is sent as "7"; a result with
                        // SyncId "7" and EntityId 310 moves children with LocalDailyMeetingId 7 to
                        // DailyMeetingId 310. A meeting with SyncId "42" and local key 7 does not
                        // match and is skipped.
                        var sentLocalKey = (list ?? new List<DailyMeetingModel>()).Any(x => x != null && (string.IsNullOrWhiteSpace(x.SyncId) || x.SyncId == "0" || x.SyncId == item.SyncId) && x.LocalDailyMeetingId.ToString() == item.SyncId);
                        if (!sentLocalKey)
                            continue;
                        // Pictures and work-scope rows both keep the local meeting key, which is
                        // used here to attach the server id.
                        var strQuery = "Update Daily_Meeting_Pictures Set DailyMeetingId = @EntityId where LocalDailyMeetingId = @SyncId";
                        SQLiteHelper.ExecuteQuery(strQuery, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });

                        strQuery = "Update DailyWrokScope Set DailyMeetingId = @EntityId where LocalDailyMeetingId = @SyncId";
                        SQLiteHelper.ExecuteQuery(strQuery, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = ex.Message;
                CommonMethods.LogError(exceptionMessage, "DailyMeeting.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Copies only the fields the server receives. A blank or "0" SyncId is replaced by a
        /// positive local key so results can be matched back in Sync. A non-positive JobId falls
        /// back to FetchDataParam.jobNo.
        /// </summary>
        private static DailyMeetingMobileSync ToMobileSyncRequest(DailyMeetingModel model)
        {
            var syncId = model.SyncId;
            if (string.IsNullOrWhiteSpace(syncId) || syncId == "0")
                syncId = model.LocalDailyMeetingId > 0 ? model.LocalDailyMeetingId.ToString() : syncId;

            var syncJobId = model.JobId > 0 ? model.JobId : FetchDataParam.jobNo;

            return new DailyMeetingMobileSync
            {
                DailyMeetingId = model.DailyMeetingId,
                JobId = syncJobId,
                MeetingDate = model.MeetingDate,
                Activity = model.Activity,
                Description = model.Description,
                CreatedBy = model.CreatedBy,
                ModifiedBy = model.ModifiedBy,
                SyncId = syncId
            };
        }

        /// <summary>
        /// Json.NET serializes these property names as JSON keys, so renaming a property changes
        /// the request body.
        /// </summary>
        private class DailyMeetingMobileSync
        {
            public int DailyMeetingId { get; set; }
            public int JobId { get; set; }
            public DateTime? MeetingDate { get; set; }
            public string Activity { get; set; }
            public string Description { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncId { get; set; }
        }
    }    
}
