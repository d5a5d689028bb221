/*
 * Moves SOP records between the local SQLite table and the server. Fetch pulls a job's SOP list
 * and BulkInsertUpdate stores it. InsertUpdate saves single local edits, stamping user, times, a
 * SyncId and IsUpdated. Sync posts items and, for each item the server accepts, rewrites the
 * SyncId-based SopId in SOP and ItemMaster to the server's id, updating the shared SyncResult
 * store as it goes. Most methods log and swallow errors, returning 0, an empty list or an empty
 * response.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using Newtonsoft.Json;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Zentanor.CodeBlocks.SQLiteManager;


namespace LiftingGear_Windows.DAL
{
    public class SOPDAL
    {
        /// <summary>
        /// Used by every SQLiteManager call here; the raw SQL in GetMaxSOPID and IsSOPExists names
        /// the table itself.
        /// </summary>
        private const String TABLE_NAME = "SOP"; 
        public int BulkInsertUpdate(List<SOPModel> list)
        {
            int count = 0;
            try
            {
                foreach(SOPModel model in list)
                {
                    // Rows without a SyncId get their SopId as text, so a server record with SopId
                    // 42 is stored with SyncId "42"; existing SyncIds are kept.
                    model.SyncId = model.SyncId ?? model.SopId.ToString();
                }
                count = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                String screenName = "SOP.BulkInsertUpdate()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return count;
        }

        public int InsertUpdate(SOPModel model)
        {
            int count = 0;
            try
            {
                // Creator and modifier fall back to the logged-in user only when unset, while
                // ModifiedOn and IsUpdated = 1 are applied on every save.
                model.ModifiedById = model.ModifiedById ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // SyncId falls back to the local Id, so a new record (Id 0) with no SyncId is
                // saved with SyncId "0".
                model.SyncId = model.SyncId ?? model.Id.ToString();
                model.IsUpdated = 1;
                bool isExists = SQLite.Exists(TABLE_NAME, model.Id);
                // The choice rests on Id alone: any positive Id is updated in place, zero or
                // negative inserts a row whose new id is written back and counted only if
                // positive.
                if (model.Id > 0)
                {
                    SOPModel retModel = SQLite.Update(TABLE_NAME, model);
                    if (retModel != null)
                        count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedById = model.CreatedById ?? GetLoginParameter.UserId;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    count = (model.Id > 0) ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                String screenName = "SOP.InsertUpdate()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return count;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public List<SOPModel> Get(SOPModel model = null)
        {
            List<SOPModel> list = new List<SOPModel>();
            try
            {
                list = SQLite.GetAll<SOPModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                String screenName = "SOP.Get()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return list;
        }
        public SOPListResponse Fetch(int jobNo)
        {
            SOPListResponse response = new SOPListResponse
            {
                sopList = new List<SOPModel>()
            };
            try
            {
                //Parameters
                Dictionary<String, Object> parameters = new Dictionary<String, Object>();
                parameters.Add("jobNo", jobNo);

                SOPListResponse serverResponse = ApiHelper.Execute<SOPListResponse>("api/ItemTypes/getSOPs", RestSharp.Method.GET, "", parameters);

                // Only a successful server response replaces the default, so a thrown error and an
                // unsuccessful reply both give the caller an empty sopList.
                if (serverResponse.Success)
                {
                    response = serverResponse;
                }
            }
            catch (Exception ex)
            {
                String screenName = "SOP.Fetch()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return response;
        }

        public int Sync(List<SOPAreaRequestModel> list)
        {
            int totalSynced = 0;
            try
            {
                foreach (SOPAreaRequestModel model in list)
                {
                   
                    // Every item is sent with SopId 0; this changes the caller's own objects.
                    model.SopId = 0;
                }
                var requestData = new Dictionary<string, List<SOPAreaRequestModel>>();
                requestData.Add("SOPList", list);


                String jsonString = JsonConvert.SerializeObject(requestData);

                List<SyncResult> response = ApiHelper.Execute<List<SyncResult>>("api/sop/savesop", RestSharp.Method.POST, jsonString);
                foreach (SyncResult item in response)
                {
                    // Failed items are stored through Save and skipped, leaving their local ids
                    // unchanged and uncounted.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;

                    }
                    totalSynced++;

                    List<SyncResult> results = new SyncResult().GetAll();
                    // Keeps every stored result except this item: with stored (SOP, "7"), (SOP,
                    // "9") and (Area, "3") and item (SOP, "7"), (SOP, "9") and (Area, "3") are
                    // handed to SaveAll.
                    results = results.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();

                   
                    new SyncResult().SaveAll(results);
                    
                    //Update local records with server Ids
                    SQLite.UpdateSyncResult(TABLE_NAME, "SopId", item.EntityId, item.SyncId);

                    // Also update the ItemMaster table with the new SopId
                    String query = "UPDATE ItemMaster SET SopId = @EntityId WHERE SopId = @SyncId";
                    // After the SOP row's own SopId is rewritten, ItemMaster rows still pointing
                    // at the local SyncId follow it: SyncId "7" with EntityId 120 turns every
                    // ItemMaster SopId of 7 into 120.
                    SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@EntityId", item.EntityId),
                        new SQLiteParameter("@SyncId", item.SyncId)
                    });
                }

            }
            catch (Exception ex)
            {
                String screenName = "SOP.Sync()";
                CommonMethods.LogError(ex.Message, screenName);
                // A failure part-way returns 0 even though items handled before it have already
                // been re-keyed locally.
                totalSynced = 0;
            }
            return totalSynced;
        }

        public int GetMaxSOPID()
        {
            int maxId = 0;

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(SopId), 0) FROM SOP";

                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    try
                    {
                        conn.Open();
                        object result = cmd.ExecuteScalar(); // Fetch the maximum ID
                        // SQLite hands integers back as long, hence the text round trip; a value
                        // outside int range fails TryParse and leaves maxId at 0.
                        if (result != null && int.TryParse(result.ToString(), out int dbValue))
                        {
                            maxId = dbValue; // Assign database max ID
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors go to the console rather than the error log, and the method still
                        // returns 0.
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxId; // Return the largest ID (DB max)
        }
        public bool IsSOPExists(string sopName)
        {
            bool exists = false;

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                // Exact match on the SOP column with no lowering, unlike the suspect-area check;
                // any exception here reaches the caller.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(*) FROM SOP WHERE SOP = @SOP", conn))
                {
                    cmd.Parameters.AddWithValue("@SOP", sopName);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read() && reader.GetInt32(0) > 0)
                        {
                            exists = true;
                        }
                    }
                }
            }

            return exists;
        }


    }
}
