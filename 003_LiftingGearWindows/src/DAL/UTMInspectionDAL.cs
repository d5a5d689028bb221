/*
 * Keeps the local UTM_Item_Inspections table of ultrasonic thickness inspections in step with the
 * server. Local writes stamp audit fields and a SyncId, and InsertUpdate flags rows IsUpdated so
 * Count(true) sees them as pending; Delete reuses InsertUpdate as a soft delete. Fetch pulls a rig
 * and job's records. Sync posts local records and writes the server ids back. SyncDelete posts
 * deletions and removes confirmed rows. Both save any rejected item as a SyncResult.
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
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using Zentanor.CodeBlocks;

namespace LiftingGear_Windows.DAL
{
    public class UTMInspectionDAL
    {
        #region Locals

        /// <summary>
        /// Used by every helper call here, but the hand-written SQL below spells the table name out
        /// itself, so a rename must change both.
        /// </summary>
        private const string TABLE_NAME = "UTM_Item_Inspections";
        #endregion

        #region Insert / Update / Remove

        /// <summary>
        /// Fills only missing audit values, so records that already carry dates, users or a SyncId
        /// keep them, and leaves IsUpdated as given. Returns the BulkInsert count, or 0 if anything
        /// throws.
        /// </summary>
        public int BulkInsertUpdate(List<UTMInspectionModel> list)
        {
            int result = 0;
            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy.ToString() : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null) model.ModifiedOn = DateTime.Now;
                    // A missing SyncId takes the record's own id as text, e.g. UTMId 15 gives
                    // "15".
                    if (model.SyncId == null) model.SyncId = model.UTMId.ToString();
                    if (model.CreatedOn == null) model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy.ToString() : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert<UTMInspectionModel>(TABLE_NAME, list);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.BulkInsertUpdate()"); }
            return result;
        }

        /// <summary>
        /// Saves one record: ModifiedOn is always refreshed and IsUpdated set to 1, marking it for
        /// the next sync. A positive UTMId updates the existing row; otherwise creation fields are
        /// set and the id Insert returns is stored back on the model. Returns 1 on success, 0 on
        /// failure or a logged exception.
        /// </summary>
        public int InsertUpdate(UTMInspectionModel model)
        {
            int rowsaffected = 0;
            try
            {
                model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy.ToString() : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // SyncId is filled before any insert, so a new record with UTMId 0 gets SyncId
                // "0".
                model.SyncId = model.SyncId != null ? model.SyncId : model.UTMId.ToString();
                model.IsUpdated = 1;
                // Every record saved here is forced to SubcategoryId 63, whatever the caller set;
                // Sync sends the same value.
                model.SubcategoryId = 63;
                var exists = SQLite.Exists(TABLE_NAME, model.UTMId);
                if (model.UTMId > 0)
                {
                    var updated = SQLite.Update<UTMInspectionModel>(TABLE_NAME, model);
                    if (updated != null) rowsaffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy.ToString() : GetLoginParameter.UserId;
                    // The insert's return is taken as the new id; a non-positive value leaves
                    // rowsaffected at 0.
                    model.UTMId = SQLite.Insert<UTMInspectionModel>(TABLE_NAME, model, true);
                    rowsaffected = model.UTMId > 0 ? rowsaffected + 1 : rowsaffected;
                }

            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.InsertUpdate()"); }
            return rowsaffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row stays local with IsDeleted and IsUpdated set, so Count(true)
        /// includes it until SyncDelete removes it after the server confirms.
        /// </summary>
        public int Delete(UTMInspectionModel model)
        {
            model.IsDeleted = 1;
            var rowsaffected = InsertUpdate(model);
            return rowsaffected;
        }
        #endregion

        #region Gets
        /// <summary>
        /// The optional model is passed to GetAll as the filter, as UTMInspPicturesDAL does with
        /// only UTMInspectId set; returns an empty list on error.
        /// </summary>
        public List<UTMInspectionModel> Get(UTMInspectionModel model = null)
        {
            List<UTMInspectionModel> list = new List<UTMInspectionModel>();
            try
            {
                list = SQLite.GetAll<UTMInspectionModel>(TABLE_NAME, model);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.Get()"); }
            return list;
        }
        public UTMInspectionModel GetFirst(int subCategoryId)
        {
            try
            {
                // The inner MIN yields NULL for an empty subcategory, so the IN matches nothing
                // and null is returned.
                string sql = "SELECT * FROM UTM_Item_Inspections WHERE UTMId IN (SELECT MIN(UTMId) FROM UTM_Item_Inspections WHERE SubCategoryId = " + subCategoryId + ")";
                var utms = SQLite.GetAll<UTMInspectionModel>(TABLE_NAME, sql);
                if (utms != null && utms.Count > 0) return utms[0];
                return null;
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.GetFirst()"); return null; }
        }
        public bool IsExists(string serialNo, int subCategoryId)
        {
            var count = 0;
            try
            {
                // Single quotes are doubled so a serial like A'12 stays one SQL literal, and a
                // null serial is compared as an empty string. Any count above zero converts to
                // true.
                string sql = "SELECT COUNT(*) FROM UTM_Item_Inspections WHERE SerialNumber = '" + (serialNo ?? "").Replace("'", "''") + "' AND SubCategoryId = " + subCategoryId + "";
                var result = SQLite.RunQuery(sql);
                if (result != null) count = Convert.ToInt32(result);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.Get()"); }
            return Convert.ToBoolean(count);
        }

        public int Count(bool unSync)
        {
            var count = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM UTM_Item_Inspections";
                // Pending rows are those never given a SyncId or flagged by InsertUpdate or
                // Delete.
                if (unSync) sql = "SELECT COUNT(*) FROM UTM_Item_Inspections WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var result = SQLite.RunQuery(sql);
                if (result != null) count = Convert.ToInt32(result);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.Get()"); }
            return count;
        }
        /// <summary>
        /// Uses its own connection and a bound parameter, and reads only the first joined row, so a
        /// type with several subcategories yields just one pair; null when none matches or the
        /// query fails.
        /// </summary>
        public CategoryModel GETCatIds(int CategoryTypeId)
        {
            CategoryModel objirmCat = null;
            try
            {

                using (SQLiteConnection con = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    con.Open();

                    string sql1 = @"select sc.Id as SubCategoryId, cat.CategoryId 
                             from Category cat
                             INNER JOIN SubCategory sc on sc.CategoryId = cat.CategoryId
                             where cat.CategoryTypeId = @CategoryTypeId";

                    using (SQLiteCommand cmd1 = new SQLiteCommand(sql1, con))
                    {
                        cmd1.Parameters.AddWithValue("@CategoryTypeId", CategoryTypeId);
                        using (SQLiteDataReader reader = cmd1.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                objirmCat = new CategoryModel
                                {
                                    SubCategoryId = reader.GetInt32(reader.GetOrdinal("SubCategoryId")),
                                    CategoryId = reader.GetInt32(reader.GetOrdinal("CategoryId"))
                                };
                            }
                        }
                    }

                    con.Close();
                }
            }
            catch (Exception e) { string mesg = e.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.Get()"); }
            return objirmCat;

        }
        #endregion

        #region Fetch

        /// <summary>
        /// The server response replaces the default only when Success is set; otherwise, or when
        /// the call throws, the caller gets an empty, non-null list to enumerate.
        /// </summary>
        public BulkUTMItemsListResponse Fetch(int rigId, int jobNo)
        {
            int result = 1;
            var response = new BulkUTMItemsListResponse { UTM_Item_InspectionsList = new List<BulkUTMItemResponse>() };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("rigId", rigId);
                parameters.Add("jobNo", jobNo);

                var res = ApiHelper.Execute<BulkUTMItemsListResponse>("api/UTMItemInspections/getUTMItemInspections", Method.GET, "", parameters);
                if (res.Success)
                {
                    response = res;
                }
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.Fetch()"); }
            return response;
        }
        #endregion

        #region Sync

        /// <summary>
        /// Shows a refused record's message. Kept out of Sync so that Sync itself names no WPF type.
        /// </summary>
        private static void ShowLog(string message) => MessageBox.Show(message);

        /// <summary>
        /// Returns how many records the server accepted, or -1 on any exception. For each accepted
        /// item, the stored SyncResult entry with the same entity and SyncId is dropped and the
        /// rest saved back, and the item's EntityId is written to the local row. Rejected
        /// items are saved as SyncResult and, with showLog, shown in a blocking message box.
        /// </summary>
        public int Sync(List<UTMInspectionModel> list, bool showLog = false)
        {
            int result = 0;
            try
            {
                var requestModels = CommonMethods.CopyToList<UTMInspRequestModel>(list);
                foreach (var model in requestModels)
                {
                    // A RigId or JobNo of 0 counts as unset and is taken from FetchDataParam, e.g.
                    // RigId 0 with FetchDataParam.rigId 7 is sent as 7.
                    model.RigId = (model.RigId == 0) ? FetchDataParam.rigId : model.RigId;
                    model.JobNo = (model.JobNo == 0) ? FetchDataParam.jobNo : model.JobNo;
                    // Unlike InsertUpdate, SyncId is always reset to the local UTMId, so server
                    // results map back to local rows.
                    model.SyncId = model.UTMId.ToString();
                    model.StandardId = (model.StandardId == 0) ? 0 : model.StandardId;
                    model.SubcategoryId = 63;
                }
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("UTMItemInspectionsList", requestModels);
                var json = JsonConvert.SerializeObject(parameters);
                var resultList = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/saveUTMItemInspections", Method.POST, json);
                foreach (var item in resultList)
                {
                    if (!item.ErrorOccured)
                    {
                        result++;
                        var results = new SyncResult().GetAll();
                        results = results.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(results);
                        // Passes the UTMInspectId column, the server's EntityId and SyncId to
                        // UpdateSyncResult for the local row.
                        SQLite.UpdateSyncResult(TABLE_NAME, "UTMInspectId", item.EntityId, item.SyncId);
                    }
                    else
                    {
                        if (showLog)
                        {
                            ShowLog(item.ErrorMessage);
                        }
                        item.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                string mesg = ex.Message;
                CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Posts the deleted items as Ids. For each one the server confirms, the SyncResult list is
        /// filtered as in Sync and the local row whose UTMInspectId equals the returned EntityId is
        /// removed. Returns the confirmed count, or -1 on any exception.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int result = 0;
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("Ids", list);
                var json = JsonConvert.SerializeObject(parameters);
                var resultList = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMItemInspections", Method.POST, json);
                foreach (var item in resultList)
                {
                    if (!item.ErrorOccured) { result++; }
                    else
                    {
                        item.Save();
                        // Skipping the cleanup keeps a rejected deletion's local row in place.
                        continue;
                    }
                    var results = new SyncResult().GetAll();
                    results = results.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                    new SyncResult().SaveAll(results);

                    string insqry = "DELETE FROM  UTM_Item_Inspections where UTMInspectId = " + item.EntityId + ";";
                    var deleted = SQLiteHelper.ExecuteQuery(insqry, false, true);
                }
            }
            catch (Exception ex)
            {
                string mesg = ex.Message;
                CommonMethods.LogError(mesg, "UTM_Item_InspectionsUTMInspectionDAL.Sync()");
                result = -1;
            }
            return result;
        }

        #endregion
    }
}
