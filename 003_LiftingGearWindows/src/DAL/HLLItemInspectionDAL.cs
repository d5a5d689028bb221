/*
 * Keeps a local SQLite table of helideck inspection rows in step with a remote HelideckInspection
 * API. Local edits go through InsertUpdate, which marks a row dirty. GetPendingForSync selects
 * dirty rows, and Sync posts them and writes the returned server ids back. Fetch downloads server
 * rows, BulkInsertUpdate stores them and clears their dirty flag, and LinkLocalItemMasterIds and
 * EnsureServerItemId tie each row to ItemMaster through the server ItemId and the local mItemId.
 * The static _schemaEnsured flag makes the column migration run until it first succeeds in a
 * process, and most methods log exceptions and return 0, -1, null or an empty list instead of
 * throwing.
 */
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using Zentanor.CodeBlocks.SQLiteManager;

#region Imports

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using RestSharp;
using Newtonsoft.Json;

#endregion

namespace LiftingGear_Windows.DAL
{
    public class HLLItemInspectionDAL
    {
        /// <summary>
        /// Used only by the SQLite wrapper calls; the raw SQL strings below spell the table name
        /// out themselves, so renaming the table means changing both.
        /// </summary>
        private const string TABLE_NAME = "HLL_Item_Inspection";
        /// <summary>
        /// Shared by every instance; stays false until all four columns have been checked or added
        /// without error, so a failed migration is retried on the next call.
        /// </summary>
        private static bool _schemaEnsured;

        // ── Schema auto-migration (so that updated client builds don't break on older DBs) ──
        public static void EnsureSchema()
        {
            // Cheap early exit, because most public methods call EnsureSchema before touching the
            // table.
            if (_schemaEnsured) return;
            try
            {
                // Each column gets NOT NULL with DEFAULT 0 because SQLite only allows adding a NOT
                // NULL column when a non-null default is given; existing rows then read 0.
                EnsureColumn("JobNo", "INTEGER NOT NULL DEFAULT 0");
                EnsureColumn("RigId", "INTEGER NOT NULL DEFAULT 0");
                EnsureColumn("InspectorId", "INTEGER NOT NULL DEFAULT 0");
                EnsureColumn("IsUpdated", "INTEGER NOT NULL DEFAULT 0");
                // Reached only when no EnsureColumn call threw, since EnsureColumn rethrows after
                // logging.
                _schemaEnsured = true;
            }
            catch (Exception ex)
            {
                // The error is swallowed here, so callers carry on even if a column is still
                // missing and later queries may fail.
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.EnsureSchema()");
            }
        }

        private static void EnsureColumn(string columnName, string columnDefinition)
        {
            try
            {
                var info = SQLiteHelper.ExecuteTable("PRAGMA table_info(HLL_Item_Inspection);");
                // A null result skips the check and falls through to the ALTER, which then fails
                // if the column already exists.
                if (info != null)
                {
                    foreach (DataRow row in info.Rows)
                    {
                        // The match ignores case, so an existing "jobno" column counts as "JobNo"
                        // and is not added twice.
                        if (string.Equals(Convert.ToString(row["name"]), columnName,
                            StringComparison.OrdinalIgnoreCase))
                            return;
                    }
                }

                // The column name and definition are concatenated straight into the statement;
                // EnsureSchema passes only fixed literals.
                SQLiteHelper.ExecuteQuery("ALTER TABLE HLL_Item_Inspection ADD COLUMN " + columnName + " " +
                                          columnDefinition + ";", false, false);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.EnsureColumn(" + columnName + ")");
                // Rethrown so EnsureSchema stops at the first failed column and leaves
                // _schemaEnsured false.
                throw;
            }
        }

        /// <summary>
        /// Normalises reciprocal fields so desktop UI, upload and download stay consistent.
        /// - Coordinates &lt;-&gt; Position (server column is "Position")
        /// - ClassofUseId &lt;-&gt; ClassofUseName ("Class F1" &lt;-&gt; 1, also accepts F1..M6 text)
        /// </summary>
        public static void NormalizeRoundTripFields(HLLItemInspectionModel model)
        {
            // Mutates the model in place, so callers see the normalised values after the call.
            if (model == null) return;

            // Whichever of Coordinates and Position is blank is filled from the other; when both
            // are filled they are left as they are, even if they differ.
            if (string.IsNullOrWhiteSpace(model.Coordinates) && !string.IsNullOrWhiteSpace(model.Position))
                model.Coordinates = model.Position;
            else if (string.IsNullOrWhiteSpace(model.Position) && !string.IsNullOrWhiteSpace(model.Coordinates))
                model.Position = model.Coordinates;

            // A non-blank name takes priority over the id: for example "f3" parses to 3, the id
            // becomes 3 only if it was 0 or less, and the name is rewritten to "Class F3".
            if (!string.IsNullOrWhiteSpace(model.ClassofUseName))
            {
                int parsed = ParseClassOfUseId(model.ClassofUseName);
                // A name that does not parse (result 0) is left unchanged and the id is not
                // touched.
                if (parsed > 0)
                {
                    if (model.ClassofUseId <= 0) model.ClassofUseId = parsed;
                    model.ClassofUseName = FormatClassOfUseName(parsed);
                }
            }
            else if (model.ClassofUseId >= 1 && model.ClassofUseId <= 6)
            {
                // Only ids 1 to 6 produce a name; any other id leaves the blank name blank.
                model.ClassofUseName = FormatClassOfUseName(model.ClassofUseId);
            }

            // Missing job and rig numbers fall back to the values currently held in
            // FetchDataParam.
            if (model.JobNo <= 0) model.JobNo = FetchDataParam.jobNo;
            if (model.RigId <= 0) model.RigId = FetchDataParam.rigId;
        }

        public static string FormatClassOfUseName(int classOfUseId)
        {
            // Ids 1 to 4 map to F classes and 5 to 6 to M classes; anything else yields an empty
            // string.
            switch (classOfUseId)
            {
                case 1: return "Class F1";
                case 2: return "Class F2";
                case 3: return "Class F3";
                case 4: return "Class F4";
                case 5: return "Class M5";
                case 6: return "Class M6";
                default: return "";
            }
        }

        /// <summary>Parses "Class F3", "F3", "M5" etc into server id 1-6.</summary>
        public static int ParseClassOfUseId(string classOfUseName)
        {
            // 0 is the "no class" result that NormalizeRoundTripFields checks for.
            if (string.IsNullOrWhiteSpace(classOfUseName)) return 0;
            var t = classOfUseName.Trim().ToUpperInvariant();
            // Upper-casing first lets "class m5" become "CLASS M5", and then the prefix is
            // stripped to leave "M5".
            if (t.StartsWith("CLASS ")) t = t.Substring(6).Trim();

            int n;
            // F accepts 1 to 6, so "F5" returns 5 just as "M5" does.
            if (t.StartsWith("F") && int.TryParse(t.Substring(1), out n) && n >= 1 && n <= 6) return n;
            // M accepts only 5 or 6, so "M3" falls through and returns 0.
            if (t.StartsWith("M") && int.TryParse(t.Substring(1), out n) && (n == 5 || n == 6)) return n;
            return 0;
        }

        /// <summary>
        /// After inspection rows sync down, keep ItemId == server InspectionItem.Id
        /// and mItemId == local SQLite InspectionItem.Id.
        /// </summary>
        public int LinkLocalItemMasterIds()
        {
            // Holds the value returned by the set-based update, or a running count when the
            // row-by-row fallback runs.
            int linked = 0;
            try
            {
                EnsureSchema();
                // One statement re-links each row that has a server ItemId but a zero, null or
                // dangling mItemId to the highest ItemMaster.Id with the same ItemId; if no master
                // matches, the subquery yields NULL and mItemId is set to NULL.
                linked = SQLiteHelper.ExecuteQuery(
                    "UPDATE HLL_Item_Inspection AS h " +
                    "SET mItemId = (" +
                    "   SELECT i.Id FROM ItemMaster i " +
                    "   WHERE i.ItemId = h.ItemId AND i.ItemId > 0 " +
                    "   ORDER BY i.Id DESC LIMIT 1" +
                    ") " +
                    "WHERE h.ItemId > 0 AND (h.mItemId IS NULL OR h.mItemId = 0 " +
                    "     OR NOT EXISTS (SELECT 1 FROM ItemMaster i2 WHERE i2.Id = h.mItemId))",
                    false, true);
            }
            catch (Exception ex)
            {
                // If the set-based update throws, the same linking is redone row by row through
                // the InspectionItem data access class.
                try
                {
                    // Reads every row with a null filter; Get itself already turns errors into an
                    // empty list.
                    var inspections = Get() ?? new List<HLLItemInspectionModel>();
                    var dal = new InspectionItem();

                    foreach (var insp in inspections)
                    {
                        // Rows without a server ItemId cannot be matched to a master and are
                        // skipped.
                        if (insp == null || insp.ItemId <= 0) continue;

                        // Already linked and still exists locally?
                        if (insp.mItemId > 0)
                        {
                            // A row whose mItemId still finds a local master keeps its link.
                            var existing = dal.Get(new InspectionItemModel { Id = insp.mItemId }).FirstOrDefault();
                            if (existing != null) continue;
                        }

                        // Matching by server ItemId takes the first result from
                        // InspectionItem.Get, which is not necessarily the highest Id that the SQL
                        // path picks.
                        var master = dal.Get(new InspectionItemModel { ItemId = insp.ItemId }).FirstOrDefault();
                        if (master == null || master.Id <= 0) continue;

                        // The local key is mHLLId, or LocalId when mHLLId is not set; the UPDATE
                        // below targets the mHLLId column with it.
                        int localHllId = insp.mHLLId > 0 ? insp.mHLLId : insp.LocalId;
                        if (localHllId <= 0) continue;

                        SQLiteHelper.ExecuteQuery(
                            "UPDATE HLL_Item_Inspection SET mItemId = " + master.Id + " WHERE mHLLId = " + localHllId,
                            false, true);
                        // Counts rows updated by this loop, so the return value matches the
                        // fallback's own work.
                        linked++;
                    }
                }
                catch (Exception fallbackEx)
                {
                    // Both messages are logged together; linked keeps whatever count the fallback
                    // had reached before it failed.
                    CommonMethods.LogError(
                        ex.Message + " | " + fallbackEx.Message,
                        "HLL_Item_Inspection.LinkLocalItemMasterIds()");
                }
            }
            return linked;
        }

        public List<HLLItemInspectionModel> GetPendingForSync()
        {
            try
            {
                EnsureSchema();
                // A row is pending when it has no server HLLId, has no usable SyncId (null, empty
                // or "0"), or is flagged IsUpdated; IFNULL treats a null flag as clean.
                var list = SQLite.GetAll<HLLItemInspectionModel>(TABLE_NAME,
                    "SELECT * FROM HLL_Item_Inspection WHERE HLLId IS NULL OR HLLId = 0 OR SyncId IS NULL OR SyncId = '' OR SyncId = '0' OR IFNULL(IsUpdated, 0) = 1");
                // Returns an empty list rather than null, so callers can loop without checks.
                return list ?? new List<HLLItemInspectionModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.GetPendingForSync()");
                return new List<HLLItemInspectionModel>();
            }
        }

        /// <summary>
        /// Stores rows that came from the server, reusing InsertUpdate for each row and then
        /// clearing the dirty flag that InsertUpdate sets.
        /// </summary>
        public int BulkInsertUpdate(List<HLLItemInspectionModel> list)
        {
            int count = 0;
            try
            {
                EnsureSchema();
                // Called after EnsureSchema, so even an empty list still triggers the migration.
                if (list == null || list.Count == 0) return 0;

                foreach (HLLItemInspectionModel model in list)
                {
                    // The per-row try lets one bad row be logged and skipped without stopping the
                    // rest of the batch.
                    try
                    {
                        NormalizeRoundTripFields(model);

                        // Audit fields are filled only when missing, so server-supplied CreatedOn
                        // and ModifiedOn survive here, although InsertUpdate later overwrites
                        // ModifiedOn with the current time.
                        model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                        if (model.ModifiedOn == null) model.ModifiedOn = DateTime.Now;
                        if (model.CreatedOn == null) model.CreatedOn = DateTime.Now;
                        model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;

                        // A server row with no local key is looked up by HLLId and given the
                        // existing row's local key, so InsertUpdate updates that row instead of
                        // inserting a second copy.
                        if (model.HLLId > 0 && model.mHLLId <= 0 && model.LocalId <= 0)
                        {
                            var byServerId = SQLite.GetAll<HLLItemInspectionModel>(TABLE_NAME,
                                "SELECT * FROM HLL_Item_Inspection WHERE HLLId = " + model.HLLId + " LIMIT 1");
                            if (byServerId != null && byServerId.Count > 0)
                            {
                                int key = byServerId[0].mHLLId > 0 ? byServerId[0].mHLLId : byServerId[0].LocalId;
                                if (key > 0) model.mHLLId = key;
                            }
                        }

                        // A missing SyncId is taken from LocalId when there is one; otherwise it
                        // stays blank or "0".
                        if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                            model.SyncId = model.LocalId > 0 ? model.LocalId.ToString() : model.SyncId;

                        // InsertUpdate always sets IsUpdated, so the block below undoes that for
                        // rows that already carry a server id.
                        if (InsertUpdate(model) > 0)
                        {
                            int key = model.mHLLId > 0 ? model.mHLLId : model.LocalId;
                            // Only rows with both a local key and a server HLLId count as
                            // round-tripped; rows without HLLId stay dirty and are picked up by
                            // the next sync.
                            if (key > 0 && model.HLLId > 0)
                            {
                                // Clear dirty flag for rows that round-tripped from server.
                                SQLiteHelper.ExecuteQuery("UPDATE HLL_Item_Inspection SET IsUpdated = 0 WHERE mHLLId = " + key,
                                    false, true);
                                model.IsUpdated = false;
                            }
                            count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.BulkInsertUpdate()");
                    }
                }

                // Runs once after the whole batch, so new rows get linked to their local
                // ItemMaster entries in one pass.
                LinkLocalItemMasterIds();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.BulkInsertUpdate()");
            }

            return count;
        }

        /// <summary>
        /// Central write path used by BulkInsertUpdate and Delete. It normalises the model, stamps
        /// audit fields, always marks the row dirty, and then updates when a local key exists or
        /// inserts otherwise.
        /// </summary>
        public int InsertUpdate(HLLItemInspectionModel model)
        {
            int changes = 0;
            try
            {
                EnsureSchema();
                NormalizeRoundTripFields(model);

                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                // Unlike in BulkInsertUpdate, ModifiedOn is always reset to the current time.
                model.ModifiedOn = DateTime.Now;
                if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                    model.SyncId = model.LocalId > 0 ? model.LocalId.ToString() : "0";
                // Every write marks the row as needing sync, including soft deletes made through
                // Delete.
                model.IsUpdated = true;
                model.IsSynced = false;

                // The local key prefers mHLLId and falls back to LocalId; for example mHLLId 0
                // with LocalId 7 gives key 7.
                int key0 = model.mHLLId > 0 ? model.mHLLId : model.LocalId;
                if (key0 > 0)
                {
                    // Copying the key into mHLLId makes later code that reads mHLLId see the same
                    // row.
                    model.mHLLId = key0;
                    object obj = SQLite.Update(TABLE_NAME, model);
                    // A non-null result from SQLite.Update is counted as one change.
                    if (obj != null) changes++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    // The id returned by the insert becomes the row's local key.
                    int id = SQLite.Insert(TABLE_NAME, model, true);
                    model.mHLLId = id;
                    if (model.LocalId > 0 && (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0"))
                    {
                        model.SyncId = model.LocalId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }
                    changes = model.LocalId > 0 ? changes + 1 : changes;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.InsertUpdate()");
            }

            return changes;
        }

        public int Clear()
        {
            EnsureSchema();
            // Has no try block, so any failure here reaches the caller.
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(HLLItemInspectionModel model)
        {
            // Soft delete: the row is kept with IsDeleted set and flagged dirty by InsertUpdate,
            // which is why Count(true) includes deleted rows.
            model.IsDeleted = true;
            return InsertUpdate(model);
        }

        /// <summary>Hard delete a single row from the local HLL DB (by local key).</summary>
        public int HardDelete(HLLItemInspectionModel model)
        {
            try
            {
                // Returns 0 without touching the database when the model has no local key.
                int key = model.mHLLId > 0 ? model.mHLLId : model.LocalId;
                if (key <= 0) return 0;

                // Rows in HelideckInspHeloType that share the same mHLLId are removed first,
                // before the inspection row itself.
                string sql = "DELETE FROM HelideckInspHeloType WHERE mHLLId = " + key;
                SQLiteHelper.ExecuteQuery(sql, false, true);

                return SQLite.Delete(TABLE_NAME, "mHLLId", key.ToString());
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.HardDelete()");
                return 0;
            }
        }

        public List<HLLItemInspectionModel> Get(HLLItemInspectionModel model = null)
        {
            try
            {
                // The model is passed through as the filter object.
                List<HLLItemInspectionModel> modelList = SQLite.GetAll<HLLItemInspectionModel>(TABLE_NAME, (object)model);
                // A null result becomes an empty list, which is also what an exception returns.
                return modelList ?? new List<HLLItemInspectionModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.Get()");
                return new List<HLLItemInspectionModel>();
            }
        }

        public HLLItemInspectionModel GetFirst(int jobNo, int rigId)
        {
            try
            {
                // Picks the row with the lowest mHLLId for the job and rig; null means either no
                // row was found or an error was logged.
                var list = SQLite.GetAll<HLLItemInspectionModel>(TABLE_NAME,
                    "SELECT * FROM HLL_Item_Inspection WHERE JobNo = " + jobNo + " AND RigId = " + rigId +
                    " ORDER BY mHLLId ASC LIMIT 1");
                return list != null && list.Count > 0 ? list[0] : null;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.GetFirst()");
                return null;
            }
        }

        public bool IsExists(int jobNo, int rigId)
        {
            try
            {
                object result = SQLite.RunQuery(
                    "SELECT COUNT(*) FROM HLL_Item_Inspection WHERE JobNo = " + jobNo + " AND RigId = " + rigId,
                    true);
                // Any count above zero means a row exists for the job and rig; errors report
                // false.
                return result != null && Convert.ToInt32(result) > 0;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.IsExists()");
                return false;
            }
        }

        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM HLL_Item_Inspection";
                // The unsynced count also includes soft-deleted rows and does not test HLLId, so
                // it can differ from what GetPendingForSync returns.
                if (unSync)
                    sql =
                        "SELECT COUNT(*) FROM HLL_Item_Inspection WHERE SyncId = '0' OR SyncId IS NULL OR SyncId = '' OR ISUPDATED = 1 OR ISDELETED = 1";
                object result = SQLite.RunQuery(sql, true);
                if (result != null) count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.Count()");
            }

            return count;
        }

        public HLLItemInspectionResponseModel Fetch(int rigId, int jobNo, int pageNumber = 1, int maxRecords = 10000)
        {
            // Returned on a null response or an exception, so callers always receive a non-null
            // HLLList.
            var fallbackEmpty = new HLLItemInspectionResponseModel
            {
                HLLList = new List<HLLItemInspectionModel>()
            };

            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "JobNo", jobNo },
                    { "RigId", rigId }
                };

                // GET request with JobNo and RigId as parameters; the response is deserialised
                // straight into the response model.
                var items = ApiHelper.Execute<HLLItemInspectionResponseModel>(
                    "api/HelideckInspection/GetHelideckItems",
                    Method.GET,
                    "",
                    parameters);

                if (items == null)
                {
                    CommonMethods.LogError(
                        "GetHelideckItems returned null. JobNo=" + jobNo + ", RigId=" + rigId,
                        "HLL_Item_Inspection.Fetch()");
                    return fallbackEmpty;
                }

                // The server's rows may arrive under either HLLList or HelideckInspectionList;
                // they are copied into HLLList so callers read only one property.
                var list = items.HLLList ?? items.HelideckInspectionList ?? new List<HLLItemInspectionModel>();
                items.HLLList = list;
                // From here on an exception returns the real response instead of the empty
                // fallback.
                fallbackEmpty = items;

                // An empty list is logged with TotalRecords and any errors to help diagnosis, but
                // it is still returned as a normal result.
                if (list.Count == 0)
                {
                    CommonMethods.LogError(
                        "GetHelideckItems Success path OK but HLLList empty. JobNo=" + jobNo + ", RigId=" +
                        rigId +
                        ", TotalRecords=" + items.TotalRecords +
                        ", Errors=" + (items.Errors == null ? "null" : string.Join(";", items.Errors)),
                        "HLL_Item_Inspection.Fetch()");
                }

                return items;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.Fetch()");
                return fallbackEmpty;
            }
        }

        /// <summary>
        /// Runs the action on the UI thread. Kept out of Sync so that Sync itself names no WPF type.
        /// </summary>
        private static void OnUiThread(Action action) => System.Windows.Application.Current.Dispatcher.Invoke(action);

        /// <summary>
        /// Posts every row in the list that has a server ItemId as one batch, then writes each
        /// server id from the results back to its local row. It returns the number of successful
        /// results, 0 when nothing could be sent, or -1 on an exception.
        /// </summary>
        public int Sync(List<HLLItemInspectionModel> list, bool showLog = false)
        {
            int count = 0;
            try
            {
                // The early return comes before EnsureSchema, so an empty call does not migrate
                // the schema.
                if (list == null || list.Count == 0) return 0;

                EnsureSchema();

                // First pass: a blank or "0" SyncId is replaced with the local key, so results can
                // be matched back to rows; for example mHLLId 12 gives SyncId "12".
                foreach (HLLItemInspectionModel model in list)
                {
                    NormalizeRoundTripFields(model);
                    int key = model.mHLLId > 0 ? model.mHLLId : model.LocalId;
                    if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                        model.SyncId = key > 0 ? key.ToString() : model.SyncId;
                }

                var itemDal = new InspectionItem();
                var requests = new List<ApiManager.Requests.HLLItemInspectionRequestModel>();

                foreach (var h in list)
                {
                    // Tries to fill a missing server ItemId from the linked ItemMaster row before
                    // the check below.
                    EnsureServerItemId(h, itemDal);

                    // Rows still without a server ItemId are left out of the request and stay
                    // pending for a later sync.
                    if (h.ItemId <= 0)
                    {
                        CommonMethods.LogError(
                            "HLL Sync skipped: ItemId=0 (ItemMaster must sync first). mHLLId=" + h.mHLLId +
                            ", mItemId=" +
                            h.mItemId, "HLL_Item_Inspection.Sync()");
                        continue;
                    }

                    int itemType = 0;
                    int subCategory = 0;
                    int inspectorId = h.InspectorId;
                    // The linked ItemMaster row supplies the item type and sub-category, and the
                    // inspector when the row has none.
                    if (h.mItemId > 0)
                    {
                        var master = itemDal.Get(new InspectionItemModel { Id = h.mItemId }).FirstOrDefault();
                        if (master != null)
                        {
                            itemType = master.ItemType;
                            subCategory = master.SubCategoryId;
                            if (h.ItemId <= 0 && master.ItemId > 0) h.ItemId = master.ItemId;
                            if (inspectorId <= 0 && master.InspectorId > 0) inspectorId = master.InspectorId;
                        }
                    }

                    // Coordinates are preferred and Position is the fallback; the result is sent
                    // in both request fields.
                    string coordinates = h.Coordinates ?? "";
                    if (string.IsNullOrWhiteSpace(coordinates) && !string.IsNullOrWhiteSpace(h.Position))
                        coordinates = h.Position;

                    if (itemType <= 0) itemType = 0;
                    // A missing sub-category is sent as 35.
                    if (subCategory <= 0) subCategory = 35;

                    // As a last resort the inspector comes from the logged-in user, if that user
                    // has one.
                    if (inspectorId <= 0 && GetLoginParameter.SystemUser?.InspectorId != null)
                        inspectorId = (int)GetLoginParameter.SystemUser.InspectorId;

                    // The audit name prefers CreatedBy, then ModifiedBy, then the current user id,
                    // then an empty string.
                    string auditBy = !string.IsNullOrWhiteSpace(h.CreatedBy)
                        ? h.CreatedBy
                        : (!string.IsNullOrWhiteSpace(h.ModifiedBy) ? h.ModifiedBy : (GetLoginParameter.UserId ?? ""));

                    // Booleans are sent as "1" or an empty string, dates as yyyy-MM-dd text, and a
                    // RepId of 0 or less is sent as null.
                    requests.Add(new ApiManager.Requests.HLLItemInspectionRequestModel
                    {
                        HLLId = h.HLLId,
                        ItemId = h.ItemId,
                        JobNo = h.JobNo > 0 ? h.JobNo : FetchDataParam.jobNo,
                        RigId = h.RigId > 0 ? h.RigId : FetchDataParam.rigId,
                        RepId = h.RepId > 0 ? h.RepId : default(int?),
                        InspectorId = inspectorId,
                        SyncId = string.IsNullOrWhiteSpace(h.SyncId) ? "0" : h.SyncId,
                        ClassofUseId = h.ClassofUseId > 0 ? h.ClassofUseId : 0,
                        ClassofUseName = h.ClassofUseName ?? "",
                        Coordinates = coordinates,
                        HLA_Limitations = h.HLA_Limitations ?? "",
                        Status = h.Status ?? "",
                        ADNOC = h.ADNOC ? "1" : "",
                        LastInspDate = h.LastInspDate?.ToString("yyyy-MM-dd") ?? "",
                        LAAExpiryDate = h.LAAExpiryDate?.ToString("yyyy-MM-dd") ?? "",
                        AW139 = h.AW139,
                        AW169 = h.AW169,
                        AW189 = h.AW189,
                        BELL412 = h.BELL412,
                        FREQ = h.FREQ ?? "",
                        HElevation = h.HElevation ?? "",
                        LastInspectionReport = h.LastInspectionReport ?? "",
                        HLATemplate = h.HLATemplate ?? "",
                        HOpsManual = h.HOpsManual ?? "",
                        InstalLQ = h.InstalLQ ? "1" : "",
                        InstalBarge = h.InstalBarge ? "1" : "",
                        InstalRig = h.InstalRig ? "1" : "",
                        InstalVessel = h.InstalVessel ? "1" : "",
                        InstalNPAI = h.InstalNPAI ? "1" : "",
                        InstalDPV = h.InstalDPV ? "1" : "",
                        OIMName = h.OIMName ?? "",
                        OIMTel = h.OIMTel ?? "",
                        SafteyName = h.SafteyName ?? "",
                        SafteyTel = h.SafteyTel ?? "",
                        InspCarriedName = h.InspCarriedName ?? "",
                        InspCarriedTel = h.InspCarriedTel ?? "",
                        Position = coordinates,
                        FREQId = h.FREQId > 0 ? h.FREQId : 0,
                        AcceptApproval = h.AcceptApproval ?? "",
                        HeliportAIP = h.HeliportAIP ?? "",
                        CollocatedAerodrome = h.CollocatedAerodrome ? "1" : "",
                        NightOperations = h.NightOperations ? "1" : "",
                        AviationFuel = h.AviationFuel ? "1" : "",
                        HeliportMgr = h.HeliportMgr ?? "",
                        MgrTitle = h.MgrTitle ?? "",
                        DelegatedRep = h.DelegatedRep ?? "",
                        RepTitle = h.RepTitle ?? "",
                        ItemtypeId = itemType,
                        SubCategoryId = subCategory,
                        CreatedBy = auditBy,
                        ModifiedBy = string.IsNullOrWhiteSpace(h.ModifiedBy) ? auditBy : h.ModifiedBy,
                        CreatedOn = h.CreatedOn ?? DateTime.Now,
                        ModifiedOn = h.ModifiedOn ?? DateTime.Now
                    });
                }

                // Returns 0 without calling the API when every row was skipped.
                if (requests.Count == 0) return 0;

                // The requests are wrapped under an "HLLList" key before being serialised to JSON
                // for the POST body.
                var send = new Dictionary<string, object> { { "HLLList", requests } };
                var requestString = JsonConvert.SerializeObject(send);

                var saveSyncResult = ApiHelper.Execute<List<SyncResult>>(
                    "api/HelideckInspection/SaveHelideckInspection",
                    Method.POST,
                    requestString);

                // A null response leaves the rows dirty and returns 0, the count at that point.
                if (saveSyncResult == null) return count;

                foreach (var item in saveSyncResult)
                {
                    // On a failed result the error is shown in a modal box on the UI thread when
                    // showLog is set, and the result is then saved with SyncResult.Save.
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            OnUiThread(() =>
                            {
                                new frmMessageBox()
                                {
                                    Message = item.ErrorMessage,
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = ""
                                }.ShowDialog();
                            });
                        }

                        item.Save();
                    }
                    else
                    {
                        // On success, any stored results with the same SyncId and EntityName are
                        // removed, so earlier failures for this row no longer show.
                        count++;

                        var allResult = new SyncResult().GetAll();
                        allResult = allResult
                            .Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName)
                            .ToList();
                        new SyncResult().SaveAll(allResult);

                        // The returned SyncId is matched against each row's SyncId, mHLLId or
                        // LocalId; a blank SyncId matches nothing.
                        var model = list.FirstOrDefault(r => r != null &&
                                                             (!string.IsNullOrWhiteSpace(item.SyncId) &&
                                                              (r.SyncId == item.SyncId ||
                                                               r.mHLLId.ToString() == item.SyncId ||
                                                               r.LocalId.ToString() == item.SyncId)));

                        // With a single-row batch, an unmatched result is assumed to belong to
                        // that row.
                        if (model == null && list.Count == 1) model = list[0];

                        int localKey = model != null
                            ? (model.mHLLId > 0 ? model.mHLLId : model.LocalId)
                            : 0;

                        int serverId;
                        // A non-numeric EntityId parses to 0, which skips the write-back below.
                        int.TryParse(item.EntityId, out serverId);

                        // Stores the server id and clears the dirty flag both in the table and on
                        // the in-memory model, so the row is no longer pending.
                        if (localKey > 0 && serverId > 0)
                        {
                            SQLiteHelper.ExecuteQuery(
                                "UPDATE HLL_Item_Inspection SET HLLId = " + serverId +
                                ", IsUpdated = 0 WHERE mHLLId = " + localKey, false, true);
                            model.HLLId = serverId;
                            model.IsSynced = true;
                            model.IsUpdated = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.Sync()");
                // -1 tells callers that the sync failed, as opposed to 0 rows sent; rows already
                // written back before the exception keep their new values.
                return -1;
            }

            return count;
        }

        /// <summary>
        /// Copies the server ItemId from the ItemMaster row referenced by mItemId onto the model
        /// and persists it; it does nothing when the model already has an ItemId or has no mItemId.
        /// </summary>
        private static void EnsureServerItemId(HLLItemInspectionModel model, InspectionItem itemDal)
        {
            if (model == null || model.ItemId > 0) return;
            if (model.mItemId <= 0) return;

            try
            {
                var master = itemDal.Get(new InspectionItemModel { Id = model.mItemId }).FirstOrDefault();
                if (master != null && master.ItemId > 0)
                {
                    model.ItemId = master.ItemId;
                    // The model is updated in memory even when there is no local key; the table
                    // row is updated only when a key exists.
                    int localHllId = model.mHLLId > 0 ? model.mHLLId : model.LocalId;
                    if (localHllId > 0)
                    {
                        SQLiteHelper.ExecuteQuery(
                            "UPDATE HLL_Item_Inspection SET ItemId = " + master.ItemId + " WHERE mHLLId = " +
                            localHllId, false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller then sees ItemId still 0 and skips the row.
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.EnsureServerItemId()");
            }
        }

        /// <summary>
        /// Applies server-side deletions by removing local rows whose HLLId matches each deleted
        /// id.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int count = 0;
            try
            {
                if (list == null || list.Count == 0) return 0;

                foreach (var model in list)
                {
                    if (model.Id > 0)
                    {
                        SQLiteHelper.ExecuteQuery(
                            "DELETE FROM HLL_Item_Inspection WHERE HLLId = " + model.Id, false, true);
                        // Counts each positive id that was processed, not the number of rows
                        // actually removed.
                        count++;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.SyncDelete()");
                return -1;
            }

            return count;
        }

        /// <summary>
        /// Stamps the server-side InspectionItem.Id and local ItemMaster.Id onto the
        /// matching HLL row so the next sync sends a valid ItemId/mItemId.
        /// </summary>
        public int StampServerItemIds(int localHllId, int serverItemId, int localItemMasterId)
        {
            try
            {
                // Without a local row key or a server item id nothing is written and 0 is
                // returned; localItemMasterId is written as given, even when it is 0.
                if (localHllId <= 0 || serverItemId <= 0) return 0;

                return SQLiteHelper.ExecuteQuery(
                    "UPDATE HLL_Item_Inspection SET ItemId = " + serverItemId +
                    ", mItemId = " + localItemMasterId +
                    " WHERE mHLLId = " + localHllId, false, true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HLL_Item_Inspection.StampServerItemIds()");
                return 0;
            }
        }
    }
}
