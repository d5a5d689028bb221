/*
 * Stores the links between a helideck inspection (HLL) and helicopter types in a local SQLite
 * table and keeps them in step with the server. Each link row holds local keys (mHInspHeloTypeId,
 * mHelicopterId, mHLLId) and server keys (HInspHeloTypeId, HelicopterId, HLLId), and most lookups
 * accept either kind of id. Data from the server arrives through Fetch. ApplyFetch upserts the
 * helicopter types through HelicopterTypeDAL, resolves the inspection's local id, and hands the
 * set to SaveLinks, which diffs it against the stored rows. Local changes go up through Sync, and
 * dropped links go up through SyncDelete. Most methods catch and log errors and return 0, null or
 * an empty list; Sync and SyncDelete return -1 instead.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Newtonsoft.Json;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Local persistence and server sync for HelideckInspHeloType link rows.
    ///
    /// Design:
    ///   - Plain table, no version history.
    ///   - mHInspHeloTypeId is the local key; HelicopterId and HLLId are the server ids.
    /// </summary>
    public class HelideckInspHeloTypeDAL
    {
        /// <summary>
        /// Used by the helper calls; several raw SQL strings below spell out the same table name
        /// literally, so a rename has to touch both.
        /// </summary>
        private const string TABLE_NAME = "HelideckInspHeloType";


        /// <summary>
        /// Fills in audit defaults on each item, then passes the whole list to SQLite.BulkInsert
        /// and returns its count. It returns 0 for a null or empty list or when the insert throws.
        /// Unlike InsertUpdate, it leaves IsUpdated and IsSynced alone and keeps any ModifiedOn or
        /// CreatedOn already set.
        /// </summary>
        public int BulkInsertUpdate(List<HelideckInspHeloTypeModel> list)
        {
            int op = 0;
            try
            {
                if (list == null || list.Count == 0) return 0;
                foreach (var item in list)
                {
                    // A failure while defaulting one item is logged and skipped. The item still
                    // stays in the list, because the list is not filtered before BulkInsert.
                    try
                    {
                        item.ModifiedBy = item.ModifiedBy ?? GetLoginParameter.UserId;
                        if (!item.ModifiedOn.HasValue)
                        {
                            item.ModifiedOn = DateTime.Now;
                        }
                        // SyncId falls back to the local key, e.g. LocalId 12 gives "12". An item
                        // with LocalId 0 gets "0", so it still counts as unsynced.
                        if (string.IsNullOrWhiteSpace(item.SyncId) || item.SyncId == "0")
                        {
                            item.SyncId = item.LocalId.ToString();
                        }
                        if (!item.CreatedOn.HasValue)
                        {
                            item.CreatedOn = DateTime.Now;
                        }
                        item.CreatedBy = item.CreatedBy ?? GetLoginParameter.UserId;
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "HelideckInspHeloType.BulkInsertUpdate()", false);
                        continue;
                    }
                }
                op = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.BulkInsertUpdate()", false);
            }
            return op;
        }

        /// <summary>
        /// Updates when LocalId is positive and inserts otherwise, returning 1 on success and 0 on
        /// failure. Every save marks the row IsUpdated and not IsSynced, so Count(true) picks it
        /// up.
        /// </summary>
        public int InsertUpdate(HelideckInspHeloTypeModel model)
        {
            int op = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // On the insert path LocalId is still 0 here, so SyncId becomes "0"; the check
                // after the insert replaces it.
                if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                {
                    model.SyncId = model.LocalId.ToString();
                }
                model.IsUpdated = true;
                model.IsSynced = false;

                if (model.LocalId > 0)
                {
                    var iRes = SQLite.Update(TABLE_NAME, model);
                    // Any non-null result from Update is counted as success.
                    if (iRes != null) op++;
                }
                else
                {
                    // CreatedOn is overwritten on every insert, even if the caller set it.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;

                    // The value returned by Insert is taken as the row's new LocalId.
                    model.LocalId = SQLite.Insert(TABLE_NAME, model, true);
                    // Second write so the stored SyncId equals the new key, e.g. an insert that
                    // returns 57 leaves SyncId "57".
                    if (model.LocalId > 0 &&
                        (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0"))
                    {
                        model.SyncId = model.LocalId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }
                    op = model.LocalId > 0 ? op + 1 : op;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.InsertUpdate()", false);
            }
            return op;
        }

        /// <summary>
        /// Empties the whole table with no server call and no error handling, so any exception
        /// reaches the caller.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row is kept with IsDeleted set and goes through InsertUpdate, so it is
        /// also flagged IsUpdated, and Count(true) counts it through ISDELETED. A model with
        /// LocalId 0 takes the insert path and adds a new deleted row.
        /// </summary>
        public int Delete(HelideckInspHeloTypeModel model)
        {
            model.IsDeleted = true;
            return InsertUpdate(model);
        }

        /// <summary>
        /// Passes the optional model straight to SQLite.GetAll; on an exception it returns an empty
        /// list.
        /// </summary>
        public List<HelideckInspHeloTypeModel> Get(HelideckInspHeloTypeModel model = null)
        {
            List<HelideckInspHeloTypeModel> list = new List<HelideckInspHeloTypeModel>();
            try
            {
                list = SQLite.GetAll<HelideckInspHeloTypeModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Returns link rows whose mHLLId or HLLId equals the argument, so a caller can pass either
        /// the local or the server inspection id. Soft-deleted rows are included. Because either
        /// column may match, a number that is one inspection's local id and another's server id
        /// returns rows of both.
        /// </summary>
        public List<HelideckInspHeloTypeModel> GetByHLLId(int hllId)
        {
            try
            {
                // Match either column: the local HLL id (mHLLId) or the server HLL id (HLLId).
                string sqlQuery = "SELECT * FROM HelideckInspHeloType WHERE " +
                                  "mHLLId = " + hllId + " OR HLLId = " + hllId;
                // A null result from GetAll becomes an empty list, so callers can iterate without
                // a null check.
                return SQLite.GetAll<HelideckInspHeloTypeModel>(TABLE_NAME, sqlQuery)
                    ?? new List<HelideckInspHeloTypeModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.GetByHLLId()", false);
                return new List<HelideckInspHeloTypeModel>();
            }
        }

        /// <summary>
        /// Re-links rows that carry a server HelicopterId to the local helicopter
        /// type id, updating mHelicopterId where it differs.
        /// </summary>
        public int RelinkLocalHelicopterIds()
        {
            // Counts rows actually rewritten; rows already pointing at the right local id add
            // nothing, so running this again changes nothing.
            int affected = 0;
            try
            {
                // Only rows that know their server helicopter id can be resolved; rows linked by
                // local id alone are left out.
                List<HelideckInspHeloTypeModel> rows = SQLite.GetAll<HelideckInspHeloTypeModel>(
                    TABLE_NAME,
                    "SELECT * FROM HelideckInspHeloType WHERE HelicopterId IS NOT NULL AND HelicopterId > 0") ?? new List<HelideckInspHeloTypeModel>();

                HelicopterTypeDAL helicopterDal = new HelicopterTypeDAL();

                foreach (HelideckInspHeloTypeModel row in rows)
                {
                    if (row == null || row.HelicopterId <= 0)
                        continue;

                    int correctLocalId = 0;

                    // 1) Helicopter type row exists locally: use its mHelicopterId,
                    // then its LocalId.
                    HelicopterTypeModel h = helicopterDal.GetFirst(row.HelicopterId);
                    // mHelicopterId is preferred, and LocalId is the fallback when the model
                    // leaves it at 0.
                    if (h != null)
                    {
                        correctLocalId = h.mHelicopterId > 0 ? h.mHelicopterId : h.LocalId;
                    }

                    // 2) Direct table lookup when the model mapping misses.
                    if (correctLocalId <= 0)
                    {
                        // Reads mHelicopterId straight from HelicopterType by server id. A NULL
                        // column or no row leaves correctLocalId at 0.
                        object mRes = SQLite.RunQuery(
                            "SELECT mHelicopterId FROM HelicopterType WHERE HelicopterId = " + row.HelicopterId + " LIMIT 1",
                            true);
                        if (mRes != null && mRes != DBNull.Value)
                            correctLocalId = Convert.ToInt32(mRes);
                    }

                    // Skips rows whose local id can't be resolved or already matches, so no
                    // redundant UPDATE is issued.
                    if (correctLocalId <= 0 || correctLocalId == row.mHelicopterId)
                        continue;

                    // The UPDATE always filters on mHInspHeloTypeId, even when the value comes
                    // from LocalId.
                    int linkLocalPk = row.mHInspHeloTypeId > 0 ? row.mHInspHeloTypeId : row.LocalId;
                    if (linkLocalPk <= 0)
                        continue;

                    // Adds the ExecuteQuery result to the total, e.g. three rows relinked give 3.
                    affected += SQLiteHelper.ExecuteQuery(
                        "UPDATE HelideckInspHeloType SET mHelicopterId = " + correctLocalId +
                        " WHERE mHInspHeloTypeId = " + linkLocalPk,
                        false, true);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.RelinkLocalHelicopterIds()", false);
            }
            return affected;
        }

        /// <summary>
        /// Both conditions accept either id kind. For example, hllId 5 and helicopterId 3 match a
        /// row with HLLId 5 and mHelicopterId 3, and equally one with mHLLId 5 and HelicopterId 3.
        /// Soft-deleted rows can be returned. It returns null when nothing matches or the query
        /// throws.
        /// </summary>
        public HelideckInspHeloTypeModel GetFirst(int hllId, int helicopterId)
        {
            try
            {
                string sqlQuery = "SELECT * FROM HelideckInspHeloType WHERE " +
                                  "(mHLLId = " + hllId + " OR HLLId = " + hllId + ") " +
                                  "AND (HelicopterId = " + helicopterId + " OR mHelicopterId = " + helicopterId + ") " +
                                  "LIMIT 1";
                var res = SQLite.GetAll<HelideckInspHeloTypeModel>(TABLE_NAME, sqlQuery);
                return (res != null && res.Count > 0) ? res[0] : null;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.GetFirst()", false);
                return null;
            }
        }

        /// <summary>
        /// Uses the same either-column filter as GetFirst, but counts instead of loading.
        /// Soft-deleted rows count as existing. A null result or an error gives false.
        /// </summary>
        public bool IsExists(int hllId, int helicopterId)
        {
            int count = 0;
            try
            {
                string sqlQuery = "SELECT COUNT(*) FROM HelideckInspHeloType WHERE " +
                                  "(mHLLId = " + hllId + " OR HLLId = " + hllId + ") " +
                                  "AND (HelicopterId = " + helicopterId + " OR mHelicopterId = " + helicopterId + ")";
                object res = SQLite.RunQuery(sqlQuery, true);
                if (res != null) count = Convert.ToInt32(res);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.IsExists()", false);
            }
            return count > 0 ? true : false;
        }

        /// <summary>
        /// With unSync false it counts every row. With unSync true it counts rows that have no real
        /// SyncId or are flagged updated or deleted.
        /// </summary>
        public int Count(bool unSync)
        {
            int op = 0;
            try
            {
                string sqlQuery = "SELECT COUNT(*) FROM HelideckInspHeloType";
                // The three SyncId tests cover each empty form a SyncId can take here: "0", NULL
                // or an empty string.
                if (unSync)
                    sqlQuery = "SELECT COUNT(*) FROM HelideckInspHeloType WHERE " +
                               "SyncId = '0' OR SyncId IS NULL OR SyncId = '' OR ISUPDATED = 1 OR ISDELETED = 1";

                // RunQuery's scalar is converted only when non-null; otherwise the count stays 0.
                object res = SQLite.RunQuery(sqlQuery, true);
                if (res != null) op = Convert.ToInt32(res);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.Count()", false);
            }
            return op;
        }

        /// <summary>
        /// Fetches the helicopter type data for the given HLL from the server.
        /// </summary>
        public ApiManager.Response.HelideckInspHeloTypeResponseModel Fetch(int hllId, int pageNumber = 1, int maxRecords = 10000)
        {
            // The default response carries an empty list, so callers get a non-null list even on
            // an exception or an unsuccessful reply; ApplyFetch then returns 0 for it.
            ApiManager.Response.HelideckInspHeloTypeResponseModel response =
                new ApiManager.Response.HelideckInspHeloTypeResponseModel()
                {
                    HelideckInspHeloTypeList = new List<DORVERIX.Entities.HelicopterTypeModel>()
                };
            try
            {
                // Sent as query parameters of the GET. The default maxRecords of 10000 asks for a
                // single large page.
                Dictionary<string, object> param = new Dictionary<string, object>()
                {
                    { "hllId",      hllId },
                    { "pageNumber", pageNumber },
                    { "maxRecords", maxRecords },
                };
                var result = ApiHelper.Execute<ApiManager.Response.HelideckInspHeloTypeResponseModel>(
                    "api/HelideckInspection/GetHelicopterTypeData",
                    RestSharp.Method.GET, "", param);

                // Only a successful result replaces the default, so the content of an unsuccessful
                // reply is dropped.
                if (result != null && result.Success)
                    response = result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.Fetch()", false);
            }
            return response;
        }

        /// <summary>
        /// Applies a server response to the local HelicopterType table and
        /// then saves the link rows for the given HLL.
        /// </summary>
        public int ApplyFetch(int serverOrLocalHllId, ApiManager.Response.HelideckInspHeloTypeResponseModel response)
        {
            // Returns what SaveLinks returns, i.e. the number of new link rows, or 0 on early exit
            // or error.
            int op = 0;
            try
            {
                // A null response, a null list or an empty list all return 0 before any database
                // work.
                if (response == null) return 0;
                var items = response.HelideckInspHeloTypeList;
                if (items == null) return 0;
                if (items.Count == 0) return 0;

                // 1) Resolve the LOCAL HLL id AND the server HLL id of the inspection.
                int localHllId = 0;
                // Stays 0 when the inspection has no server id yet; SaveLinks then writes 0 into
                // the HLLId of the new rows.
                int serverHllId = 0;
                // First treats the argument as a server HLLId.
                var hInspList = SQLite.GetAll<HLLItemInspectionModel>(
                    "HLL_Item_Inspection",
                    "SELECT * FROM HLL_Item_Inspection WHERE HLLId = " + serverOrLocalHllId + " LIMIT 1");
                if (hInspList != null && hInspList.Count > 0)
                {
                    // The local id prefers mHLLId, then LocalId.
                    localHllId = hInspList[0].mHLLId > 0 ? hInspList[0].mHLLId : hInspList[0].LocalId;
                    // The argument itself is the fallback, because it has just matched the HLLId
                    // column.
                    serverHllId = hInspList[0].HLLId > 0 ? hInspList[0].HLLId : serverOrLocalHllId;
                }
                else
                {
                    // Second attempt treats the argument as a local mHLLId. Here serverHllId is
                    // taken from the row as is and may be 0.
                    var hInspByLocal = SQLite.GetAll<HLLItemInspectionModel>(
                        "HLL_Item_Inspection",
                        "SELECT * FROM HLL_Item_Inspection WHERE mHLLId = " + serverOrLocalHllId + " LIMIT 1");
                    if (hInspByLocal != null && hInspByLocal.Count > 0)
                    {
                        localHllId = hInspByLocal[0].mHLLId > 0 ? hInspByLocal[0].mHLLId : hInspByLocal[0].LocalId;
                        serverHllId = hInspByLocal[0].HLLId;
                    }
                }

                // Without a local inspection row it logs and returns before any HelicopterType row
                // is written.
                if (localHllId <= 0)
                {
                    // Inspection row not in local DB yet; nothing we can safely link.
                    CommonMethods.LogError(
                        "ApplyFetch skipped: no local HLL row for id=" + serverOrLocalHllId,
                        "HelideckInspHeloType.ApplyFetch()", false);
                    return 0;
                }

                // 2) Upsert the helicopter type rows into the local HelicopterType table.
                HelicopterTypeDAL mdal = new HelicopterTypeDAL();
                // Collects one model per usable server type, carrying both ids where they can be
                // resolved, as the input for SaveLinks.
                List<DORVERIX.Entities.HelicopterTypeModel> selected = new List<DORVERIX.Entities.HelicopterTypeModel>();
                foreach (var type in response.HelideckInspHeloTypeList)
                {
                    try
                    {
                        // Types without a server HelicopterId are ignored, since lookups and links
                        // here key on it.
                        if (type == null || type.HelicopterId <= 0)
                            continue;

                        // Looks up the local helicopter type by server id.
                        HelicopterTypeModel existing = mdal.GetFirst(type.HelicopterId);
                        if (existing != null)
                        {
                            // Local id from mHelicopterId, else LocalId, else a direct column
                            // read.
                            int existingLocal = existing.mHelicopterId > 0 ? existing.mHelicopterId : existing.LocalId;
                            if (existingLocal <= 0)
                            {
                                object rr = SQLite.RunQuery(
                                    "SELECT mHelicopterId FROM HelicopterType WHERE HelicopterId = " + type.HelicopterId + " LIMIT 1",
                                    true);
                                if (rr != null && rr != DBNull.Value) existingLocal = Convert.ToInt32(rr);
                            }
                            // Both fields get the resolved id, so SaveLinks' pairing, which reads
                            // mHelicopterId and then LocalId, sees it.
                            if (existingLocal > 0)
                            {
                                existing.mHelicopterId = existingLocal;
                                existing.LocalId = existingLocal;
                            }
                            // Added even when no local id was found; SaveLinks then matches and
                            // inserts it by server id alone.
                            selected.Add(existing);
                        }
                        else
                        {
                            // New type: missing audit fields are filled with the current user and
                            // time before insert.
                            string userId = GetLoginParameter.UserId ?? "";
                            if (!type.CreatedOn.HasValue) type.CreatedOn = DateTime.Now;
                            if (string.IsNullOrEmpty(type.CreatedBy)) type.CreatedBy = userId;
                            if (!type.ModifiedOn.HasValue) type.ModifiedOn = DateTime.Now;
                            if (string.IsNullOrEmpty(type.ModifiedBy)) type.ModifiedBy = userId;
                            // Local keys are reset before InsertUpdate; afterwards the model's own
                            // fields or a lookup by HelicopterId supply the new local id.
                            type.mHelicopterId = 0;
                            type.LocalId = 0;
                            mdal.InsertUpdate(type);
                            // Resolve the local id after insert.
                            int insertedLocal = type.mHelicopterId > 0 ? type.mHelicopterId : type.LocalId;
                            // Fallback when InsertUpdate left no key on the model: read it back by
                            // server id.
                            if (insertedLocal <= 0)
                            {
                                object rr = SQLite.RunQuery(
                                    "SELECT mHelicopterId FROM HelicopterType WHERE HelicopterId = " + type.HelicopterId + " LIMIT 1",
                                    true);
                                if (rr != null && rr != DBNull.Value) insertedLocal = Convert.ToInt32(rr);
                            }
                            // Can still be 0 here, in which case the link is later keyed by server
                            // id only.
                            type.mHelicopterId = insertedLocal;
                            type.LocalId = insertedLocal;
                            selected.Add(type);
                        }
                    }
                    catch (Exception exo)
                    {
                        // If one type fails, the raw server model is still added unless that
                        // HelicopterId is already in the list, so a single bad row does not drop
                        // its link.
                        if (type != null && type.HelicopterId > 0 &&
                            !selected.Any(s => s != null && s.HelicopterId == type.HelicopterId))
                        {
                            selected.Add(type);
                        }
                        CommonMethods.LogError(exo.Message, "HelideckInspHeloType.ApplyFetch(master)", false);
                        continue;
                    }
                }

                // Diffs and saves the links under the local inspection id, passing the server id
                // for the HLLId column of new rows.
                op = SaveLinks(localHllId, selected, serverHllId);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.ApplyFetch()", false);
            }
            return op;
        }

        /// <summary>
        /// Persists helicopter LINKS for a single inspection. Reads the existing
        /// rows for (localHllId), diffs against the selected set, deletes
        /// rows no longer selected, and inserts missing rows.
        /// Returns the count of new inserts; existing matching rows are untouched.
        /// </summary>
        public int SaveLinks(int localHllId, List<HelicopterTypeModel> selected, int serverHllId = 0)
        {
            // Counts only newly inserted rows; deletions are not included.
            int op = 0;
            try
            {
                // The local inspection id is required; a server id alone is not enough.
                if (localHllId <= 0) return 0;

                // Each row carries both local ids and server ids.
                // Diff logic is keyed by helicopter (local id OR server id).
                var existing = GetByHLLId(localHllId) ?? new List<HelideckInspHeloTypeModel>();
                // A null selection is treated as empty, which removes every link for the
                // inspection.
                selected = selected ?? new List<HelicopterTypeModel>();

                // A dropped link the server holds is soft-deleted and its server id collected for
                // SyncDelete, which hard-deletes it once the server accepts. Offline it stays
                // soft-deleted for the sync's helicopter-link step.
                var dropped = new List<DeletedItem>();

                // With nothing selected, every existing link is removed and 0 is returned.
                if (selected.Count == 0)
                {
                    foreach (var old in existing)
                    {
                        // Key used for the hard delete: mHInspHeloTypeId, else LocalId.
                        int oldPk = old.mHInspHeloTypeId > 0 ? old.mHInspHeloTypeId : old.LocalId;
                        // Rows the server knows about (HInspHeloTypeId > 0) are soft-deleted and
                        // queued for the server. Rows never synced are hard-deleted at once, since
                        // the server holds no copy.
                        if (old.HInspHeloTypeId > 0) { Delete(old); dropped.Add(new DeletedItem { Id = old.HInspHeloTypeId }); }
                        else if (oldPk > 0)
                            SQLiteHelper.ExecuteQuery(
                                string.Format("DELETE FROM {0} WHERE mHInspHeloTypeId = {1}", TABLE_NAME, oldPk),
                                false, true);
                    }
                    // The server delete is attempted only when a connection check passes.
                    if (dropped.Count > 0 && InternetChecker.CheckForInternetConnection()) SyncDelete(dropped);
                    return op;
                }

                // Build one (localHelo, serverHelo) pair per selected helicopter,
                // keeping pairs where EITHER side is non-zero.
                var pairs = selected.Select(h => new
                {
                    LocalHelo  = h.mHelicopterId > 0 ? h.mHelicopterId : h.LocalId,
                    ServerHelo = h.HelicopterId  > 0 ? h.HelicopterId  : 0
                })
                .Where(x => x.LocalHelo > 0 || x.ServerHelo > 0)
                .ToList();

                // A server id matches HelicopterId; a local id matches mHelicopterId or
                // HelicopterId. For example, a pair (local 4, server 22) keeps a row with
                // HelicopterId 22 and also one with mHelicopterId 4. A pair (local 7, server 0)
                // also keeps a row whose HelicopterId is 7.
                bool RowMatches(HelideckInspHeloTypeModel row, int localHelo, int serverHelo) =>
                    (serverHelo > 0 && row.HelicopterId == serverHelo) ||
                    (localHelo > 0 && (row.mHelicopterId == localHelo || row.HelicopterId == localHelo));

                // Remove existing rows that no longer appear in the selection.
                foreach (var old in existing)
                {
                    // A row survives if any selected pair matches it.
                    bool keep = pairs.Any(p => RowMatches(old, p.LocalHelo, p.ServerHelo));
                    if (!keep)
                    {
                        int oldPk = old.mHInspHeloTypeId > 0 ? old.mHInspHeloTypeId : old.LocalId;
                        // Same split as the empty-selection branch: soft delete plus queue for
                        // rows with a server id, hard delete for the rest.
                        if (old.HInspHeloTypeId > 0) { Delete(old); dropped.Add(new DeletedItem { Id = old.HInspHeloTypeId }); }
                        else if (oldPk > 0)
                            SQLiteHelper.ExecuteQuery(
                                string.Format("DELETE FROM {0} WHERE mHInspHeloTypeId = {1}", TABLE_NAME, oldPk),
                                false, true);
                    }
                }
                // One batched server delete for everything dropped in this call.
                if (dropped.Count > 0 && InternetChecker.CheckForInternetConnection()) SyncDelete(dropped);

                // Re-load after deletions so the upsert check is accurate.
                var existingAfter = (GetByHLLId(localHllId) ?? new List<HelideckInspHeloTypeModel>()).Where(r => !r.IsDeleted).ToList();

                // Inserts a row for each selected pair that no live row already covers.
                foreach (var pair in pairs)
                {
                    // Only rows that are not soft-deleted count. A pair that matches only a
                    // soft-deleted row therefore gets a new row next to it.
                    if (existingAfter.Any(r => RowMatches(r, pair.LocalHelo, pair.ServerHelo)))
                        continue; // already linked

                    int localHelo  = pair.LocalHelo;
                    int serverHelo = pair.ServerHelo;

                    // With only a server id, the local helicopter id is resolved first through the
                    // model, then through a direct column read.
                    if (localHelo <= 0 && serverHelo > 0)
                    {
                        // Caller only knows server id: look up local row via HelicopterId.
                        HelicopterTypeModel lookup = new HelicopterTypeDAL().GetFirst(serverHelo);
                        if (lookup != null) localHelo = lookup.mHelicopterId > 0 ? lookup.mHelicopterId : lookup.LocalId;
                        if (localHelo <= 0)
                        {
                            object mRes = SQLite.RunQuery(
                                "SELECT mHelicopterId FROM HelicopterType WHERE HelicopterId = " + serverHelo + " LIMIT 1",
                                true);
                            if (mRes != null && mRes != DBNull.Value) localHelo = Convert.ToInt32(mRes);
                        }
                    }

                    // A pair with neither id resolved is skipped silently.
                    if (localHelo <= 0 && serverHelo <= 0)
                        continue;

                    // Single quotes are doubled so the user id can sit inside a SQL string
                    // literal.
                    string uid = (GetLoginParameter.UserId ?? "").Replace("'", "''");
                    // New rows start with HInspHeloTypeId 0 and SyncId '0'. SQLite's
                    // datetime('now') gives UTC, whereas the other methods stamp DateTime.Now.
                    string insertSql =
                        "INSERT INTO HelideckInspHeloType " +
                        "(HInspHeloTypeId, mHelicopterId, HelicopterId, mHLLId, HLLId, " +
                        " SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn) VALUES " +
                        "(0, " +
                        (localHelo > 0 ? localHelo : 0).ToString() + ", " +
                        serverHelo.ToString() + ", " +
                        localHllId.ToString() + ", " +
                        (serverHllId > 0 ? serverHllId : 0).ToString() + ", " +
                        "'0', '" + uid + "', datetime('now'), '" + uid + "', datetime('now'))";

                    // The ExecuteQuery result is treated as the new row's mHInspHeloTypeId; 0 or
                    // less counts as a failed insert.
                    int newLocal = SQLiteHelper.ExecuteQuery(insertSql, true, true);
                    if (newLocal > 0)
                    {
                        // SyncId becomes the new key, e.g. key 91 gives SyncId '91', which Sync
                        // later uses to match the server reply.
                        SQLiteHelper.ExecuteQuery(
                            "UPDATE HelideckInspHeloType SET SyncId = '" + newLocal + "' " +
                            "WHERE mHInspHeloTypeId = " + newLocal,
                            false, true);
                        // Only confirmed inserts are counted.
                        op++;
                    }
                    else
                    {
                        // Logs the ids involved; the loop goes on with the next pair.
                        CommonMethods.LogError(
                            "SaveLinks INSERT failed. mHLLId=" + localHllId +
                            " mHelicopterId=" + localHelo +
                            " HelicopterId=" + serverHelo,
                            "HelideckInspHeloType.SaveLinks()", false);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.SaveLinks()", false);
            }
            return op;
        }

        /// <summary>
        /// Overload for call-sites where only the helicopter IDs are known.
        /// Each id is resolved to its HelicopterTypeModel, or wrapped in a stub
        /// HelicopterTypeModel carrying it as the local id.
        /// </summary>
        public int SaveLinks(int localHllId, List<int> selectedHelicopterIds, int serverHllId = 0)
        {
            // Ids of 0 or less are dropped and duplicates removed, e.g. [3, 3, 0, 5] becomes [3,
            // 5].
            var models = (selectedHelicopterIds ?? new List<int>())
                .Where(id => id > 0)
                .Distinct()
                .Select(id =>
                {
                    // Looks each id up with the same HelicopterTypeDAL.GetFirst that other methods
                    // call with server ids.
                    var h = new HelicopterTypeDAL().GetFirst(id);
                    // If the lookup misses, the stub carries the id as mHelicopterId with no
                    // server id, so SaveLinks matches it by local id only.
                    return h ?? new HelicopterTypeModel() { mHelicopterId = id, HelicopterId = 0 };
                })
                .ToList();
            // Delegates to the model-based SaveLinks.
            return SaveLinks(localHllId, models, serverHllId);
        }

        /// <summary>
        /// Updates the server HLL id on all link rows for a given local HLL id.
        /// No-op unless both arguments are positive.
        /// </summary>
        public int UpdateHLLId(int localHllId, int serverHllId)
        {
            // Returns the number of rows updated, or 0.
            int op = 0;
            try
            {
                // Both ids must be positive; otherwise nothing is written.
                if (localHllId <= 0 || serverHllId <= 0) return 0;
                // Gives every link row of the inspection its server HLLId. Sync sends only rows
                // with HLLId > 0.
                string sqlQuery = string.Format(
                    "UPDATE {0} SET HLLId = {1} WHERE mHLLId = {2}",
                    TABLE_NAME, serverHllId, localHllId);
                op = SQLiteHelper.ExecuteQuery(sqlQuery, false, true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.UpdateHLLId()", false);
            }
            return op;
        }

        /// <summary>
        /// Stamps the server Helicopter Id onto a specific link row.
        /// </summary>
        public int StampHelicopterId(int localLinkPk, int serverHelicopterId)
        {
            // Returns rows updated, or 0 when an id is not positive or the update throws.
            try
            {
                if (localLinkPk <= 0 || serverHelicopterId <= 0) return 0;
                // Targets one link row by its local key. Sync requires HelicopterId > 0 before
                // sending a row.
                string sqlQuery = string.Format(
                    "UPDATE {0} SET HelicopterId = {1} WHERE mHInspHeloTypeId = {2}",
                    TABLE_NAME, serverHelicopterId, localLinkPk);
                return SQLiteHelper.ExecuteQuery(sqlQuery, false, true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.StampHelicopterId()", false);
                return 0;
            }
        }

        /// <summary>
        /// Hard-deletes all link rows for the given HLL (local id, server id or both).
        /// </summary>
        public int HardDeleteByHLL(int localHllId, int serverHllId = 0)
        {
            // Removes rows locally with no server call and no soft delete.
            try
            {
                // Needs at least one positive id.
                if (localHllId <= 0 && serverHllId <= 0) return 0;
                // The WHERE clause is built from whichever ids are positive, e.g. (10, 0) gives
                // "mHLLId = 10" and (10, 44) gives "(mHLLId = 10 OR HLLId = 44)".
                string where = (localHllId > 0 && serverHllId > 0)
                    ? string.Format("(mHLLId = {0} OR HLLId = {1})", localHllId, serverHllId)
                    : (localHllId > 0
                        ? string.Format("mHLLId = {0}", localHllId)
                        : string.Format("HLLId = {0}", serverHllId));
                return SQLiteHelper.ExecuteQuery(
                    "DELETE FROM HelideckInspHeloType WHERE " + where,
                    false, true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.HardDeleteByHLL()", false);
                return 0;
            }
        }

        /// <summary>
        /// Runs the action on the UI thread. Kept out of Sync so that Sync itself names no WPF type.
        /// </summary>
        private static void OnUiThread(Action action) => System.Windows.Application.Current.Dispatcher.Invoke(action);

        /// <summary>
        /// Pushes unsynced link rows to the server.
        /// Only rows where both HelicopterId > 0 AND HLLId > 0 are sent.
        /// </summary>
        public int Sync(List<HelideckInspHeloTypeModel> list, bool showLog = false)
        {
            // Returns the number of rows the server accepted, 0 when nothing qualifies, or -1 on
            // an exception.
            int op = 0;
            try
            {
                if (list == null || list.Count == 0) return 0;

                // Only rows carrying both server ids are sent; the others wait for UpdateHLLId or
                // StampHelicopterId.
                List<HelideckInspHeloTypeModel> valid = list
                    .Where(m => m != null && m.HelicopterId > 0 && m.HLLId > 0)
                    .ToList();

                if (valid.Count == 0) return 0;

                // SyncId falls back to the local key, so each server reply can be matched back to
                // its row. With no key it stays "0".
                foreach (var l in valid)
                {
                    int localPk = l.mHInspHeloTypeId > 0 ? l.mHInspHeloTypeId : l.LocalId;
                    if (string.IsNullOrWhiteSpace(l.SyncId) || l.SyncId == "0")
                        l.SyncId = localPk > 0 ? localPk.ToString() : "0";
                }

                // Maps each row to the request model; local key columns and IsDeleted are not part
                // of the request.
                List<ApiManager.Requests.HelideckInspHeloTypeRequestModel> apiList =
                    new List<ApiManager.Requests.HelideckInspHeloTypeRequestModel>();
                foreach (HelideckInspHeloTypeModel l in valid)
                {
                    apiList.Add(new ApiManager.Requests.HelideckInspHeloTypeRequestModel
                    {
                        HInspHeloTypeId = l.HInspHeloTypeId,
                        HelicopterId  = l.HelicopterId,
                        HLLId        = l.HLLId,
                        SyncId           = l.SyncId,
                        CreatedBy        = !string.IsNullOrEmpty(l.CreatedBy) ? l.CreatedBy : l.ModifiedBy ?? GetLoginParameter.UserId,
                        ModifiedBy       = l.ModifiedBy ?? GetLoginParameter.UserId,
                        CreatedOn        = l.CreatedOn,
                        ModifiedOn       = l.ModifiedOn ?? DateTime.Now
                    });
                }

                // Sent as a JSON body with one key holding the whole list.
                Dictionary<string, object> param = new Dictionary<string, object>()
                    { { "HelideckInspHeloTypeList", apiList } };
                string jsonData = JsonConvert.SerializeObject(param);

                var syncs = ApiHelper.Execute<List<SyncResult>>(
                    "api/HelideckInspection/SaveHelideckInspHeloType",
                    RestSharp.Method.POST, jsonData);

                // One SyncResult per row. A null response fails in this loop and is reported as
                // -1.
                foreach (SyncResult item in syncs)
                {
                    // A failed row is not counted. Its result is saved, and the message is shown
                    // first when showLog is set.
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            // Dispatcher.Invoke blocks the sync until the dialog is closed.
                            OnUiThread(() =>
                            {
                                frmMessageBox messageBox = new frmMessageBox
                                {
                                    Message     = item.ErrorMessage,
                                    BoxTitle    = "Inspection Management System",
                                    SubmitText  = "Ok",
                                    CancelText  = "Cancel"
                                };
                                messageBox.ShowDialog();
                            });
                        }
                        item.Save();
                        continue;
                    }
                    op++;

                    // Removes any stored result with the same SyncId and EntityName, clearing an
                    // earlier failure for this row.
                    List<SyncResult> allResults = new SyncResult().GetAll();
                    allResults = allResults
                        .Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName)
                        .ToList();
                    new SyncResult().SaveAll(allResults);

                    // Write back the server-assigned pk into the local DB row.
                    SQLite.UpdateSyncResult(TABLE_NAME, "HInspHeloTypeId", item.EntityId, item.SyncId);

                    // Reflect the server id on the in-memory row.
                    HelideckInspHeloTypeModel syncedRow = valid.FirstOrDefault(r => r.SyncId == item.SyncId);
                    if (syncedRow != null)
                    {
                        // Only the in-memory row changes here; the database row is written by
                        // UpdateSyncResult above.
                        syncedRow.HInspHeloTypeId = Convert.ToInt32(item.EntityId);
                        syncedRow.IsSynced = true;
                        syncedRow.IsUpdated = false;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.Sync()", false);
                // -1 sets an exception apart from an empty batch (0).
                op = -1;
            }
            return op;
        }

        public int SyncDelete(List<DeletedItem> list)
        {
            // Returns the number of ids sent when the server accepts, 0 on an empty list, a null
            // reply or a server error, and -1 on an exception.
            int op = 0;
            try
            {
                if (list == null || list.Count == 0) return 0;
                // The DeletedItem list is posted under the key "Ids".
                Dictionary<string, object> param = new Dictionary<string, object>()
                    { { "Ids", list } };
                string jsonData = JsonConvert.SerializeObject(param);

                var item = ApiHelper.Execute<SyncResult>(
                    "api/HelideckInspection/DeleteHelideckInspHeloType",
                    RestSharp.Method.POST, jsonData);
                // With no reply the local soft-deleted rows stay in place.
                if (item == null) return 0;

                // The failure is stored and the local rows are left soft-deleted.
                if (item.ErrorOccured)
                {
                    item.Save();
                    return 0;
                }

                // The count is the number sent, not the number the server reports back.
                op = list.Count;

                // Clears any earlier stored result for the same SyncId and EntityName.
                List<SyncResult> results = new SyncResult().GetAll();
                results = results
                    .Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName)
                    .ToList();
                new SyncResult().SaveAll(results);

                // EntityId is read as a comma-separated list of server ids, e.g. "12, 15"
                // hard-deletes rows 12 and 15. Blank or non-numeric parts are skipped.
                if (!string.IsNullOrWhiteSpace(item.EntityId))
                {
                    foreach (string sid in item.EntityId.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int serverId;
                        if (int.TryParse(sid.Trim(), out serverId) && serverId > 0)
                            SQLiteHelper.ExecuteQuery(
                                string.Format("DELETE FROM {0} WHERE HInspHeloTypeId = {1}", TABLE_NAME, serverId),
                                false, true);
                    }
                }
                else
                {
                    // Server returned no EntityId - fall back to deleting every
                    // id that was sent to the server.
                    foreach (var deleted in list)
                    {
                        // Fallback: each positive id sent is hard-deleted locally.
                        if (deleted.Id > 0)
                            SQLiteHelper.ExecuteQuery(
                                string.Format("DELETE FROM {0} WHERE HInspHeloTypeId = {1}", TABLE_NAME, deleted.Id),
                                false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "HelideckInspHeloType.SyncDelete()", false);
                // -1 sets an exception apart from a rejected or empty request (0).
                op = -1;
            }
            return op;
        }
    }
}
