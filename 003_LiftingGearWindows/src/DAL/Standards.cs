/*
 * Manages the local Standard table and its exchange with the server's Standards API. Local saves
 * fill in the audit and sync fields before calling the shared SQLite helper. A new standard is
 * inserted, then gets its new local Id as SyncId and is updated a second time. Sync posts
 * standards to SaveStandard, and for each successful result it removes that item's stored sync
 * result, rewrites the StandardID and ItemMaster references from the sync id to the server id, and
 * clears IsNew. Fetch pulls the standard list from the server, and two direct queries check for a
 * duplicate name and read the highest StandardID.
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
using System.Data.SQLite;
using System.Linq;

namespace LiftingGear_Windows.DAL
{
    public class Standards
    {
        private const string TABLE_NAME = "Standard";
        /// <summary>
        /// Fills the fields on each standard in place, then bulk-inserts the list. A null list or
        /// null entry throws inside the try; the error is logged and 0 is returned.
        /// </summary>
        public int BulkInsertUpdate(List<StandardModel> list)
        {
            int result = 0;
            try
            {
                foreach (StandardModel standardModel in list)
                {
                    standardModel.ModifiedBy = standardModel.ModifiedBy == null ? Models.GetLoginParameter.UserId : standardModel.ModifiedBy;
                    if (standardModel.ModifiedOn == default(DateTime))
                    {
                        standardModel.ModifiedOn = DateTime.Now;
                    }
                    // A missing SyncId falls back to StandardID as text, e.g. StandardID 12 gives
                    // "12".
                    standardModel.SyncId = standardModel.SyncId == null ? standardModel.StandardID.ToString() : standardModel.SyncId;
                    if (standardModel.CreatedOn == default(DateTime))
                    {
                        standardModel.CreatedOn = DateTime.Now;
                    }
                    standardModel.CreatedBy = standardModel.CreatedBy == null ? Models.GetLoginParameter.UserId : standardModel.CreatedBy;
                }
                result = Zentanor.CodeBlocks.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "Standard.BulkInsertUpdate()", false);
            }
            return result;
        }

        /// <summary>
        /// Keys on Id, not StandardID: a positive Id updates and anything else inserts. ModifiedOn
        /// is always overwritten and IsUpdated is set to 1 on both paths. Returns 1 on a non-null
        /// update result or a positive new Id, otherwise 0, and also 0 after a logged exception.
        /// </summary>
        public int InsertUpdate(StandardModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy == null ? Models.GetLoginParameter.UserId : model.ModifiedBy;
                model.ModifiedOn = DateTime.Now;
                // An empty SyncId is replaced here as well as a null one. For a new standard Id is
                // still 0 at this point, so this value is provisional and is reset after the
                // insert.
                model.SyncId = !string.IsNullOrEmpty(model.SyncId) ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;

                var exists = Zentanor.CodeBlocks.SQLiteManager.SQLite.Exists(TABLE_NAME, model.Id);

                if (model.Id > 0)
                {
                    var updatedResult = Zentanor.CodeBlocks.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    if (updatedResult != null) result = result + 1;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy == null ? Models.GetLoginParameter.UserId : model.CreatedBy;
                    // The value returned by Insert is taken as the new row id. SyncId is then set
                    // to that id and the row is updated again so the stored SyncId matches, e.g.
                    // new Id 57 stores SyncId "57".
                    model.Id = Zentanor.CodeBlocks.SQLiteManager.SQLite.Insert(TABLE_NAME, model, true);
                    model.SyncId = model.Id.ToString();
                    Zentanor.CodeBlocks.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    // The save counts only if the insert produced a positive id.
                    result = model.Id > 0 ? result = result + 1 : result;
                }

            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "Standard.InsertUpdate()", false);
            }
          
            return result;
        }

        public int Clear()
        {
            return Zentanor.CodeBlocks.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Passes a StandardModel carrying only StandardID, not the Id field that InsertUpdate keys
        /// on.
        /// </summary>
        public int Delete(int id)
        {
            int result = Zentanor.CodeBlocks.SQLiteManager.SQLite.Delete(new StandardModel() { StandardID = id });
            return result;
        }

        /// <summary>
        /// Any exception is logged and null is returned, so callers must handle null as well as an
        /// empty list.
        /// </summary>
        public List<StandardModel> Get(StandardModel model = null)
        {
            try
            {
                var results = new List<StandardModel>();
                results = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<StandardModel>(TABLE_NAME, model);
                return results;
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "Standard.Get()", false);
                return null;
            }
        }

        /// <summary>
        /// Reads the rows the helper reports as unsynced; errors are logged and null is returned.
        /// </summary>
        public List<StandardModel> GetUnsync()
        {
            try
            {
                var results = new List<StandardModel>();
                results = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetUnsync<StandardModel>(TABLE_NAME);
                return results;
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "Standard.GetUnsync()", false);
                return null;
            }
        }

        /// <summary>
        /// Sends maxrecords as the only parameter. The server response is returned only when
        /// Success is true; otherwise, including after a logged exception, the caller gets an empty
        /// Standards list rather than null.
        /// </summary>
        public StandardsListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int standardTypeId = 0, DateTime? lastSynced = null, string searchWord = "")
        {
            StandardsListResponse response = new StandardsListResponse { Standards = new List<StandardModel>() };

            if (lastSynced.HasValue)
            {
                lastSynced = lastSynced.Value.AddDays(-1);
            }

            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "maxrecords", maxRecords }
                };

                var result = ApiHelper.Execute<StandardsListResponse>("api/Standards/GetStandards", RestSharp.Method.GET, "", parameters);

                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "Standard.Fetch()", false);
            }

            return response;
        }

        /// <summary>
        /// Uploads standards and applies the server's result for each item locally. Returns the
        /// number of successful items, or 0 when any exception occurs, even if some items were
        /// already applied.
        /// </summary>
        public int Sync(List<StandardRequestModel> list)
        {
            int result = 0;
            foreach (var item in list)
            {
                // After the reset, each row's SyncId is still what ties the returned result back
                // to its local row.
                if (item.IsNew)
                {
                    item.StandardID = 0;   // API will assign new ID
                }
            }

            try
            {
                // The request body is a JSON object with the list under SearchStandardList, e.g.
                // {"SearchStandardList":[...]}.
                var model = new Dictionary<string, List<StandardRequestModel>>
                      {
                          { "SearchStandardList", list }
                      };
                string strToSend = JsonConvert.SerializeObject(model);

                var LSRResult = ApiHelper.Execute<List<SyncResult>>("api/Standards/SaveStandard", Method.POST, strToSend);

                // Each result is handled on its own: failures are kept through Save, and successes
                // raise the count and update the local tables. A null response throws here and is
                // caught below, which resets the count to 0.
                foreach (SyncResult item in LSRResult)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        result++;
                        // The stored results are read, filtered and written back once per
                        // successful item, so entries removed earlier in this loop are already
                        // gone.
                        var backupsrs = new SyncResult().GetAll();
                        // SaveAll writes back every stored result except this item's own entry.
                        backupsrs = backupsrs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(backupsrs);

                        // ✅ update Standard table
                        Zentanor.CodeBlocks.SQLiteManager.SQLite.UpdateSyncResult(TABLE_NAME, "StandardID", item.EntityId, item.SyncId);

                        // ✅ also update ItemMaster table
                        string query = @"
                UPDATE ItemMaster 
                SET StandardId = @EntityId 
                WHERE StandardId = @SyncId";
                        // ItemMaster rows that point at the sync id, which is the local Id set by
                        // InsertUpdate, are moved to the server EntityId, e.g. 57 becomes 312.
                        // This keeps items linked to the standard after its key changes.
                        var parameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", item.EntityId),
                            new SQLiteParameter("@SyncId", item.SyncId)
                        };
                        Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(query, false, true, parameters);

                        // IsNew is cleared by matching Id against the sync id, which only finds
                        // rows whose SyncId equals their local Id.
                        string query1 = @"
                UPDATE Standard 
                SET IsNew = 0 
                WHERE Id = @SyncId";
                        var parameters1 = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", item.SyncId)
                        };
                        Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(query1, false, true, parameters1);

                    }

                }
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "Standard.Sync()", false);
                result = 0;

            }
            return result;
        }

        /// <summary>
        /// Case-insensitive duplicate check within one item type: both the stored Name and the
        /// argument are lowercased, so "Sling A" matches "sling a". A null standardName throws, and
        /// query errors reach the caller because nothing here catches them.
        /// </summary>
        public bool CheckIfStandardsExists(string standardName, int itemTypeId)
        {
            string query = @"
        SELECT COUNT(1)
        FROM Standard
        WHERE LOWER(Name) = @Name
          AND ItemtypeId = @ItemtypeId
    ";

            using (SQLiteConnection con = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                con.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(query, con))
                {
                    cmd.Parameters.AddWithValue("@Name", standardName.ToLower());
                    cmd.Parameters.AddWithValue("@ItemtypeId", itemTypeId);

                    bool exists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    return exists;
                }
            }
        }

        /// <summary>
        /// Returns the highest StandardID. IFNULL gives 0 for an empty table, and 0 is also
        /// returned on any error, which is only written to the console.
        /// </summary>
        public int GetMaxStandardID()
        {
            int maxId = 0;

            using (SQLiteConnection con = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = @"SELECT IFNULL(MAX(StandardID), 0) FROM Standard";

                using (SQLiteCommand cmd = new SQLiteCommand(query, con))
                {
                    try
                    {
                        con.Open();
                        object result = cmd.ExecuteScalar();
                        if (result != null && int.TryParse(result.ToString(), out int parsedId))
                        {
                            maxId = parsedId;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxId;
        }


    }
}
