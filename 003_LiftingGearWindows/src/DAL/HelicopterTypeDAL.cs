/*
 * Keeps helicopter type records in a local SQLite table and exchanges them with the server. Local
 * writes fill in audit fields and fall back to LocalId when SyncId is missing. InsertUpdate marks
 * rows as updated and unsynced, and Delete is a soft delete routed through it. Count(true) reports
 * pending rows, Fetch pulls the server list, and Sync posts rows, then applies each returned
 * result locally. Most methods log exceptions and return 0, null, an empty list or false; Sync
 * returns -1, and Clear lets exceptions through.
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
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class HelicopterTypeDAL
    {
        /// <summary>
        /// Table name passed to the SQLite helper calls in this class.
        /// </summary>
        const string TABLE_NAME = "HelicopterType";

        /// <summary>
        /// Fills missing audit fields on each model but leaves IsUpdated and IsSynced alone, unlike
        /// InsertUpdate, then writes the whole list in one BulkInsert call. Returns that call's
        /// result, or 0 if it throws. A model whose defaulting fails is logged and still goes into
        /// the bulk insert.
        /// </summary>
        public int BulkInsertUpdate(List<HelicopterTypeModel> list)
        {
            int i = 0;
            try
            {
                foreach (var model in list)
                {
                    try
                    {
                        model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                        if (model.ModifiedOn == null)
                            model.ModifiedOn = DateTime.Now;
                        // A model with LocalId 7 and SyncId "0" gets "7". A LocalId of 0 yields
                        // "0", which later checks still treat as missing.
                        if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                            model.SyncId = model.LocalId.ToString();
                        if (model.CreatedOn == null)
                            model.CreatedOn = DateTime.Now;
                        model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "HelicopterType.BulkInsertUpdate()");
                    }
                }
                var data = SQLite.BulkInsert(TABLE_NAME, list);
                i = data;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.BulkInsertUpdate()");
            }
            return i;
        }

        /// <summary>
        /// Saves one model and returns 1 on success, else 0. Setting IsUpdated and clearing
        /// IsSynced makes Count(true) report the row as pending. LocalId above 0 means an update,
        /// anything else an insert.
        /// </summary>
        public int InsertUpdate(HelicopterTypeModel model)
        {
            int i = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // A new model has LocalId 0 here, so its SyncId becomes "0" and is replaced after
                // the insert.
                if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                    model.SyncId = model.LocalId.ToString();
                model.IsUpdated = true;
                model.IsSynced = false;
                if (model.LocalId > 0)
                {
                    var id = SQLite.Update(TABLE_NAME, model);
                    // An update counts as done when Update returns non-null.
                    if (id != null) i++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    model.LocalId = SQLite.Insert(TABLE_NAME, model, true);
                    // Once the insert yields an id, SyncId is set from it and the row written
                    // again. For example, Insert returns 15, so SyncId becomes "15" and Update
                    // stores it.
                    if (model.LocalId > 0 && (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0"))
                    {
                        model.SyncId = model.LocalId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }
                    i = model.LocalId > 0 ? i + 1 : i;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.InsertUpdate()");
            }
            return i;
        }

        /// <summary>
        /// Has no try/catch, so SQLite exceptions reach the caller.
        /// </summary>
        public int Clear()
        {
            var i = SQLite.ClearTable(TABLE_NAME);
            return i;
        }

        /// <summary>
        /// Soft delete: the row stays, flagged IsDeleted, and goes through InsertUpdate, so it also
        /// counts as pending. The caller's model is changed in place.
        /// </summary>
        public int Delete(HelicopterTypeModel model)
        {
            model.IsDeleted = true;
            return InsertUpdate(model);
        }

        /// <summary>
        /// The optional model goes to GetAll as its filter. Returns an empty list if the call
        /// throws.
        /// </summary>
        public List<HelicopterTypeModel> Get(HelicopterTypeModel model = null)
        {
            var list = new List<HelicopterTypeModel>();
            try
            {
                list = SQLite.GetAll<HelicopterTypeModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.Get()");
            }
            return list;
        }

        /// <summary>
        /// Matches a row by either its HelicopterId or its mHelicopterId. Returns the first row, or
        /// null when nothing matches or the query fails.
        /// </summary>
        public HelicopterTypeModel GetFirst(int helicopterId)
        {
            try
            {
                var query = $"SELECT * FROM HelicopterType WHERE HelicopterId = {helicopterId} OR mHelicopterId = {helicopterId} LIMIT 1";
                var list = SQLite.GetAll<HelicopterTypeModel>(TABLE_NAME, query);
                return list != null && list.Count > 0 ? list[0] : null;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.GetFirst()");
                return null;
            }
        }

        /// <summary>
        /// Returns true when another row has the same normalized name. Single quotes are doubled so
        /// the name is embedded as a string literal, and a null name is compared as an empty one.
        /// An excludeId above 0 leaves that Id out, so a record being edited does not match itself.
        /// Errors yield false.
        /// </summary>
        public bool IsExists(string typeName, int excludeId = 0)
        {
            var number = 0;
            try
            {
                // Normalize: remove spaces and compare case-insensitively to catch "Bell 214" == "Bell214"
                var query = "SELECT COUNT(*) FROM HelicopterType " +
                            "WHERE LOWER(REPLACE(TRIM(TypeName), ' ', '')) = " +
                            "       LOWER(REPLACE(TRIM('" + (typeName ?? "").Replace("'", "''") + "'), ' ', ''))" +
                            (excludeId > 0 ? " AND Id <> " + excludeId : "");
                object dataObj = SQLite.RunQuery(query, true);
                if (dataObj != null)
                    number = Convert.ToInt32(dataObj);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.IsExists()");
            }
            // Any nonzero count converts to true.
            return Convert.ToBoolean(number);
        }

        /// <summary>
        /// With unSync set, counts rows that have no usable SyncId or are flagged updated or
        /// deleted, which is what InsertUpdate and Delete produce.
        /// </summary>
        public int Count(bool unSync)
        {
            var number = 0;
            try
            {
                string query = $"SELECT COUNT(*) FROM HelicopterType";
                if (unSync)
                    query = $"SELECT COUNT(*) FROM HelicopterType WHERE SyncId = '0' OR SyncId IS NULL OR SyncId = '' OR ISUPDATED = 1 OR ISDELETED = 1";
                object dataObj = SQLite.RunQuery(query, true);
                if (dataObj != null)
                    number = Convert.ToInt32(dataObj);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.Count()");
            }
            return number;
        }

        /// <summary>
        /// The response starts with an empty list, so callers get a non-null list when the call
        /// throws or reports no success.
        /// </summary>
        public HelicopterTypeResponseModel Fetch(int pageNumber = 1, int maxRecords = 10000)
        {
            HelicopterTypeResponseModel response = new HelicopterTypeResponseModel() { HelicopterTypeList = new List<HelicopterTypeModel>() };
            try
            {
                var result = ApiHelper.Execute<HelicopterTypeResponseModel>("api/HelideckInspection/GetHelicopterTypeData", Method.GET);
                if (result.Success)
                    response = result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.Fetch()");
            }
            return response;
        }

        /// <summary>
        /// Runs the action on the UI thread. Kept out of Sync so that Sync itself names no WPF type.
        /// </summary>
        private static void OnUiThread(Action action) => System.Windows.Application.Current.Dispatcher.Invoke(action);

        /// <summary>
        /// Posts the records to the server and returns how many it accepted, 0 for a null or empty
        /// list, and -1 if anything throws. Results already applied before an exception stay
        /// applied.
        /// </summary>
        public int Sync(List<HelicopterTypeModel> list, bool showLog = false)
        {
            int result = 0;
            try
            {
                if (list == null || list.Count == 0) return 0;

                // Ensure all records have a valid SyncId before sending to API.
                foreach (var h in list)
                {
                    // A missing SyncId falls back to LocalId, else HelicopterId. For example,
                    // LocalId 0 and HelicopterId 42 give "42". SyncId is the key used to match
                    // server results back to these models.
                    if (string.IsNullOrWhiteSpace(h.SyncId) || h.SyncId == "0")
                        h.SyncId = (h.LocalId > 0 ? h.LocalId : h.HelicopterId).ToString();
                }

                // The fallbacks below change only these request copies, not the caller's models.
                var newList = CommonMethods.CopyToList<HelicopterTypeRequestModel>(list);

                // Fall back to the modification data where creation data is missing
                foreach (var dr in newList)
                {
                    dr.CreatedBy = string.IsNullOrEmpty(dr.CreatedBy) ? dr.ModifiedBy : dr.CreatedBy;
                    dr.CreatedOn = (dr.CreatedOn == null || dr.CreatedOn == DateTime.MinValue) ? dr.ModifiedOn : dr.CreatedOn;
                }

                var postData = new Dictionary<string, object>()
                {
                    { "HelicopterTypeList", newList }
                };
                var json = JsonConvert.SerializeObject(postData);

                // If the call yields no list, the loop throws and Sync returns -1.
                var syncResult = ApiHelper.Execute<List<SyncResult>>("api/HelideckInspection/SaveHelicopterTypeForMobile", Method.POST, json);
                foreach (var item in syncResult)
                {
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            // The dialog is shown through the dispatcher because WPF windows must
                            // be built on the UI thread. Invoke waits until the modal dialog
                            // closes, which pauses this loop.
                            OnUiThread(() =>
                            {
                                var alert = new Views.frmMessageBox()
                                {
                                    Message = item.ErrorMessage,
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel",
                                };
                                alert.ShowDialog();
                            });
                        }
                        // A failed result is stored through Save.
                        item.Save();
                    }
                    else
                    {
                        result++;

                        // On success, stored results with the same SyncId and EntityName are
                        // removed and the rest saved back. This clears any earlier error for this
                        // record.
                        var prevSyncResults = new SyncResult().GetAll();
                        prevSyncResults = prevSyncResults.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(prevSyncResults);
                        // Passes the server EntityId and the SyncId to UpdateSyncResult for the
                        // HelicopterId column.
                        SQLite.UpdateSyncResult(TABLE_NAME, "HelicopterId", item.EntityId, item.SyncId, null);

                        // Link HelideckInspHeloType rows without a HelicopterId to the synced server id
                        if (int.TryParse(item.SyncId, out var syncHelicopterId) && syncHelicopterId > 0)
                        {
                            // A numeric SyncId is the local id that inspection rows hold in
                            // mHelicopterId. For example, SyncId "15" with EntityId 301 sets
                            // HelicopterId to 301 on rows where mHelicopterId is 15 and
                            // HelicopterId is 0 or null.
                            var parameters = new List<SQLiteParameter>()
                            {
                                new SQLiteParameter("@HelicopterId", item.EntityId)
                            };
                            SQLiteHelper.ExecuteQuery(
                                $"UPDATE HelideckInspHeloType SET HelicopterId = @HelicopterId WHERE mHelicopterId = {syncHelicopterId} AND (HelicopterId = 0 OR HelicopterId IS NULL)",
                                false, true, parameters);
                        }

                        // Only the first model with a matching SyncId is updated, in memory, so
                        // the caller sees the server id and the synced flags.
                        var s = list.FirstOrDefault(r => r.SyncId == item.SyncId);
                        if (s != null)
                        {
                            s.HelicopterId = Convert.ToInt32(item.EntityId);
                            s.IsSynced = true;
                            s.IsUpdated = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelicopterType.Sync()");
                result = -1;
            }
            return result;
        }
    }
}
