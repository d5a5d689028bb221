/*
 * Keeps the local Pipe_Inspection_Tool table in step with the server. Fetch pulls tool records
 * from the server, BulkInsertUpdate fills in missing audit fields and writes them in one batch,
 * and InsertUpdate saves a single local edit with IsUpdated set. Sync posts request items to the
 * server. For each result without an error, it drops that item's pending SyncResult entries and
 * writes the server outcome onto the local row, while failed results are saved. Every method
 * except Clear and Delete catches exceptions, logs them and returns a default value instead of
 * throwing.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class PipeInspectionTool : BaseModel
    {
        const string TABLE_NAME = "Pipe_Inspection_Tool";
        /// <summary>
        /// Fills in ModifiedBy, ModifiedOn, SyncId, CreatedOn and CreatedBy only where they are
        /// null, so values that came with the record are kept. SyncId falls back to the
        /// InspectionToolId as text, e.g. tool 42 gets SyncId "42". Returns 0 if anything throws,
        /// otherwise whatever SQLite.BulkInsert returns.
        /// </summary>
        public int BulkInsertUpdate(List<PipeInspectionToolModel> list)
        {
            int id = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null) item.ModifiedOn = DateTime.Now;
                    item.SyncId = item.SyncId != null ? item.SyncId : item.InspectionToolId.ToString();
                    if (item.CreatedOn == null) item.CreatedOn = DateTime.Now;
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                id = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Pipe_Inspection_Tool.Sync()", false);
            }
            return id;
        }

        /// <summary>
        /// Unlike the bulk path, ModifiedOn is always overwritten with the current time and
        /// IsUpdated is set to 1, marking the row as a local change. The branch is chosen by Id,
        /// not by InspectionToolId: Id above zero updates, zero or less inserts. Returns 1 on
        /// success and 0 otherwise, including after a logged exception.
        /// </summary>
        public int InsertUpdate(PipeInspectionToolModel model)
        {
            int id = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.InspectionToolId.ToString();
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.InspectionToolId);
                if (model.Id > 0)
                {
                    var op = SQLite.Update(TABLE_NAME, model);
                    // An update counts as successful only when SQLite.Update returns something
                    // non-null.
                    if (op != null) id++;
                }
                else
                {
                    // Creation stamps are set only on the insert path, so an update never changes
                    // CreatedOn, and CreatedBy keeps any value the caller supplied.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // The new key is written back to model.Id, so a second call with the same
                    // model takes the update branch.
                    model.Id = SQLite.Insert<PipeDetail>(TABLE_NAME, model, true);
                    id = model.Id > 0 ? id + 1 : id;
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Pipe_Inspection_Tool.Sync()", false);
            }
            return id;
        }

        public int Clear()
        {
            var count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }
        public int Delete(int id)
        {
            // Only InspectionToolId is set on the model passed to SQLite.Delete.
            int op = SQLite.Delete(new PipeInspectionToolModel { InspectionToolId = id });
            return op;
        }

        /// <summary>
        /// On an exception this returns null rather than an empty list, so callers must check for
        /// null.
        /// </summary>
        public List<PipeInspectionToolModel> Get(PipeInspectionToolModel model)
        {
            try
            {
                List<PipeInspectionToolModel> List = new List<PipeInspectionToolModel>();
                List = SQLite.GetAll<PipeInspectionToolModel>(TABLE_NAME, model);
                return List;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Pipe_Inspection_Tool.Get()", false);
                return null;
            }
        }

        /// <summary>
        /// Only maxrecords is sent. If the call throws or Success is false, the caller gets the
        /// empty PipeInspectionToolList built here.
        /// </summary>
        public PipeInspectionToolListResponse Fetch(string userId, int pagenumber = 1, int maxrecords = 10000)
        {
            var id = 1;
            var res = new PipeInspectionToolListResponse { PipeInspectionToolList = new List<PipeInspectionToolModel>() };
            try
            {
                var param = new Dictionary<string, object>
                {
                    { "maxrecords", maxrecords }
                };
                var response = ApiHelper.Execute<PipeInspectionToolListResponse>("api/PipeInspectionTools/GetPipeInspectionToolsForMobile", Method.GET, "", param);
                if (response.Success)
                {
                    res = response;
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Pipe_Inspection_Tool.Fetch()", false);
            }
            return res;
        }

        /// <summary>
        /// Returns the number of results without an error, or -1 if the request or the processing
        /// throws. Results handled before the throw stay applied.
        /// </summary>
        public int Sync(List<PipeInspectionToolRequest> list)
        {
            var id = 0;
            try
            {
                var newParam = new Dictionary<string, List<PipeInspectionToolRequest>>();
                newParam.Add("PipeInspectionToolList", list);
                // The list is wrapped under the key PipeInspectionToolList, giving a body of the
                // form {"PipeInspectionToolList": [...]}.
                string param = JsonConvert.SerializeObject(newParam);
                var Response = ApiHelper.Execute<List<SyncResult>>("api/PipeInspectionTools/SavePipeInspectionToolsForMobile", Method.POST, param);
                foreach (var item in Response)
                {
                    // A failed result is stored through its own Save call, and the local row is
                    // left untouched.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        id++;
                        // Rewrites the stored SyncResult list so that it drops only entries with
                        // this EntityName and this SyncId, then saves that list back through SaveAll.
                        var _folder = new SyncResult().GetAll();
                        _folder = _folder.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(_folder);
                        // Writes the returned SyncId onto the local row whose InspectionToolId
                        // equals the result's EntityId.
                        SQLite.UpdateSyncResult(TABLE_NAME, "InspectionToolId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Pipe_Inspection_Tool.Sync()", false);
                id = -1;
            }
            return id;
        }
    }
}
