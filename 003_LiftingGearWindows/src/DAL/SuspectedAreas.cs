/*
 * Keeps suspect areas in the local SuspectArea table in step with the server. Fetch pulls the
 * list, BulkInsertUpdate stores it, InsertUpdate and Delete handle local edits, and Sync posts
 * changed areas, then rewrites the local SyncId-based SusAreaId in SuspectArea and ItemMaster to
 * the server's id for each accepted item. Most methods log errors and return 0 or an empty result;
 * CheckIfSuspectAreasExists lets them through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using Newtonsoft.Json;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class SuspectedAreas
    {
        private const String TABLE_NAME = "SuspectArea"; 
        public int BulkInsertUpdate(List<SuspectAreaModel> list)
        {
            int count = 0;
            try
            {
                foreach(SuspectAreaModel model in list)
                {
                    // Unlike the SOP bulk load, the SyncId default comes from Id: an area with Id
                    // 5 and no SyncId gets "5".
                    model.SyncId = model.SyncId ?? model.Id.ToString();
                }
                count = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                String screenName = "SuspectArea.BulkInsertUpdate()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return count;
        }

        public int InsertUpdate(SuspectAreaModel model)
        {
            int count = 0;
            try
            {
                // Fallbacks fill only unset users and SyncId, while ModifiedOn and IsUpdated = 1
                // are set on every call, insert or update.
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId ?? model.Id.ToString();
                model.IsUpdated = 1;
                bool isExists = SQLite.Exists(TABLE_NAME, model.Id);
                // A positive Id updates in place; otherwise a row is inserted, its new id written
                // back to the model, and counted only if positive.
                if (model.Id > 0)
                {
                    SuspectAreaModel retModel = SQLite.Update(TABLE_NAME, model);
                    if (retModel != null)
                        count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    count = (model.Id > 0) ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                String screenName = "SuspectArea.InsertUpdate()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return count;
        }


        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }
        
        public int Delete(int id)
        {
            // Only Id is set on the model passed to Delete; its result is returned unchanged.
            int response = SQLite.Delete(new SuspectAreaModel
            {
                Id = id,
            },String.Empty);
            return response;
        }

        public List<SuspectAreaModel> Get(SuspectAreaModel model = null)
        {
            List<SuspectAreaModel> list = new List<SuspectAreaModel>();
            try
            {
                list = SQLite.GetAll<SuspectAreaModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                String screenName = "SuspectArea.Get()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return list;
        }

        public SuspectAreaListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            SuspectAreaListResponse response = new SuspectAreaListResponse
            {
                suspectAreaList = new List<SuspectAreaModel>()
            };
            try
            {
                //Parameters
                Dictionary<String, Object> parameters = new Dictionary<String, Object>();
                // The request carries maxrecords, 10000 unless the caller passes another value.
                parameters.Add("maxrecords", maxrecords);
                
                SuspectAreaListResponse serverResponse = ApiHelper.Execute<SuspectAreaListResponse>("api/SuspectArea/getSuspectAreas", RestSharp.Method.GET,"", parameters);
                
                // An unsuccessful reply or a thrown error leaves the empty suspectAreaList
                // default.
                if(serverResponse.Success)
                {
                    response = serverResponse;
                }
            }
            catch (Exception ex)
            {
                String screenName = "SuspectArea.Fetch()";
                CommonMethods.LogError(ex.Message, screenName);
            }
            return response;
        }

        public int Sync(List<SuspectAreaRequestModel> list)
        {
            int totalSynced = 0;
            try
            {
                // Unlike the SOP sync, ids in the list are sent as the caller set them.
                var requestData = new Dictionary<string, List<SuspectAreaRequestModel>>();
                requestData.Add("suspectAreaList", list);


                // Serialize the object to JSON
                String jsonString = JsonConvert.SerializeObject(requestData);

                List<SyncResult> response = ApiHelper.Execute<List<SyncResult>>("api/SuspectArea/saveSuspectArea", RestSharp.Method.POST, jsonString);
                foreach (SyncResult item in response)
                {
                    // Rejected items are saved as SyncResults and skipped; their local ids stay as
                    // they were.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;

                    }
                    totalSynced++;

                    List<SyncResult> results = new SyncResult().GetAll();
                    // Passes to SaveAll every stored result except this item's own entry.
                    results = results.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                    new SyncResult().SaveAll(results);

                    // Update local records with server Ids
                    SQLite.UpdateSyncResult(TABLE_NAME, "SusAreaId", item.EntityId, item.SyncId);

                    // Also update the ItemMaster table with the new SusAreaId
                    String query = "UPDATE ItemMaster SET SusAreaId = @EntityId WHERE SusAreaId = @SyncId";
                    // ItemMaster rows that reference the area by its local SyncId are repointed:
                    // SyncId "5" with EntityId 88 changes every SusAreaId of 5 to 88.
                    SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@EntityId", item.EntityId),
                        new SQLiteParameter("@SyncId", item.SyncId)
                    });
                }

            }
            catch (Exception ex)
            {
                String screenName = "SuspectArea.Sync()";
                CommonMethods.LogError(ex.Message, screenName);
                // Any exception reports 0, even if earlier items were already re-keyed locally.
                totalSynced = 0;
            }
            return totalSynced;
        }
        public bool CheckIfSuspectAreasExists(string suspectAreaName)
        {
                // Both sides are lowered, so "Crane Hook" matches a stored "crane hook"; SQLite's
                // built-in LOWER folds only ASCII letters.
                string sql = @"
        SELECT COUNT(1)
        FROM SuspectArea
        WHERE LOWER(SusAreaName) = @SusAreaName
    ";

                using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    conn.Open();

                    using (var cmd = new SQLiteCommand(sql, conn))
                    {
                        // A null name throws here, and database errors are not caught in this
                        // method.
                        cmd.Parameters.AddWithValue("@SusAreaName", suspectAreaName.ToLower());

                        bool exists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;

                        return exists;
                    }
                }

        }
    }
}
