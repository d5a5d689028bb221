/*
 * Keeps the local SQLite table of corrective actions for inspection items and exchanges it with a
 * server API. Local edits go through InsertUpdate, which marks rows IsUpdated and gives each a
 * SyncId. Deletes either flag a row or remove it outright, depending on whether the server already
 * assigned it a carID. Sync fills missing server item ids from ItemMaster, lets an AI client
 * rewrite the wording of flagged rows, posts the batch, and then writes the returned server ids
 * back into the actions and their pictures. EnsureSchema runs until it succeeds once per process,
 * guarded by a static flag, and adds the AiImproveRequested column that the AI methods read and
 * write.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Instances hold no state of their own. Only the static _schemaEnsured flag is shared between
    /// calls, so any instance can be created per call, as the code itself does.
    /// </summary>
    public class CorrectiveActions
    {
        /// <summary>
        /// Used by the SQLite helper calls. The raw SQL strings below spell Corrective_Actions and
        /// Corrective_Actions_Pictures directly, so a rename must touch both the constant and those
        /// strings.
        /// </summary>
        const string TABLE_NAME = "Corrective_Actions";

        // Older local tables lack the AiImproveRequested column; EnsureSchema adds it once.
        static bool _schemaEnsured = false;

        /// <summary>
        /// Prepares every model first and then inserts the whole list in one SQLite.BulkInsert
        /// call. If any lookup throws, nothing is inserted, the error is logged and 0 is returned.
        /// </summary>
        public int BulkInsertUpdate(List<CorrectiveActionsModel> list)
        {
            int ret = 0;
            try
            {
                EnsureSchema();
                foreach (CorrectiveActionsModel model in list)
                {
                    // First looks up the parent by server ItemId through InspectionItem.Get, then
                    // falls back to a direct ItemMaster query. For example, with ItemID 57 and a
                    // fallback row of Id 12, LocalItemId becomes 12; with no match at all it
                    // becomes 0.
                    var item = new InspectionItem().Get(new InspectionItemModel { ItemId = model.ItemID }).FirstOrDefault();
                    if (item != null)
                        model.LocalItemId = item.Id;
                    else
                    {
                        var byLocal = SQLite.GetAll<InspectionItemModel>("", string.Format("SELECT * FROM ItemMaster WHERE ItemId = {0} LIMIT 1", model.ItemID)).FirstOrDefault();
                        model.LocalItemId = byLocal == null ? 0 : byLocal.Id;
                    }

                    model.ModifiedBy = model.ModifiedBy == null ? GetLoginParameter.UserId : model.ModifiedBy;

                    // A missing SyncId defaults to the row's own Id as text, so Id 34 gives "34".
                    model.SyncId = model.SyncId == null ? model.Id.ToString() : model.SyncId;

                    model.CreatedBy = model.CreatedBy == null ? GetLoginParameter.UserId : model.CreatedBy;
                }

                ret = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                CommonMethods.LogError(msg, "Corrective_Actions.BulkInsertUpdate()", false);
            }
            return ret;
        }

        /// <summary>
        /// Returns 1 when the update or insert succeeded and 0 otherwise, including when an
        /// exception is logged. An Id above 0 selects update and anything else selects insert.
        /// Setting IsUpdated to 1 is what makes the row count as pending in Count(true).
        /// </summary>
        public int InsertUpdate(CorrectiveActionsModel model)
        {
            int ret = 0;
            try
            {
                EnsureSchema();
                model.ModifiedBy = model.ModifiedBy == null ? GetLoginParameter.UserId : model.ModifiedBy;
                model.ModifiedOn = DateTime.Now;

                // For a new row Id is still 0 here, so SyncId becomes "0" and is corrected after
                // the insert below.
                model.SyncId = model.SyncId == null ? model.Id.ToString() : model.SyncId;
                model.IsUpdated = 1;

                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var uCar = SQLite.Update(TABLE_NAME, model);
                    // A non-null result from SQLite.Update is the only success signal taken from
                    // the update path.
                    if (uCar != null) ret++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy == null ? GetLoginParameter.UserId : model.CreatedBy;

                    // The returned key replaces Id, so after this call the caller's model refers
                    // to the stored row.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    ret = model.Id > 0 ? ret + 1 : ret;
                    // SyncId was built from the pre-insert Id ("0"); the sync writes the server id
                    // back to the row whose SyncId is the local Id, so it is rewritten to that.
                    if (model.Id > 0 && model.SyncId == "0") { model.SyncId = model.Id.ToString(); SQLite.Update(TABLE_NAME, model); }
                }

                // Re-apply the requested AI flag with an explicit update after Update()/Insert().
                if (ret > 0 && model.Id > 0 && model.AiImproveRequested == 1)
                    PersistAiImproveFlag(model);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                CommonMethods.LogError(msg, "Corrective_Actions.InsertUpdate()", false);
            }
            return ret;
        }

        /// <summary>
        /// Empties the whole table through SQLite.ClearTable and returns its result without
        /// catching exceptions.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row stays in the table with IsDeleted = 1 and IsUpdated = 1, so
        /// Count(true) still counts it until the deletion is uploaded.
        /// </summary>
        public int Delete(CorrectiveActionsModel model)
        {
            model.IsDeleted = 1;
            var ret = InsertUpdate(model);
            return ret;
        }

        /// <summary>
        /// Removes the corrective actions of an inspection item whose item type changes:
        /// rows already synced are flagged deleted, local-only rows and their unsynced
        /// pictures are removed.
        /// </summary>
        public int DeleteForItemTypeChange(int localItemId, int serverItemId)
        {
            // Returns 0 when neither id is positive, because BelongsToInspectionItem needs at
            // least one positive id to match anything.
            if (localItemId <= 0 && serverItemId <= 0) return 0;
            int ret = 0;
            try
            {
                SQLiteHelper.Connect();
                // Loads every row and filters in memory through BelongsToInspectionItem rather
                // than filtering in SQL.
                var all = Get() ?? new List<CorrectiveActionsModel>();
                foreach (var ca in all)
                {
                    // Rows already flagged deleted are skipped, so a second call neither counts
                    // them again nor touches their pictures.
                    if (ca == null || ca.Id <= 0 || ca.IsDeleted == 1) continue;
                    if (!BelongsToInspectionItem(ca.LocalItemId, ca.ItemID, localItemId, serverItemId)) continue;

                    // Pictures are removed before the action row in both branches below, but only
                    // pictures the server does not know (CarPicId not above 0).
                    RemoveUnsyncedPictures(ca);

                    int r;
                    // A positive carID means the server has the row, so it is only flagged deleted
                    // and marked updated for upload. A row the server never received is deleted
                    // outright.
                    if (ca.carID > 0)
                        r = SQLiteHelper.ExecuteQuery(
                            "UPDATE Corrective_Actions SET IsDeleted = 1, IsUpdated = 1 WHERE Id = " + ca.Id);
                    else
                        r = SQLiteHelper.ExecuteQuery(
                            "DELETE FROM Corrective_Actions WHERE Id = " + ca.Id);
                    // Counts affected action rows only. Pictures removed above are not included.
                    if (r > 0) ret++;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Corrective_Actions.DeleteForItemTypeChange()", false);
            }
            return ret;
        }

        /// <summary>
        /// Unlike DeleteForItemTypeChange, this removes every matching row, synced or already
        /// flagged, together with all its pictures including synced ones. Nothing is flagged for
        /// upload.
        /// </summary>
        public int DeleteLocalForRemovedInspection(int localItemId, int serverItemId)
        {
            if (localItemId <= 0 && serverItemId <= 0) return 0;
            int ret = 0;
            try
            {
                SQLiteHelper.Connect();
                var allCa = Get() ?? new List<CorrectiveActionsModel>();
                // Pictures are loaded once and then matched against each action in the loop.
                var allPictures = new CorrectiveActionsPictures().Get() ?? new List<CorrectiveActionsPicturesModel>();
                foreach (var ca in allCa)
                {
                    if (ca == null || ca.Id <= 0) continue;
                    if (!BelongsToInspectionItem(ca.LocalItemId, ca.ItemID, localItemId, serverItemId)) continue;

                    foreach (var pic in allPictures)
                    {
                        if (pic == null || pic.Id <= 0) continue;
                        // A picture matches through its local link, or through the server id when
                        // it has no local link. For an action with Id 8 and carID 120, a picture
                        // with LocalCarId 0 and CarID 120 matches, but one with LocalCarId 9 and
                        // CarID 120 does not.
                        var matches = pic.LocalCarId == ca.Id ||
                                      (ca.carID > 0 && pic.CarID == ca.carID && pic.LocalCarId <= 0);
                        if (!matches) continue;
                        SQLiteHelper.ExecuteQuery("DELETE FROM Corrective_Actions_Pictures WHERE Id = " + pic.Id);
                    }

                    if (SQLiteHelper.ExecuteQuery("DELETE FROM Corrective_Actions WHERE Id = " + ca.Id) > 0)
                        ret++;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Corrective_Actions.DeleteLocalForRemovedInspection()", false);
            }
            return ret;
        }

        /// <summary>
        /// Runs the cleanup for every inspection item flagged deleted in ItemMaster and returns the
        /// summed counts from the three cleanups per item.
        /// </summary>
        public int DeleteLocalForDeletedInspections()
        {
            int ret = 0;
            try
            {
                // IFNULL makes a NULL IsDeleted count as not deleted.
                var deleted = SQLite.GetAll<InspectionItemModel>("", "SELECT * FROM ItemMaster WHERE IFNULL(IsDeleted,0) = 1") ?? new List<InspectionItemModel>();
                foreach (var item in deleted)
                {
                    if (item == null || item.Id <= 0) continue;
                    // The item's own Id is passed as the local id and its ItemId as the server id,
                    // matching the parameter order of the callees.
                    ret += DeleteLocalForRemovedInspection(item.Id, item.ItemId);
                    ret += new InspectionItemPictures().DeleteLocalForRemovedInspection(item.Id, item.ItemId);
                    ret += new InspectionResults().DeleteForItemTypeChange(item.Id, item.ItemId);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Corrective_Actions.DeleteLocalForDeletedInspections()", false);
            }
            return ret;
        }

        /// <summary>
        /// A row belongs to the item through its local id, or through the server id when the row
        /// has no local id, or through the server id alone when the caller has no local id. With
        /// local 5 and server 70, rows (5, 0) and (0, 70) match but (6, 70) does not; with local 0
        /// and server 70, (6, 70) matches.
        /// </summary>
        internal static bool BelongsToInspectionItem(int rowLocalItemId, int rowServerItemId, int localItemId, int serverItemId)
        {
            if (localItemId > 0 && rowLocalItemId == localItemId) return true;
            if (serverItemId > 0 && rowServerItemId == serverItemId && rowLocalItemId <= 0) return true;
            if (localItemId <= 0 && serverItemId > 0 && rowServerItemId == serverItemId) return true;
            return false;
        }

        /// <summary>
        /// Reloads all pictures on every call, so the cost grows with the picture table for each
        /// action handled. Pictures with a positive CarPicId are kept.
        /// </summary>
        private static void RemoveUnsyncedPictures(CorrectiveActionsModel ca)
        {
            var allPictures = new CorrectiveActionsPictures().Get() ?? new List<CorrectiveActionsPicturesModel>();
            foreach (var pic in allPictures)
            {
                if (pic == null || pic.Id <= 0 || pic.CarPicId > 0) continue;
                var matches = pic.LocalCarId == ca.Id ||
                              (ca.carID > 0 && pic.CarID == ca.carID && pic.LocalCarId <= 0);
                if (!matches) continue;
                SQLiteHelper.ExecuteQuery("DELETE FROM Corrective_Actions_Pictures WHERE Id = " + pic.Id);
            }
        }

        /// <summary>
        /// Passes the optional model straight to SQLite.GetAll. On an exception, the empty list
        /// created here is returned after logging, and callers in this class still guard the result
        /// with ??.
        /// </summary>
        public List<CorrectiveActionsModel> Get(CorrectiveActionsModel model = null)
        {
            List<CorrectiveActionsModel> ret = new List<CorrectiveActionsModel>();
            try
            {
                ret = SQLite.GetAll<CorrectiveActionsModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                CommonMethods.LogError(msg, "Corrective_Actions.Get()", false);
            }
            return ret;
        }

        /// <summary>
        /// With unSync true, counts rows that still need upload: no SyncId yet, updated, or flagged
        /// deleted. Returns 0 when the query yields null or throws.
        /// </summary>
        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string CountStr = "SELECT COUNT(*) FROM Corrective_Actions";
                if (unSync)
                    CountStr = "SELECT COUNT(*) FROM Corrective_Actions WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var count = SQLite.RunQuery(CountStr, true);
                if (count != null)
                    result = Convert.ToInt32(count);
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                CommonMethods.LogError(msg, "Corrective_Actions.Get()", false);
            }
            return result;
        }

        /// <summary>
        /// Returns the number of rows the server accepted, 0 for an empty or null list or when
        /// nothing is sent, and -1 after an exception.
        /// </summary>
        public int Sync(List<CorrectiveActionsModel> list)
        {
            int ret = 0;
            try
            {
                if (list == null || list.Count == 0)
                    return ret;

                // Fill a missing ItemID from the parent inspection item; rows still
                // without an ItemID are not sent.
                var itemDal = new InspectionItem();
                var toSync = new List<CorrectiveActionsModel>();
                foreach (var ca in list)
                {
                    // SyncId is forced to the local Id, because the server echoes it back and it
                    // is then used to find the local row and its pictures' LocalCarId.
                    ca.SyncId = ca.Id.ToString();
                    // Year 1 is the value of an unset DateTime, so such rows are sent with the
                    // current time.
                    ca.ActiveSince = ca.ActiveSince.Year == 1 ? DateTime.Now : ca.ActiveSince;
                    // A prompt result id of 0 is sent as null instead.
                    ca.InspectionPromptResultId = ca.InspectionPromptResultId == 0 ? null : ca.InspectionPromptResultId;
                    if (ca.ItemID <= 0 && ca.LocalItemId > 0)
                    {
                        var parentItem = itemDal.Get(new InspectionItemModel { Id = ca.LocalItemId }).FirstOrDefault();
                        if (parentItem != null && parentItem.ItemId > 0)
                        {
                            ca.ItemID = parentItem.ItemId;
                            // The found server ItemID is also stored locally, so later syncs need
                            // no lookup for this row.
                            SQLiteHelper.ExecuteQuery("UPDATE Corrective_Actions SET ItemID = " + parentItem.ItemId
                                + " WHERE Id = " + ca.Id);
                        }
                    }
                    if (ca.ItemID <= 0)
                    {
                        // ItemMaster must sync first.
                        CommonMethods.LogError("CA Sync skipped: ItemID=0 (ItemMaster must sync first). Id="
                            + ca.Id + ", LocalItemId=" + ca.LocalItemId, "Corrective_Actions.Sync()", false);
                        // Skipped rows are left unchanged locally and are not counted in the
                        // result.
                        continue;
                    }
                    // Read the stored AI improve flag
                    ca.AiImproveRequested = ReadAiImproveRequested(ca.Id);
                    // Only rows with a positive ItemID reach the payload.
                    toSync.Add(ca);
                }

                if (toSync.Count == 0)
                    return ret;

                // Must run before serialization so that improved wording and the cleared flag go
                // out in this same request. Rows whose improve failed are sent with
                // AiImproveRequested still 1.
                ApplyPendingAiImprovements(toSync);

                // The server expects the list wrapped under the key CorrectiveActionsList.
                var SerializeObject = new Dictionary<string, List<CorrectiveActionsModel>>();
                SerializeObject.Add("CorrectiveActionsList", toSync);
                string json = JsonConvert.SerializeObject(SerializeObject);

                var synced = ApiHelper.Execute<List<SyncResult>>("api/correctiveActions/saveCorrectiveActions", Method.POST, json);
                // With no response, nothing is written back and 0 is returned.
                if (synced == null)
                    return ret;

                foreach (var item in synced)
                {
                    // Failed entries are stored through Save and are not counted.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                    }
                    else
                    {
                        // Back-fill the server ID into the local rows.
                        ret++;
                        // Drops any stored SyncResult with the same SyncId and EntityName, so an
                        // earlier failure for this row is forgotten after it succeeds.
                        var syncedList = new SyncResult().GetAll();
                        syncedList = syncedList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(syncedList);
                        // Writes the server id (EntityId) into carID of the row whose SyncId
                        // matches the echoed SyncId.
                        SQLite.UpdateSyncResult(TABLE_NAME, "carID", item.EntityId, item.SyncId);

                        // Pictures linked by the local Id receive the new server carID, which lets
                        // their own sync refer to the server row.
                        string query = "Update Corrective_Actions_Pictures Set carID = @CarId where LocalCarId = @LocalCarId";
                        var parameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@CarId", (object)item.EntityId ?? DBNull.Value),
                            new SQLiteParameter("@LocalCarId", (object)item.SyncId ?? DBNull.Value)
                        };
                        SQLiteHelper.ExecuteQuery(query, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                CommonMethods.LogError(msg, "Corrective_Actions.Sync()", false);
                // -1 tells the caller an exception happened. Rows already processed in this call
                // are not reflected in the result.
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Posts the deleted ids under the key Ids. For each id the server confirms, the local
        /// pictures and the action with that CarId are removed. Returns the confirmed count, or -1
        /// after an exception.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int ret = 0;
            try
            {
                var SerializeObject = new Dictionary<string, object>();
                SerializeObject.Add("Ids", list);
                string json = JsonConvert.SerializeObject(SerializeObject);

                var synced = ApiHelper.Execute<List<SyncResult>>("api/correctiveActions/deleteCorrectiveActions", Method.POST, json);
                foreach (var item in synced)
                {
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        ret++;
                        var syncedList = new SyncResult().GetAll();
                        syncedList = syncedList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(syncedList);

                        // Pictures are deleted before the action in one two-statement batch.
                        string query = "Delete From Corrective_Actions_Pictures Where CarId = " + item.EntityId + ";";
                        query += "Delete From Corrective_Actions Where CarId = " + item.EntityId;
                        SQLiteHelper.ExecuteQuery(query);
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                CommonMethods.LogError(msg, "Corrective_Actions.Sync()", false);
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Runs until it succeeds once per process. The flag is set only after the column is
        /// confirmed, so a failed ALTER is retried on the next call. The DEFAULT 0 gives existing
        /// rows a readable value.
        /// </summary>
        public static void EnsureSchema()
        {
            if (_schemaEnsured) return;
            try
            {
                SQLiteHelper.Connect();
                if (ColumnExists("AiImproveRequested"))
                {
                    _schemaEnsured = true;
                    return;
                }
                SQLiteHelper.ExecuteQuery("ALTER TABLE Corrective_Actions ADD COLUMN AiImproveRequested INTEGER NOT NULL DEFAULT 0;", false, false, null);
                // Checks again instead of assuming the ALTER worked.
                _schemaEnsured = ColumnExists("AiImproveRequested");
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Corrective_Actions.EnsureSchema()", false);
            }
        }

        private static bool ColumnExists(string columnName)
        {
            var table = SQLiteHelper.ExecuteTable("PRAGMA table_info(Corrective_Actions);");
            if (table == null) return false;
            foreach (System.Data.DataRow row in table.Rows)
            {
                if (string.Equals(Convert.ToString(row["name"]), columnName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Flags the row for AI improvement of its wording and stores the flag
        /// with an explicit update when the row already exists.
        /// </summary>
        public void MarkAiImproveRequested(CorrectiveActionsModel model)
        {
            if (model == null) return;
            EnsureSchema();
            model.AiImproveRequested = 1;
            model.IsUpdated = 1;
            model.ModifiedOn = DateTime.Now;
            // An unsaved model only gets the in-memory fields. InsertUpdate stores them and then
            // calls PersistAiImproveFlag once the row has an Id.
            if (model.Id <= 0) return;
            PersistAiImproveFlag(model);
        }

        /// <summary>
        /// Writes the flag together with the current wording and modified fields in one
        /// parameterized update. An unset ModifiedOn falls back to the current time. Errors are
        /// only logged.
        /// </summary>
        private void PersistAiImproveFlag(CorrectiveActionsModel model)
        {
            if (model == null || model.Id <= 0) return;
            try
            {
                EnsureSchema();
                SQLiteHelper.Connect();
                var parameters = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
                    new System.Data.SQLite.SQLiteParameter("@Observation", model.Observation ?? (object)DBNull.Value),
                    new System.Data.SQLite.SQLiteParameter("@RecomendedActions", model.RecomendedActions ?? (object)DBNull.Value),
                    new System.Data.SQLite.SQLiteParameter("@ModifiedOn", model.ModifiedOn == default(DateTime) ? (object)DateTime.Now : model.ModifiedOn),
                    new System.Data.SQLite.SQLiteParameter("@ModifiedBy", model.ModifiedBy ?? (object)DBNull.Value),
                    new System.Data.SQLite.SQLiteParameter("@Id", model.Id)
                };
                int r = SQLiteHelper.ExecuteQuery(
                    "UPDATE Corrective_Actions SET AiImproveRequested = 1, IsUpdated = 1, "
                    + "Observation = @Observation, RecomendedActions = @RecomendedActions, "
                    + "ModifiedOn = @ModifiedOn, ModifiedBy = @ModifiedBy WHERE Id = @Id",
                    false, true, parameters);
                if (r < 0)
                    CommonMethods.LogError("Could not persist AI flag for Id " + model.Id,
                        "Corrective_Actions.PersistAiImproveFlag()", false);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Corrective_Actions.PersistAiImproveFlag()", false);
            }
        }

        /// <summary>
        /// Returns 1 only when the stored value is exactly 1. Any other value, NULL, a missing row
        /// or an exception gives 0.
        /// </summary>
        private static int ReadAiImproveRequested(int id)
        {
            if (id <= 0) return 0;
            try
            {
                EnsureSchema();
                SQLiteHelper.Connect();
                var value = SQLite.RunQuery("SELECT AiImproveRequested FROM Corrective_Actions WHERE Id = " + id, true);
                if (value == null || value == DBNull.Value) return 0;
                return Convert.ToInt32(value) == 1 ? 1 : 0;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Corrective_Actions.ReadAiImproveRequested()", false);
                return 0;
            }
        }

        /// <summary>
        /// For any row whose local flag is set, attempt an AI improve of the wording
        /// and store the returned wording locally (flag cleared on success).
        /// </summary>
        private void ApplyPendingAiImprovements(List<CorrectiveActionsModel> list)
        {
            // Works on the in-memory list that Sync is about to send. Any row that hits an early
            // continue keeps AiImproveRequested = 1.
            if (list == null || list.Count == 0) return;
            var client = new AiFindingClient();
            var itemDal = new InspectionItem();
            foreach (var item in list)
            {
                if (item == null || item.AiImproveRequested != 1) continue;
                var observation = (item.Observation ?? string.Empty).Trim();
                // Rows with blank observation text are not sent to the AI client.
                if (observation.Length == 0) continue;
                var recommended = (item.RecomendedActions ?? string.Empty).Trim();
                var itemTypeName = ResolveItemTypeNameForSync(item, itemDal);
                if (string.IsNullOrWhiteSpace(itemTypeName))
                {
                    CommonMethods.LogError("Offline AI sync kept IsAIRequested=true. Item type missing. Id=" + item.Id,
                        "Corrective_Actions.ApplyPendingAiImprovements()", false);
                    continue;
                }

                var request = new ApiManager.Requests.ImproveFindingRequest
                {
                    ItemType = itemTypeName,
                    StandardName = string.Empty,
                    Observation = observation.Length > 4000 ? observation.Substring(0, 4000) : observation,
                    RecommendedAction = recommended.Length > 4000 ? recommended.Substring(0, 4000) : recommended
                };
                // When the call fails, the flag stays 1 so the server receives the request
                // instead.
                var result = client.TrySuggest(request);
                if (result == null || !result.Succeeded)
                {
                    CommonMethods.LogError("Offline AI improve unavailable during Sync. Id=" + item.Id + ", Status="
                        + (result == null ? 0 : result.StatusCode) + ". Sending IsAIRequested=true.",
                        "Corrective_Actions.ApplyPendingAiImprovements()", false);
                    continue;
                }

                // The second argument tells ReadWording whether a recommended action was given.
                var wording = client.ReadWording(result.Response, recommended.Length > 0);
                if (wording == null || !wording.HasSuggestion) continue;

                if (!string.IsNullOrWhiteSpace(wording.Observation))
                    item.Observation = wording.Observation.Trim();
                // The recommended action is replaced only when one existed before; new wording
                // never fills an empty one.
                if (recommended.Length > 0 && !string.IsNullOrWhiteSpace(wording.RecomendedActions))
                    item.RecomendedActions = wording.RecomendedActions.Trim();
                // Clearing the flag in memory makes the outgoing payload carry 0 for this row.
                item.AiImproveRequested = 0;
                item.IsUpdated = 1;
                item.ModifiedOn = DateTime.Now;

                try
                {
                    SQLiteHelper.Connect();
                    var parameters = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                    {
                        new System.Data.SQLite.SQLiteParameter("@Observation", item.Observation ?? (object)DBNull.Value),
                        new System.Data.SQLite.SQLiteParameter("@RecomendedActions", item.RecomendedActions ?? (object)DBNull.Value),
                        new System.Data.SQLite.SQLiteParameter("@ModifiedOn", item.ModifiedOn),
                        new System.Data.SQLite.SQLiteParameter("@ModifiedBy", item.ModifiedBy ?? (object)DBNull.Value),
                        new System.Data.SQLite.SQLiteParameter("@Id", item.Id)
                    };
                    // Stores the same values locally. If this fails it is only logged, and the
                    // improved wording is still sent to the server.
                    SQLiteHelper.ExecuteQuery(
                        "UPDATE Corrective_Actions SET Observation = @Observation, RecomendedActions = @RecomendedActions, "
                        + "AiImproveRequested = 0, IsUpdated = 1, ModifiedOn = @ModifiedOn, ModifiedBy = @ModifiedBy WHERE Id = @Id",
                        false, true, parameters);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "Corrective_Actions.ApplyPendingAiImprovements()", false);
                }
            }
        }

        /// <summary>
        /// Looks for the parent item by local id first and then by server id, then maps its
        /// ItemType id to a name. Returns an empty string when any step finds nothing.
        /// </summary>
        private static string ResolveItemTypeNameForSync(CorrectiveActionsModel item, InspectionItem itemDal)
        {
            if (item == null || itemDal == null) return string.Empty;
            InspectionItemModel parent = null;
            if (item.LocalItemId > 0)
                parent = itemDal.Get(new InspectionItemModel { Id = item.LocalItemId }).FirstOrDefault();
            if (parent == null && item.ItemID > 0)
                parent = itemDal.Get(new InspectionItemModel { ItemId = item.ItemID }).FirstOrDefault();
            var itemTypeId = parent == null ? 0 : parent.ItemType;
            if (itemTypeId <= 0) return string.Empty;
            var type = new ItemType().Get(new ItemTypeModel { ItemTypeID = itemTypeId })
                ?.FirstOrDefault(t => t != null && t.ItemTypeID == itemTypeId && !string.IsNullOrWhiteSpace(t.Name));
            return type == null ? string.Empty : type.Name.Trim();
        }

        /// <summary>
        /// Stores wording the caller has already accepted and clears the AI flag both in memory and
        /// in the row. Returns without any change for a model that is null or not yet saved.
        /// </summary>
        public void SaveAcceptedAiWording(CorrectiveActionsModel model)
        {
            if (model == null || model.Id <= 0) return;
            EnsureSchema();
            model.AiImproveRequested = 0;
            model.IsUpdated = 1;
            model.ModifiedOn = DateTime.Now;
            try
            {
                SQLiteHelper.Connect();
                var parameters = new System.Collections.Generic.List<System.Data.SQLite.SQLiteParameter>
                {
                    new System.Data.SQLite.SQLiteParameter("@Observation", model.Observation ?? (object)DBNull.Value),
                    new System.Data.SQLite.SQLiteParameter("@RecomendedActions", model.RecomendedActions ?? (object)DBNull.Value),
                    new System.Data.SQLite.SQLiteParameter("@ModifiedOn", model.ModifiedOn),
                    new System.Data.SQLite.SQLiteParameter("@ModifiedBy", model.ModifiedBy ?? (object)DBNull.Value),
                    new System.Data.SQLite.SQLiteParameter("@Id", model.Id)
                };
                int r = SQLiteHelper.ExecuteQuery(
                    "UPDATE Corrective_Actions SET Observation = @Observation, RecomendedActions = @RecomendedActions, "
                    + "AiImproveRequested = 0, IsUpdated = 1, ModifiedOn = @ModifiedOn, ModifiedBy = @ModifiedBy WHERE Id = @Id",
                    false, true, parameters);
                if (r < 0)
                    CommonMethods.LogError("Could not store accepted AI wording for Id " + model.Id,
                        "Corrective_Actions.SaveAcceptedAiWording()", false);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Corrective_Actions.SaveAcceptedAiWording()", false);
            }
        }
    }
}
