/*
 * Manages rig locations in a local SQLite table and their exchange with the server. Fetch
 * downloads a rig's locations, and BulkInsertUpdate stores them after filling audit fields and
 * linking each one to the local id of its stored InternalRigLocation row. InsertUpdate saves one
 * edited location, and GetByRig, GetByRig2 and GetAvailable read with raw SQL. Sync posts location
 * requests; for each success it clears matching pending SyncResult entries and rewrites LocationId
 * on ItemMaster rows that still refer to the local key.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.CodeBlocks;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Locations
    {
        const string TABLE_NAME = "Location";

        public int BulkInsertUpdate(List<LocationModel> list)
        {
            int result = 0;
            try
            {
                foreach (var item in list)
                {
                    // ModifiedBy and CreatedBy keep any incoming value and otherwise take the
                    // login user id. Null or MinValue dates become the current time.
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if ((item.ModifiedOn == null) || (item.ModifiedOn == DateTime.MinValue))
                    {
                        item.ModifiedOn = DateTime.Now;
                    }
                    // A missing SyncId falls back to the server Id as text.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    // One lookup per item finds the InternalRigLocation row by
                    // InternalRigLocationId. LocalInternalLocationId is set only when that row is
                    // already stored; otherwise it keeps its incoming value.
                    var irl = new InternalRigLocation().Get(new InternalRigLocationModel { Id = item.InternalRigLocationId }).FirstOrDefault();
                    if (irl != null) item.LocalInternalLocationId = irl.LocalId;

                    if ((item.CreatedOn == null) || (item.CreatedOn == DateTime.MinValue))
                    {
                        item.CreatedOn = DateTime.Now;
                    }

                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                // An exception is logged and 0 is returned. If it occurs inside the loop, nothing
                // reaches BulkInsert.
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.BulkInsertUpdate()");
            }

            return result;
        }

        public int InsertUpdate(LocationModel model)
        {
            int result = 0;

            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // Unlike the bulk path, ModifiedOn is always overwritten with the current time,
                // and IsUpdated = 1 marks the row as edited locally.
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;

                bool isPresent = SQLite.Exists(TABLE_NAME, model.Id);
                // A positive Id takes the update path. Zero or a negative Id inserts, sets
                // CreatedOn, and takes the returned id as model.Id.
                if (model.Id > 0)
                {
                    var updateStatus = SQLite.Update(TABLE_NAME, model);
                    if (updateStatus != null) result++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    // Only a positive returned id counts, so the result is 0 or 1.
                    result = (model.Id > 0) ? result + 1 : result;
                }

            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.InsertUpdate()");
            }


            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLite.Delete(new LocationModel { Id = id });
            return result;
        }

        /// <summary>
        /// The model may be null and is passed through to GetAll as it stands.
        /// </summary>
        public List<LocationModel> Get(LocationModel model = null)
        {
            List<LocationModel> result = new List<LocationModel>();
            try
            {
                result = SQLite.GetAll<LocationModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.Get()");
            }
            return result;
        }


        public List<LocationModel> GetByRig(LocationModel model = null)
        {
            List<LocationModel> result = new List<LocationModel>();
            try
            {
                // The rig id from FetchDataParam.rigId is placed into the SQL text, and only rows
                // with locationid >= 0 are kept. Grouping by internalriglocationid yields one row
                // per internal location; SQLite takes the other columns of each group from one of
                // its rows. Results are ordered by name.
                string query = "select * from location l where l.rigid = " + FetchDataParam.rigId.ToString() + " and l.locationid >= 0 group by l.internalriglocationid order by l.locationname";
                result = SQLite.GetAll<LocationModel>(TABLE_NAME, query);
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.Get()");
            }
            return result;
        }


        public List<LocationModel> GetByRig2(LocationModel model = null)
        {
            List<LocationModel> result = new List<LocationModel>();
            try
            {
                // This uses the same rig and locationid filter without grouping, so every matching
                // location of the rig is returned.
                string query = "SELECT * FROM location l WHERE l.rigid = " + FetchDataParam.rigId.ToString() + " AND l.locationid >= 0 ORDER BY l.locationname";
                result = SQLite.GetAll<LocationModel>(TABLE_NAME, query);
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.GetByRig2()");
            }
            return result;
        }

        public List<InternalRigLocationModel> GetAvailable()
        {
            List<InternalRigLocationModel> result = new List<InternalRigLocationModel>();
            try
            {
                // Lists internal rig locations that no Location row references yet, ordered by
                // name. Under SQL NOT IN rules, a NULL InternalRigLocationId in Location makes the
                // list empty.
                string sQuery = "SELECT * FROM INTERNALRIGLOCATION WHERE ID NOT IN (SELECT INTERNALRIGLOCATIONID FROM LOCATION) ORDER BY NAME";
                result = SQLite.GetAll<InternalRigLocationModel>(TABLE_NAME, sQuery);
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.Get()");
            }
            return result;
        }

        /// <summary>
        /// Sends rigId and maxrecords to the locations endpoint. The empty pre-built list is
        /// returned unless the response reports Success.
        /// </summary>
        public LocationsResponse Fetch(int rigId,int pagenumber = 1, int maxrecords = 10000)
        {
            int currentPageNo = 1;
            LocationsResponse result = new LocationsResponse()
            {
                LocationList=new List<LocationModel>()
            };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("rigId", rigId);
                parameters.Add("maxrecords", maxrecords);
                LocationsResponse response = ApiHelper.Execute<LocationsResponse>("api/locations/getLocations", RestSharp.Method.GET, parameters: parameters);
                if (response.Success)
                {
                    result = response;
                }
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.Fetch()");
               
            }
            return result;
        }

        public int Sync(List<LocationRequestModel> request)
        {
            int result = 0;
            try
            {
                var jsonStr = JsonConvert.SerializeObject(request);
                var response = ApiHelper.Execute<List<SyncResult>>("api/locations/saveLocations", RestSharp.Method.POST, jsonStr);
                foreach (var res in response)
                {
                    // A result with ErrorOccured is saved for later and adds nothing to the count.
                    if (res.ErrorOccured) res.Save();
                    else
                    {
                        result++;
                        var allSyncResult = new SyncResult().GetAll();
                        // Pending entries with the same EntityName and either the same SyncId or
                        // the same EntityId are removed. The list is saved back only when at least
                        // one matched.
                        if (allSyncResult.Count(x => (x.SyncId == res.SyncId || x.EntityId == res.EntityId) && x.EntityName == res.EntityName) > 0)
                        {
                            allSyncResult.RemoveAll(x => (x.SyncId == res.SyncId || x.EntityId == res.EntityId) && x.EntityName == res.EntityName);
                            new SyncResult().SaveAll(allSyncResult);
                        }
                        // Records the EntityId and SyncId against the Id column of the
                        // InternalRigLocation table.
                        SQLite.UpdateSyncResult("InternalRigLocation", "Id", res.EntityId, res.SyncId);

                        // ItemMaster rows whose LocationId and LocalLocationId both still hold the
                        // SyncId get the server EntityId. The next query then does the same for
                        // every row whose LocalLocationId matches, whatever its LocationId. With
                        // SyncId "7" and EntityId 120, those items end with LocationId 120.
                        var query = "UPDATE ItemMaster SET LocationId = @EntityId WHERE LocationId = @SyncId AND LocalLocationId = @SyncId";
                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", res.EntityId),
                            new SQLiteParameter("@SyncId", res.SyncId)
                        });

                        SQLiteHelper.ExecuteQuery("UPDATE ItemMaster SET LocationId = @EntityId WHERE LocalLocationId = @SyncId", false, true, new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", res.EntityId),
                            new SQLiteParameter("@SyncId", res.SyncId)
                        });
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "Location.Sync()");
                // An exception returns -1, which callers can tell apart from 0, meaning no result
                // succeeded.
                result = -1;
            }

            return result;
        }
    }
}
