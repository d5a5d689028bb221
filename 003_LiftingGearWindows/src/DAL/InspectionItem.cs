/*
 * Keeps a local SQLite table of inspection items (ItemMaster) and its child tables in step with a
 * remote inspection API. Local edits go through InsertUpdate, which turns date fields into
 * yyyy-MM-dd text, fills audit fields and sets IsUpdated to 1. Delete also goes through
 * InsertUpdate, as a flag rather than a row removal. Fetch pulls a page of items from the server,
 * and BulkInsertUpdate stores such rows after the same kind of normalization. Sync posts local
 * rows with SyncId set to each row's local Id, then uses the SyncId in each server result to find
 * the local row and write the server ItemId into ItemMaster and the tables keyed by the local Id.
 * Most methods catch exceptions, log them through CommonMethods.LogError and return 0, false,
 * null, an empty list or -1 in place of a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;
using ApiManager;
using DORVERIX.Entities;
using RestSharp;
using Newtonsoft.Json;
using ApiManager.Response;
using System.Windows;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Classes;
using ApiManager.Requests;
using System.Data.SQLite;
using System.Windows.Interop;
using System.Data;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Data access for ItemMaster rows and their links to other local tables; the class holds no
    /// state besides the table name, so instances are interchangeable.
    /// </summary>
    public class InspectionItem
    {

        #region Variable

        /// <summary>
        /// Used only by the generic SQLite helper calls; the hand-written SQL strings below name
        /// ItemMaster directly, so renaming the table means changing both.
        /// </summary>
        private const string TABLE_NAME = "ItemMaster";

        #endregion

        #region Methods

        /// <summary>
        /// Normalizes every model in place and then passes the whole list to SQLite.BulkInsert in
        /// one call, returning its result, or 0 if that call throws. An exception while normalizing
        /// one model is swallowed by the inner catch, and that model is still inserted with only
        /// the fields set before the exception.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionItemModel> list)
        {
            int result = 0;
            try
            {
                /// normalize all columns
                foreach (var model in list)
                {
                    // Per-model try, so one unparseable date does not stop the other models from
                    // being normalized.
                    try
                    {
                        if (model.SerialNo == "0415G")
                        {
                            string id = model.ManufactureDate;
                        }
                        // Null text fields become empty strings, so later code comparing these
                        // values does not have to handle null.
                        model.MinimumRequirements = string.IsNullOrEmpty(model.MinimumRequirements) ? "" : model.MinimumRequirements;
                        model.SafeLoad = string.IsNullOrEmpty(model.SafeLoad) ? "" : model.SafeLoad;
                        model.DPIS = string.IsNullOrEmpty(model.DPIS) ? "" : model.DPIS;
                        model.Description = string.IsNullOrEmpty(model.Description) ? "" : model.Description;
                        model.AssetID = string.IsNullOrEmpty(model.AssetID) ? "" : model.AssetID;
                        model.Defects = string.IsNullOrEmpty(model.Defects) ? "" : model.Defects;
                        model.Invoice = string.IsNullOrEmpty(model.Invoice) ? "" : model.Invoice;
                        model.InternalId = string.IsNullOrEmpty(model.InternalId) ? "" : model.InternalId;
                        model.Norm = string.IsNullOrEmpty(model.Norm) ? "" : model.Norm;
                        model.OrderNo = string.IsNullOrEmpty(model.OrderNo) ? "" : model.OrderNo;
                        model.TestCertNum = string.IsNullOrEmpty(model.TestCertNum) ? "" : model.TestCertNum;
                        // Empty, null or the literal text "null" become ""; anything else is
                        // parsed by Convert.ToDateTime with the current culture and rewritten as
                        // yyyy-MM-dd. A value that does not parse throws, and the remaining fields
                        // of this model stay as they were.
                        model.InspectDate = (string.IsNullOrEmpty(model.InspectDate) || model.InspectDate == "null") ? "" : Convert.ToDateTime(model.InspectDate).ToString("yyyy-MM-dd");
                        model.DateRemovedFromService = (string.IsNullOrEmpty(model.DateRemovedFromService) || model.DateRemovedFromService == "null") ? "" : Convert.ToDateTime(model.DateRemovedFromService).ToString("yyyy-MM-dd");
                        model.CalibrationDueDate = (string.IsNullOrEmpty(model.CalibrationDueDate) || model.CalibrationDueDate == "null") ? "" : Convert.ToDateTime(model.CalibrationDueDate).ToString("yyyy-MM-dd");
                        model.IssueDate = (string.IsNullOrEmpty(model.IssueDate) || model.IssueDate == "null") ? "" : Convert.ToDateTime(model.IssueDate).ToString("yyyy-MM-dd");
                        model.ServiceDate = (string.IsNullOrEmpty(model.ServiceDate) || model.ServiceDate == "null") ? "" : Convert.ToDateTime(model.ServiceDate).ToString("yyyy-MM-dd");
                        model.TestCertDate = (string.IsNullOrEmpty(model.TestCertDate) || model.TestCertDate == "null") ? "" : Convert.ToDateTime(model.TestCertDate).ToString("yyyy-MM-dd");

                        // Handled apart from the other dates: whitespace and "null" in any case or
                        // with padding count as missing. TryParse under en-US turns unparseable
                        // text into "" instead of throwing, so this field never aborts the model's
                        // normalization.
                        if (string.IsNullOrWhiteSpace(model.DateLastThInspection) || model.DateLastThInspection.Trim().ToLower() == "null")
                        {
                            model.DateLastThInspection = "";
                        }
                        else
                        {
                            var culture = new System.Globalization.CultureInfo("en-US");
                            if (DateTime.TryParse(model.DateLastThInspection, culture, System.Globalization.DateTimeStyles.None, out var parsedDateLastThInspection))
                            {
                                model.DateLastThInspection = parsedDateLastThInspection.ToString("yyyy-MM-dd");
                            }
                            else
                            {
                                model.DateLastThInspection = ""; // Handle invalid date strings
                            }
                        }
                        // Audit values already on the model, for example ones that came from the
                        // server, are kept; the logged-in user and the current time fill only what
                        // is missing.
                        model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy : GetLoginParameter.UserId;
                        if (model.ModifiedOn == null)
                        {
                            model.ModifiedOn = DateTime.Now;
                        }
                        // Rows with no SyncId take their Id as text, so each row in the batch
                        // carries a SyncId.
                        model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                        if (model.CreatedOn == null)
                        {
                            model.CreatedOn = DateTime.Now;
                        }
                        model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    }
                    catch (Exception)
                    {

                    }
                }
                // The list is inserted even if some models failed normalization above.
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Saves one model and returns 1 on success or 0 otherwise. Only null or empty dates count
        /// as missing here. Any other date text must parse under en-US, unlike the current-culture
        /// parse in BulkInsertUpdate, or the call logs the error and returns 0 without writing
        /// anything.
        /// </summary>
        public int InsertUpdate(InspectionItemModel model)
        {
            int result = 0;
            try
            {
                // Prefixing "" turns a null value into "" before the emptiness test.
                model.InspectDate = string.IsNullOrEmpty("" + model.InspectDate) ? "" : Convert.ToDateTime(model.InspectDate, new System.Globalization.CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.DateRemovedFromService = string.IsNullOrEmpty("" + model.DateRemovedFromService) ? "" : Convert.ToDateTime(model.DateRemovedFromService, new System.Globalization.CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.CalibrationDueDate = string.IsNullOrEmpty("" + model.CalibrationDueDate) ? "" : Convert.ToDateTime(model.CalibrationDueDate, new System.Globalization.CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.IssueDate = string.IsNullOrEmpty("" + model.IssueDate) ? "" : Convert.ToDateTime(model.IssueDate, new System.Globalization.CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.ServiceDate = string.IsNullOrEmpty("" + model.ServiceDate) ? "" : Convert.ToDateTime(model.ServiceDate, new System.Globalization.CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.TestCertDate = string.IsNullOrEmpty("" + model.TestCertDate) ? "" : Convert.ToDateTime(model.TestCertDate, new System.Globalization.CultureInfo("en-US")).ToString("yyyy-MM-dd");

                // Same rules as in BulkInsertUpdate: blank or "null" becomes "", unparseable text
                // becomes "", and any valid value becomes yyyy-MM-dd.
                if (string.IsNullOrWhiteSpace(model.DateLastThInspection) || model.DateLastThInspection.Trim().ToLower() == "null")
                {
                    model.DateLastThInspection = "";
                }
                else
                {
                    var culture = new System.Globalization.CultureInfo("en-US");
                    if (DateTime.TryParse(model.DateLastThInspection, culture, System.Globalization.DateTimeStyles.None, out var parsedDateLastThInspection))
                    {
                        model.DateLastThInspection = parsedDateLastThInspection.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        model.DateLastThInspection = ""; // Handle invalid date strings
                    }
                }

                model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy : GetLoginParameter.UserId;
                // ModifiedOn is always replaced here, unlike in BulkInsertUpdate. IsUpdated = 1 is
                // one of the conditions Count(true) treats as unsynced.
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                // A row counts as an update only if its Id is positive and present in the table.
                // Any other model is inserted as new.
                bool isUpdate = model.Id > 0 && SQLite.Exists(TABLE_NAME, model.Id);

                if (isUpdate)
                {
                    var update = SQLite.Update(TABLE_NAME, model);
                    // A non-null return from SQLite.Update is taken as success.
                    if (update != null)
                        result++;
                }
                else
                {
                    // Id is cleared so the insert assigns a fresh one; a model carrying an Id that
                    // is not in the table is therefore not stored under that Id.
                    model.Id = 0;
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // For a new model with no SyncId, the line above set SyncId to the Id's text,
                    // which is "0". Once Insert returns the new Id, for example 57, SyncId becomes
                    // "57" and the row is written again, so Sync can match server results back to
                    // it.
                    model.Id = SQLite.Insert(TABLE_NAME, model);
                    if (model.Id > 0)
                    {
                        model.SyncId = model.Id.ToString();
                        SQLite.Update(TABLE_NAME, model);
                        result++;
                    }
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.InsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Removes every ItemMaster row through SQLite.ClearTable. There is no try here, so
        /// exceptions reach the caller.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row stays in ItemMaster with IsDeleted = 1 and IsUpdated = 1, so
        /// Count(true) reports it until the deletion is synced. A model whose Id is not in the
        /// table is inserted as a new deleted row.
        /// </summary>
        public int Delete(InspectionItemModel model)
        {
            model.IsDeleted = 1;
            var result = InsertUpdate(model);
            return result;
        }

        /// <summary>
        /// Remove a locally-created item that was never pushed (ItemId=0). Prevents "Serial No Taken".
        /// </summary>
        public int DeleteNeverSynced(int localId)
        {
            // A non-positive id returns 0 without touching the database. The WHERE clause also
            // requires ItemId to be null or 0, so a row that already holds a server ItemId is left
            // in place.
            if (localId <= 0) return 0;
            return SQLiteHelper.ExecuteQuery($"DELETE FROM ItemMaster WHERE Id = {localId} AND IFNULL(ItemId,0) = 0");
        }


        /// <summary>
        /// The optional model is handed to SQLite.GetAll as a filter, and a null model is passed
        /// through as null. On an exception the empty list created above is returned.
        /// </summary>
        public List<InspectionItemModel> Get(InspectionItemModel model = null)
        {
            List<InspectionItemModel> list = new List<InspectionItemModel>();
            try
            {
                list = SQLite.GetAll<InspectionItemModel>(TABLE_NAME, model);
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.Get()");
            }

            return list;
        }

        /// <summary>
        /// Distinct, non-deleted serial numbers held in the local ItemMaster, optionally limited to a subcategory.
        /// </summary>
        public List<string> GetDistinctSerialNos(int subCategoryId)
        {
            try
            {
                // SQL excludes deleted rows and blank serials, but its DISTINCT compares untrimmed
                // text with case. The LINQ chain below trims and de-duplicates case-insensitively,
                // so " AB1", "ab1" and "AB1 " collapse to one entry.
                var sql =
                    "SELECT DISTINCT SerialNo FROM ItemMaster WHERE SerialNo IS NOT NULL AND TRIM(SerialNo) <> '' AND IFNULL(IsDeleted,0) = 0";
                // A subCategoryId of 0 or less applies no subcategory filter.
                if (subCategoryId > 0)
                    sql += " AND SubCategoryId = " + subCategoryId;
                sql += " ORDER BY SerialNo";

                // A null result from GetAll is treated as an empty list, and null rows or blank
                // serials are dropped again before trimming.
                var rows = SQLite.GetAll<InspectionItemModel>("", sql) ?? new List<InspectionItemModel>();
                return rows.Where(x => x != null && !string.IsNullOrWhiteSpace(x.SerialNo))
                           .Select(x => x.SerialNo.Trim())
                           .Distinct(StringComparer.OrdinalIgnoreCase)
                           .OrderBy(x => x)
                           .ToList();
            }
            catch (Exception e)
            {
                CommonMethods.LogError(e.Message, "ItemMaster.GetDistinctSerialNos()");
                return new List<string>();
            }
        }

        /// <summary>
        /// Rows that synced to the server (ItemId > 0), match the job/subcategory stamp,
        /// and have no HLL_Item_Inspection row yet.
        /// </summary>
        public List<InspectionItemModel> GetWithoutHelideckInspection(int subCategoryId, int jobNo)
        {
            try
            {
                // Selects rows that are not deleted, already have a server ItemId and a non-blank
                // serial, and have no HLL_Item_Inspection row with the same positive ItemId. The
                // subquery refers to ItemMaster.ItemId for the outer row.
                var sql =
                @"SELECT * FROM ItemMaster
WHERE IFNULL(IsDeleted,0) = 0
AND IFNULL(ItemId,0) > 0
AND SerialNo IS NOT NULL AND TRIM(SerialNo) <> ''
AND NOT EXISTS (
    SELECT 1 FROM HLL_Item_Inspection h
    WHERE IFNULL(h.ItemId,0) > 0 AND h.ItemId = ItemMaster.ItemId
)";
                if (subCategoryId > 0)
                    sql += " AND SubCategoryId = " + subCategoryId;
                // Rows with no job (null or 0) pass the job filter as well as rows on the given
                // job, so rows not yet stamped with a job appear for any job.
                if (jobNo > 0)
                    sql += " AND (IFNULL(JobNo,0) = 0 OR JobNo = " + jobNo + ")";
                sql += " ORDER BY SerialNo";

                return SQLite.GetAll<InspectionItemModel>("", sql) ?? new List<InspectionItemModel>();
            }
            catch (Exception e)
            {
                CommonMethods.LogError(e.Message, "ItemMaster.GetWithoutHelideckInspection()");
                return new List<InspectionItemModel>();
            }
        }

        /// <summary>
        /// Whether another ItemMaster row already uses this SerialNo for this subcategory.
        /// Includes unsynced rows (ItemId=0) so check-before-add catches rows the server knows
        /// nothing about yet.
        /// </summary>
        public bool SerialNoTaken(string serialNo, int subCategoryId, int jobNo, int exceptLocalId)
        {
            // A blank serial is reported as not taken without querying.
            if (string.IsNullOrWhiteSpace(serialNo))
                return false;
            try
            {
                // Both sides are trimmed and lowercased, so "ab-1 " matches "AB-1", while internal
                // spaces still count. Deleted rows are ignored, and unsynced rows are included
                // because ItemId is not tested. The serial is bound as a parameter, and the id
                // filters are appended as numbers.
                var sql =
                @"SELECT COUNT(1) FROM ItemMaster
WHERE IFNULL(IsDeleted,0) = 0
AND SerialNo IS NOT NULL
AND LOWER(TRIM(SerialNo)) = LOWER(TRIM(@name))";
                if (subCategoryId > 0)
                    sql += " AND SubCategoryId = " + subCategoryId;
                if (jobNo > 0)
                    sql += " AND (IFNULL(JobNo,0) = 0 OR JobNo = " + jobNo + ")";
                // Leaves out the row being edited, so saving an existing item does not find its
                // own serial.
                if (exceptLocalId > 0)
                    sql += " AND Id <> " + exceptLocalId;

                using (SQLiteConnection con = Connections.GetSqliteConnection())
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(sql, con))
                    {
                        cmd.Parameters.AddWithValue("@name", serialNo.Trim());
                        // COUNT(1) > 0 means some other row already uses the serial. If the query
                        // throws, the catch returns false, which reads as not taken.
                        return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                }
            }
            catch (Exception e)
            {
                CommonMethods.LogError(e.Message, "ItemMaster.SerialNoTaken()");
                return false;
            }
        }


        /// <summary>
        /// Assign current equipment group (subcategory) and job to a master row so offline fetch filters match
        /// and {@see Sync} posts the correct header.
        /// </summary>
        public int StampSubCategoryAndJob(int localItemMasterId, int subCategoryId, int jobNo)
        {
            try
            {
                // Returns 0 without writing when either id is non-positive. jobNo is written as
                // given, including 0, and rows with job 0 match any job in the filters above.
                if (localItemMasterId <= 0 || subCategoryId <= 0)
                    return 0;
                return SQLiteHelper.ExecuteQuery(
                    $"UPDATE ItemMaster SET SubCategoryId = {subCategoryId}, JobNo = {jobNo} WHERE Id = {localItemMasterId}");
            }
            catch (Exception e)
            {
                CommonMethods.LogError(e.Message, "ItemMaster.StampSubCategoryAndJob()");
                return 0;
            }
        }

        /// <summary>
        /// After a successful HEADER sync, align child tables that still key off ItemMasterId with the new server ItemId.
        /// </summary>
        public int StampChildServerItemIds(int localItemMasterId, int serverItemId)
        {
            try
            {
                if (localItemMasterId <= 0 || serverItemId <= 0)
                    return 0;
                // Three statements run in one ExecuteQuery call. Pictures are re-pointed whatever
                // ItemId they hold, Inspection_Results only where ItemId is still 0, and
                // Corrective_Actions by LocalItemId. Sync performs these same updates and more.
                return SQLiteHelper.ExecuteQuery(
                    "UPDATE Inspection_Item_Pictures SET ItemId = " + serverItemId + " WHERE ItemMasterId = " + localItemMasterId + ";" +
                    "UPDATE Inspection_Results SET ItemId = " + serverItemId + " WHERE ItemId = 0 AND ItemMasterId = " + localItemMasterId + ";" +
                    "UPDATE Corrective_Actions SET ItemID = " + serverItemId + " WHERE LocalItemId = " + localItemMasterId + ";");
            }
            catch (Exception e)
            {
                CommonMethods.LogError(e.Message, "ItemMaster.StampChildServerItemIds()");
                return 0;
            }

        }

        public InspectionItemModel GetFirst(int subCategoryId)
        {
            try
            {
                // Returns the row with the smallest Id in the subcategory, with no IsDeleted
                // filter. It returns null when there is none or when the query throws.
                List<InspectionItemModel> list = SQLite.GetAll<InspectionItemModel>(TABLE_NAME, "SELECT * FROM ITEMMASTER WHERE Id IN (SELECT MIN(ID) FROM ITEMMASTER WHERE SubCategoryId = " + subCategoryId + ")");
                if (list != null && list.Count > 0)
                    return list[0];
                return null;
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.GetFirst()");
            }

            return null;
        }

        /// <summary>
        /// Returns whether an item with this serial number already exists in the subcategory.
        /// </summary>
        /// <param name="serialNo"></param>
        /// <param name="subCategoryId"></param>
        /// <returns></returns>
        public bool IsExists(string serialNo, int subCategoryId)
        {
            int c = 0;
            try
            {
                // The serial match ignores case and every space, not only leading or trailing
                // ones, so "AB 12" matches "ab12". Deleted rows are counted too, which differs
                // from SerialNoTaken. A null serial is bound as "".
                var q = "SELECT COUNT(*) FROM ItemMaster WHERE LOWER(REPLACE(TRIM(SerialNo), ' ', ''))  = LOWER(REPLACE(TRIM(@serialNo), ' ', ''))  AND SubCategoryId = " + subCategoryId;
                using (SQLiteConnection con = Connections.GetSqliteConnection())
                {
                    con.Open();
                    using (var cmd = new SQLiteCommand(q, con))
                    {
                        cmd.Parameters.AddWithValue("@serialNo", serialNo ?? "");
                        var res = cmd.ExecuteScalar();
                        if (res != null)
                            c = Convert.ToInt32(res);
                    }
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.Get()");
            }
            // A count of 0 gives false, and any positive count gives true.
            return Convert.ToBoolean(c);
        }

        public int Count(bool unSync)
        {
            int c = 0;
            try
            {
                var q = "SELECT COUNT(*) FROM ItemMaster";
                // Unsynced means a row with no SyncId, or one still flagged IsUpdated or
                // IsDeleted. Every save through InsertUpdate sets IsUpdated, so such rows are
                // counted until that flag is reset.
                if (unSync) q = "SELECT COUNT(*) FROM ItemMaster WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var res = SQLite.RunQuery(q);
                if (res != null)
                    c = Convert.ToInt32(res);
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.Get()");
            }
            return c;
        }

        public CategoryModel GETCatIds(int CategoryTypeId)
        {
            // Returns the first joined row the reader yields; with no ORDER BY, which subcategory
            // comes back for a category type with several is not fixed. It returns null when there
            // is no match or on error.
            CategoryModel model = null;
            try
            {
                using (SQLiteConnection con = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    con.Open();
                    string q = @"select sc.Id as SubCategoryId, cat.CategoryId 
                             from Category cat
                             INNER JOIN SubCategory sc on sc.CategoryId = cat.CategoryId
                             where cat.CategoryTypeId = @CategoryTypeId";

                    using (SQLiteCommand cmd = new SQLiteCommand(q, con))
                    {
                        cmd.Parameters.AddWithValue("@CategoryTypeId", CategoryTypeId);

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                model = new CategoryModel()
                                {
                                    SubCategoryId = reader.GetInt32(reader.GetOrdinal("SubCategoryId")),
                                    CategoryId = reader.GetInt32(reader.GetOrdinal("CategoryId")),
                                };
                            }
                        }
                    }
                    // Not strictly needed, since leaving the using block disposes the connection
                    // anyway.
                    con.Close();
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.Get()");
            }
            return model;
        }


        /// <summary>
        /// Requests one page of items for the rig and job, 10000 per page by default. Only a
        /// response with Success set is returned. A failed, null or throwing call yields an empty
        /// response whose InspectionItems list is empty, so callers can iterate it without a null
        /// check.
        /// </summary>
        public BulkItemsListResponse Fetch(int rigId, int jobNo, int pagenumber = 1, int maxrecords = 10000)//10000
        {
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("rigId", rigId);
                parameters.Add("jobNo", jobNo);
                parameters.Add("pageNumber", pagenumber);
                parameters.Add("maxRecords", maxrecords);
                BulkItemsListResponse res = ApiHelper.Execute<BulkItemsListResponse>("api/InspectionItems/GetItemsInBulk", Method.GET, "", parameters);
                if (res.Success)
                {
                    return res;
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.Fetch()");
            }
            return new BulkItemsListResponse() { InspectionItems = new List<BulkItemResponse>() };
        }

        /// <summary>
        /// Runs the action on the UI thread. Kept out of Sync so that Sync itself names no WPF type.
        /// </summary>
        private static void OnUiThread(Action action) => System.Windows.Application.Current.Dispatcher.Invoke(action);

        /// <summary>
        /// Posts the rows and returns how many results came back without error. It returns 0 when
        /// the response is null, and -1 on an exception, even if some local tables were already
        /// updated by then.
        /// </summary>
        public int Sync(List<InspectionItemModel> list, bool showLog = false)
        {
            int result = 0;
            try
            {
                // The request copies are paired with the source rows by index, so list and
                // cloneList must keep the same order and count.
                var cloneList = CommonMethods.CopyToList<InspectionItemRequestModel>(list);
                /// Update RigId and Jobnumber from fetched data other wise posted data will be removed by the server
                /// in case of insert the latest customer (fetched data) and job number is required otherwise data
                /// will rejected on the server side and will be treat as unauthorized
                for (int i = 0; i < cloneList.Count; i++)
                {
                    var data = cloneList[i];
                    var sourceData = i < list.Count ? list[i] : null;
                    if (sourceData != null)
                    {
                        data.Id = sourceData.Id;
                        data.ItemId = sourceData.ItemId;
                        data.ItemType = sourceData.ItemType;
                        data.SubCategoryId = sourceData.SubCategoryId;
                        // Rows with no job or rig take the values in FetchDataParam. The comment
                        // above notes that the server rejects items without the fetched customer
                        // and job.
                        data.JobNo = sourceData.JobNo <= 0 ? FetchDataParam.jobNo.ToString() : sourceData.JobNo.ToString();
                        data.RigId = data.RigId > 0 ? data.RigId : FetchDataParam.rigId;
                        // SyncId is set to the local Id and written back to the source row. For
                        // example, local row 57 is sent with SyncId "57", and the server's result
                        // for it carries "57" so it can be matched below.
                        data.SyncId = data.SyncId = sourceData.Id.ToString();
                        sourceData.SyncId = data.SyncId;
                    }
                    else
                    {
                        data.RigId = data.RigId == 0 ? FetchDataParam.rigId : data.RigId;
                        data.SyncId = data.SyncId = data.Id.ToString();
                    }
                    // A missing SubCategoryId is only logged; the row is still sent.
                    if (!(data.SubCategoryId > 0))
                    {
                        CommonMethods.LogError(
                            "INSPECTION_ITEMS Sync blocked: SubCategoryId=0 (server rejects). SyncId=" + data.SyncId,
                            "ItemMaster.Sync()");
                    }
                    // Placeholder zeros are turned into "" or null, and missing creation audit
                    // values fall back to the modification values.
                    data.StandardId = data.StandardId == "0" ? "" : data.StandardId;
                    data.ManufacturerId = data.ManufacturerId == 0 ? null : data.ManufacturerId;
                    data.CreatedBy = string.IsNullOrEmpty(data.CreatedBy) ? data.ModifiedBy : data.CreatedBy;
                    data.CreatedOn = data.CreatedOn == DateTime.MinValue ? data.ModifiedOn : data.CreatedOn;

                }

                Dictionary<string, object> param = new Dictionary<string, object>();
                // The server expects the rows under the key "InspectionItemList".
                param.Add("InspectionItemList", cloneList);
                string json = JsonConvert.SerializeObject(param);
                var res = ApiHelper.Execute<List<SyncResult>>("api/inspectionItems/saveInspectionItems", Method.POST, json);
                if (res == null)
                    return result;

                foreach (var item in res)
                {
                    if (item.ErrorOccured)
                    {
                        // When showLog is set, the server's error text is shown in a modal dialog
                        // on the UI thread. The Dispatcher.Invoke call waits until the user closes
                        // it before the loop goes on.
                        if (showLog)
                        {
                            OnUiThread(delegate ()
                            {
                                new Views.frmMessageBox() { Message = item.ErrorMessage, BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                            });
                        }
                        // Failed results are stored through SyncResult.Save; they do not count
                        // toward the returned total.
                        item.Save();
                    }
                    else
                    {
                        result++;

                        // Uses the SyncId from the server. When that is blank and exactly one row
                        // was sent, it falls back to that row's Id. When it is blank with several
                        // rows sent, the result is counted but nothing local is updated.
                        var syncKey = string.IsNullOrWhiteSpace(item.SyncId)
                            ? (list.Count == 1 ? list[0].Id.ToString() : null)
                            : item.SyncId;
                        if (string.IsNullOrWhiteSpace(syncKey))
                        {
                            // Bulk sync row had empty SyncId; child item/unit updates below are keyed by SyncId.
                            continue;
                        }

                        item.SyncId = syncKey;
                        /// after sync found remove the old one
                        var existing = new SyncResult().GetAll();
                        // Rewrites the stored sync results, so no entry with this SyncId and entity is kept.
                        existing = existing.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(existing);
                        // Writes the server's EntityId into the ItemId column of the local row
                        // identified by syncKey.
                        SQLite.UpdateSyncResult(TABLE_NAME, "ItemId", item.EntityId, syncKey);
                        // Also updates the in-memory model, so the caller sees the server ItemId
                        // without re-reading. A single-row sync always resolves to that row.
                        var parent = list.FirstOrDefault(r =>
                            r.Id.ToString() == syncKey ||
                            (!string.IsNullOrWhiteSpace(r.SyncId) && r.SyncId == syncKey));
                        if (parent == null && list.Count == 1)
                            parent = list[0];
                        if (parent != null && !string.IsNullOrWhiteSpace(item.EntityId))
                        {
                            // Convert.ToInt32 throws on a non-numeric EntityId, and the outer
                            // catch then makes the method return -1.
                            parent.ItemId = Convert.ToInt32(item.EntityId);
                            parent.SyncId = syncKey;
                        }
                        // The child-table updates below need numeric ids on both sides; otherwise
                        // the result stays counted and only ItemMaster was updated.
                        if (!int.TryParse(item.EntityId, out int serverId) || !int.TryParse(syncKey, out int localKey))
                            continue;
                        // Example: with serverId 9001 and localKey 57, picture rows with
                        // ItemMasterId 57 get ItemId 9001. The picture, CertID,
                        // HLL_Item_Inspection and corrective-action updates are batched into cmd;
                        // the other tables get separate calls.
                        string cmd = "Update Inspection_Item_Pictures Set ItemId = " + serverId + " where ItemMasterId = " + localKey + ";";
                        if (item.AutoNumber > 0)
                            cmd += "Update ItemMaster Set CertID = " + item.AutoNumber + " where id = " + localKey + ";";
                        cmd += "UPDATE HLL_Item_Inspection SET ItemId = " + serverId + " WHERE mItemId = " + localKey + ";";
                        // Limited to ItemId = 0, so results that already carry a server id are not
                        // overwritten.
                        var updateInspResult = "UPDATE Inspection_Results SET ItemId = " + serverId + " WHERE ItemId = 0 AND ItemMasterId = " + localKey + ";";
                        SQLiteHelper.ExecuteQuery(updateInspResult);
                        // Lifting-media rows capture ItemId=0 when the user uploads a picture
                        // during a fresh INSERT; back the local id out for any media still
                        // tied to this row so the next media-sync passes the correct serverItemId.
                        string updateLiftingMedia = "UPDATE CraneLiftingMedia SET ItemId = " + serverId + " WHERE ItemMasterId = " + localKey + ";";
                        SQLiteHelper.ExecuteQuery(updateLiftingMedia);
                        cmd += "Update Corrective_Actions Set ItemID = " + serverId + " where LocalItemId = " + localKey + ";";
                        int n = SQLiteHelper.ExecuteQuery(cmd);
                        // Also update any InspectionItems_Units that were inserted with LocalItemId only
                        string updUnits = "UPDATE InspectionItems_Units SET ItemId = " + serverId + " WHERE LocalItemId = " + localKey + ";";
                        SQLiteHelper.ExecuteQuery(updUnits);
                        // Also stamp ContainerEquipment.ItemId so the pending units row
                        // (which uses container_equipment_id for re-resolution) aligns with
                        // the newly-known server item id after a full-sync.
                        string updCE = "UPDATE ContainerEquipment SET ItemId = " + serverId + " WHERE LocalItemId = " + localKey + ";";
                        SQLiteHelper.ExecuteQuery(updCE);
                    }
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Posts the deleted ids under "Ids" and, for each successful result, clears older stored
        /// results with the same SyncId and entity. It then hard-deletes local rows matched by the
        /// server ItemId, not the local Id. A null response throws inside the try, so the method
        /// returns -1.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int result = 0;
            try
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("Ids", list);

                string json = JsonConvert.SerializeObject(param);
                var response = ApiHelper.Execute<List<SyncResult>>("api/InspectionItems/DeleteInspectionItems", Method.POST, json);
                foreach (var item in response)
                {
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        result++;
                        var existing = new SyncResult().GetAll();
                        existing = existing.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(existing);
                        if (!int.TryParse(item.EntityId, out int deletedItemId))
                            continue;
                        // Corrective-action pictures are deleted first because the subquery finds
                        // them through Corrective_Actions rows, which the next statement removes.
                        var cmd = @"Delete From Corrective_Actions_Pictures Where carId in (Select carId from Corrective_Actions Where ItemId = " + deletedItemId + ");";
                        cmd += @"Delete FROM  Corrective_Actions Where ItemId = " + deletedItemId + ";";
                        cmd += @"DELETE FROM  Inspection_Item_Pictures where ItemId = " + deletedItemId + ";";
                        cmd += @"DELETE FROM  ItemMaster where ItemId = " + deletedItemId + ";";
                        var n = SQLiteHelper.ExecuteQuery(cmd);
                    }
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                CommonMethods.LogError(error, "ItemMaster.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Replaces the InspectionItems_Units rows for the given local item id and server item id.
        /// </summary>
        public int SaveInspectionItemsUnits(int localItemId, int serverItemId, List<InspectionItemsUnitsModel> newLinks)
        {
            // Makes the unit links of one item match newLinks, gathering existing rows by local id
            // and, when known, by server id without duplicate Ids. The return value counts inserts
            // only. For example, existing assets {1,2} and new links {2,3}: the row for 1 is
            // deleted, 2 is kept, 3 is inserted, and the method returns 1.
            int insertedCount = 0;
            try
            {
                // Get existing units rows tied to this local id
                var existingLocal = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {localItemId}");
                // If server id is known, also merge in any rows keyed by server ItemId
                if (serverItemId > 0)
                {
                    var existingServer = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE ItemId = {serverItemId}");
                    var existingLocalIds = existingLocal.Select(l => l.Id).ToHashSet();
                    foreach (var s in existingServer)
                    {
                        if (!existingLocalIds.Contains(s.Id))
                            existingLocal.Add(s);
                    }
                }

                // If caller passed no new links, this means all links should be removed
                if (newLinks == null || !newLinks.Any())
                {
                    foreach (var e in existingLocal)
                        SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE Id = {e.Id}");
                    return insertedCount;
                }

                // Remove rows that are no longer present in newLinks
                    var newAssetIds = newLinks.Select(l => l.AssetInventoryId).ToHashSet();
                // Each row whose AssetInventoryId is not among the new links is deleted by its Id,
                // one statement per row.
                foreach (var e in existingLocal)
                {
                    if (!newAssetIds.Contains(e.AssetInventoryId))
                        SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE Id = {e.Id}");
                }

                // Insert only new rows that don't already exist for this asset
                var existingLocalAssetIds = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {localItemId}")
                    .Concat(serverItemId > 0 ? SQLite.GetAll2<InspectionItemsUnitsModel>("SELECT * FROM InspectionItems_Units WHERE ItemId = @serverItemId", new { serverItemId }) : new List<InspectionItemsUnitsModel>())
                    .Select(l => l.AssetInventoryId.Value).ToHashSet();
                // The asset set was read again after the deletions, so it holds only surviving
                // rows. A null AssetInventoryId, on a row or a link, throws, and the catch stops
                // any further inserts.
                foreach (var link in newLinks)
                {
                    if (existingLocalAssetIds.Contains(link.AssetInventoryId.Value))
                        continue;
                    // New rows are tied to the local id and to the server id when it is known (0
                    // otherwise), and are flagged IsUpdated = 1 for upload.
                    link.LocalItemId = localItemId;
                    link.ItemId = serverItemId > 0 ? serverItemId : 0;
                    link.CreatedBy = GetLoginParameter.UserId;
                    link.CreatedById = GetLoginParameter.UserId;
                    link.CreatedOn = DateTime.Now;
                    link.ModifiedBy = GetLoginParameter.UserId;
                    link.ModifiedById = GetLoginParameter.UserId;
                    link.ModifiedOn = DateTime.Now;
                    link.IsUpdated = 1; // Mark for sync
                    link.SyncId = null; // Will be set after successful sync
                    link.Id = SQLite.Insert("InspectionItems_Units", link);
                    if (link.Id > 0)
                    {
                        // After insert, SyncId is set to the new local Id, which is what
                        // SyncInspectionItemsUnits matches server results against.
                        SQLiteHelper.ExecuteQuery($"UPDATE InspectionItems_Units SET SyncId = '{link.Id}' WHERE Id = {link.Id}");
                        insertedCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "InspectionItem.SaveInspectionItemsUnits");
            }
            return insertedCount;
        }

        /// <summary>
        /// Syncs the given InspectionItems_Units rows to the server and updates local rows
        /// with server-assigned IDs.
        /// </summary>
        public int SyncInspectionItemsUnits(List<InspectionItemsUnitsModel> list)
        {
            int result = 0;
            try
            {
                // An empty or null list returns 0 without calling the server.
                if (list == null || !list.Any()) return 0;

                // Ensure SyncId is set for all items
                foreach (var item in list)
                {
                    // Overwrites each SyncId with the local Id, so a server result's SyncId parses
                    // back to the row to update.
                    item.SyncId = item.Id.ToString();
                }

                var cloneList = CommonMethods.CopyToList<InspectionItemsUnitsRequestModel>(list);
                foreach (var data in cloneList)
                {
                    // Find the corresponding model by matching SyncId
                    var correspondingModel = list.FirstOrDefault(l => l.SyncId == data.SyncId);
                    // ItemId comes from the matching source row, or 0 if none matches. Creator and
                    // modifier ids are always the logged-in user.
                    data.ItemId = correspondingModel?.ItemId ?? 0;
                    data.CreatedById = GetLoginParameter.UserId;
                    data.ModifiedById = GetLoginParameter.UserId;
                }

                Dictionary<string, object> param = new Dictionary<string, object> { { "InspItemUnitsList", cloneList } };
                string json = JsonConvert.SerializeObject(param);
                // If the response is null, the foreach below throws and the catch makes the method
                // return -1.
                var res = ApiHelper.Execute<List<SyncResult>>("api/inspectionItems/SaveInspectionItemUnits", Method.POST, json);

                foreach (var item in res)
                {
                    if (item.ErrorOccured)
                    {
                        // Failed results are stored through SyncResult.Save, and their local rows
                        // keep IsUpdated set.
                        item.Save();
                    }
                    else
                    {
                        result++;
                        // Update local row with server-assigned InspectionItemsUnitsId
                        if (int.TryParse(item.SyncId, out int localId) && int.TryParse(item.EntityId, out int serverUnitsId))
                        {
                            // Only update InspectionItemsUnitsId, preserve ItemId
                            string updateQuery = $@"UPDATE InspectionItems_Units 
                            SET InspectionItemsUnitsId = {serverUnitsId}, 
                                IsUpdated = 0 
                            WHERE Id = {localId}";
                            // Stores the server id for the link and clears IsUpdated. ItemId is
                            // not touched here; Sync updates it by LocalItemId.
                            SQLiteHelper.ExecuteQuery(updateQuery);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "InspectionItem.SyncInspectionItemsUnits");
                result = -1;
            }
            return result;
        }

        #endregion

    }
}
