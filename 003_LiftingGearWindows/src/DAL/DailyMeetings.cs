/*
 * Stores suspect-area records in the local SQLite table named by TABLE_NAME, and moves them to and
 * from a remote API. Local writes fill in a missing SyncId, and on single-record saves also the
 * audit fields, before calling the SQLite wrapper. Sync posts records to the server and handles
 * each returned SyncResult. For each success it drops the stored result and rewrites the local key
 * from the temporary SyncId to the server's EntityId, both in this table and in ItemMaster. Most
 * methods log and swallow exceptions, returning 0, an empty list or a default response; Clear and
 * Delete do not catch.
 */
using ApiManager.Response;
using System;
using System.Linq;
using System.Data.SQLite;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using System.Collections.Generic;
using DORVERIX.Entities;
using ApiManager.Requests;
using Newtonsoft.Json;
using LiftingGear_Windows.Models;
using RestSharp;

namespace LiftingGear_Windows.DAL
{
    public class DailyMeetings
    {
        /// <summary>
        /// Table name passed to every table-taking SQLite call here; Delete at 85 passes only a
        /// model.
        /// </summary>
        private const string TABLE_NAME = "DailyMeetings";
        public int BulkInsertUpdate(List<DailyMeetingModel> list)
        {

            int rowsaffected = 0;
            try
            {
                foreach (var model in list)
                {
                    // A missing SyncId is filled from DailyMeetingId so each row carries a sync
                    // key, e.g. DailyMeetingId 42 with a null SyncId gets "42"; an existing SyncId
                    // is kept.
                    model.SyncId = model.SyncId != null ? model.SyncId : model.DailyMeetingId.ToString();
                }

                // The count comes from BulkInsert; if anything throws, the error is logged and 0
                // is returned.
                rowsaffected = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.BulkInsertUpdate()");
            }
            return rowsaffected;

        }

        public int InsertUpdate(SuspectAreaModel model)
        {
            int rowsaffected = 0;
            try
            {
                // Only an unset ModifiedBy falls back to the logged-in user; ModifiedOn is always
                // overwritten.
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // The fallback uses the Id the model arrives with; it is not recomputed after
                // Insert assigns a new Id at 66.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                var isalreadyExists = SQLite.Exists(TABLE_NAME, model.Id);
                // Only a positive Id already present in the table is treated as an existing row;
                // anything else goes to insert.
                if (model.Id > 0 && isalreadyExists)
                {
                    // An update counts as one row whenever Update returns non-null.
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        rowsaffected++;
                }
                else
                {
                    // Creation fields are set only on the insert path.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // The returned key is written back into model.Id so the caller sees it; a
                    // result of 0 or less adds nothing to the count.
                    var result = SQLite.Insert(TABLE_NAME, model, true);
                    model.Id = result;
                    rowsaffected = result > 0 ? rowsaffected + 1 : rowsaffected;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.InsertUpdate()");
            }
            return rowsaffected;
        }

        public int Clear()
        {
            // Returns ClearTable's result with no try/catch, so exceptions reach the caller.
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Deletes using a model that carries only the Id, with no try/catch.
            var res = SQLite.Delete(new SuspectAreaModel() { Id = id });
            return res;
        }

        public List<SuspectAreaModel> Get(SuspectAreaModel model = null)
        {
            List<SuspectAreaModel> list = new List<SuspectAreaModel>();
            try
            {
                // A null filter is passed straight to GetAll; on an exception the empty list from
                // 91 is returned.
                list = SQLite.GetAll<SuspectAreaModel>(TABLE_NAME, model);

            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.Get()");
            }
            return list;
        }

        public SuspectAreaListResponse Fetch(
            int pagenumber = 1,
            int maxrecords = 10000)
        {
            // If the API call fails or throws, the caller gets this response with an empty list
            // instead of null.
            SuspectAreaListResponse res = new SuspectAreaListResponse()
            {
                suspectAreaList = new List<SuspectAreaModel>()
            };
            try
            {
                var parameters = new Dictionary<string, object>();
                // Only maxrecords is sent as a parameter.
                parameters.Add("maxrecords", maxrecords);
                var result = ApiHelper.Execute<SuspectAreaListResponse>("api/SuspectArea/getSuspectAreas", parameters: parameters);
                if (result.Success)
                {
                    res = result;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.Fetch()");
            }
            return res;
        }

        public int Sync(List<SuspectAreaRequestModel> list)
        {
            int successcount = 0;
            try
            {
                var dict = new Dictionary<string, List<SuspectAreaRequestModel>>();
                // The server expects the records wrapped under the key "suspectAreaList".
                dict.Add("suspectAreaList", list);
                string postbody = JsonConvert.SerializeObject(dict);
                var result = ApiHelper.Execute<List<SyncResult>>("api/SuspectArea/saveSuspectArea", Method.POST, postbody);
                // A null result makes this loop throw, which the catch turns into 0.
                foreach (var item in result)
                {
                    // Failed items are saved for a later retry and are not counted.
                    if (item.ErrorOccured) { item.Save(); continue; }
                    successcount++;
                    // Stored results are reloaded and rewritten once per successful item.
                    var dispatchSyncModel = new SyncResult().GetAll();
                    // Rewrites the stored results without the entry of this entity whose
                    // SyncId matches this item's.
                    dispatchSyncModel = dispatchSyncModel.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                    new SyncResult().SaveAll(dispatchSyncModel);
                    // Replaces the temporary SyncId in SusAreaId with the server's EntityId.
                    SQLite.UpdateSyncResult(TABLE_NAME, "SusAreaId", item.EntityId, item.SyncId);

                    // ItemMaster rows still pointing at the SyncId are repointed to the server id,
                    // so item references survive the key change.
                    var query = "UPDATE ItemMaster SET SusAreaId = @entityId WHERE SusAreaId = @syncId";
                    var args = new List<SQLiteParameter>();
                    args.Add(new SQLiteParameter("@entityId", item.EntityId));
                    args.Add(new SQLiteParameter("@syncId", item.SyncId));
                    SQLiteHelper.ExecuteQuery(query, isnonquery: true, args: args);
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.Sync()");
                // Any exception resets the count to 0, even though earlier items' local updates
                // have already been applied.
                successcount = 0;
            }
            return successcount;
        }
    }
}
