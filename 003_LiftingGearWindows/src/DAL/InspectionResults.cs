/*
 * Manages inspection results in the local SQLite table Inspection_Results and pushes them to the
 * server. Rows arrive through BulkInsertUpdate, which looks up each row's ItemMasterId from its
 * ItemId and clears placeholder 1900-01-01 result dates. They also arrive through InsertUpdate,
 * which flags new and changed rows IsUpdated. Sync posts the non-deleted rows, writes each
 * returned server id into InspectionPromptResultId, clears the row's IsUpdated flag, links pending
 * Corrective_Actions rows to that id and prunes matching SyncResult records. Deletes here remove
 * rows outright, and ClearRowsThatCannotSync purges flagged-deleted rows and marks rows that
 * already hold a server id as synced.
 */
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
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionResults
    {
        private const string TABLE_NAME = "Inspection_Results";

        public int BulkInsertUpdate(List<DORVERIX.Entities.InspectionResultModel> list)
        {
            var ret = 0;
            try
            {
                foreach(var item in list)
                {
                    // The item's ItemId must match a stored inspection item. If none does,
                    // FirstOrDefault returns null and reading Id throws, so the catch logs it and
                    // returns 0 with none of the batch inserted.
                    item.ItemMasterId = new DAL.InspectionItem().Get(new InspectionItemModel()
                    {
                        ItemId = item.ItemId,
                    }).FirstOrDefault().Id;
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == default(DateTime))
                    {
                        item.ModifiedOn = DateTime.Now;
                    }
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    // A placeholder date such as "1900-01-01 00:00:00" is stored as null.
                    if (IsSqlEmptyDate(item.ResultDate)) item.ResultDate = null;
                    if (item.CreatedOn == default(DateTime))
                    {
                        item.CreatedOn = DateTime.Now;
                    }
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }

                ret = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Inspection_Results.BulkInsertUpdate()");
            }

            return ret;
        }

        /// <summary>
        /// Results with Id &gt; 0 are updated and flagged IsUpdated. New ones are inserted, then
        /// given their Id as SyncId and flagged IsUpdated, so the sync still sends them. A null
        /// Comments falls back to CertNumber.
        /// </summary>
        public int InsertUpdate(DORVERIX.Entities.InspectionResultModel model)
        {
            var ret = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.ResultDate = model.ResultDate;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.Comments = model.Comments != null ? model.Comments : model.CertNumber;
                if (model.Id > 0)
                {
                    model.IsUpdated = 1;
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        ret++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);

                    ret = model.Id > 0 ? ret + 1 : ret;
                    // SyncId was built from the pre-insert Id ("0"); the sync writes the server id
                    // back to the row whose SyncId is the local Id, so it is rewritten to that, and
                    // the row is flagged so that it still reads as not yet sent.
                    if (model.Id > 0 && model.SyncId == "0") { model.SyncId = model.Id.ToString(); model.IsUpdated = 1; SQLite.Update(TABLE_NAME, model); }
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Inspection_Results.InsertUpdate()");
            }

            return ret;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Ids of 0 or below return 0 without touching the database. Otherwise the row is
            // removed rather than flagged, so neither Count(true) nor Sync sees it again.
            if (id <= 0) return 0;
            return SQLiteHelper.ExecuteQuery($"DELETE FROM Inspection_Results WHERE Id = {id}", false, true);
        }

        /// <summary>
        /// Deletes local inspection results that belong to the inspection item whose item type changed.
        /// </summary>
        public int DeleteForItemTypeChange(int localItemId, int serverItemId)
        {
            // One positive id is enough to proceed, and 0 is returned only when both ids are 0 or
            // below.
            if (localItemId <= 0 && serverItemId <= 0) return 0;

            var ret = 0;
            try
            {
                SQLiteHelper.Connect();

                // Every row is loaded without a filter and checked in memory.
                var list = Get() ?? new List<DORVERIX.Entities.InspectionResultModel>();
                foreach (var item in list)
                {
                    // Rows without a stored Id and rows already flagged deleted are left alone.
                    if (item == null || item.Id <= 0 || item.IsDeleted == 1) continue;
                    // CorrectiveActions.BelongsToInspectionItem decides the match from the row's
                    // ItemMasterId and ItemId, compared against both item ids.
                    if (!CorrectiveActions.BelongsToInspectionItem(item.ItemMasterId, item.ItemId, localItemId, serverItemId)) continue;
                    if (Delete(item.Id) > 0) ret++;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Results.DeleteForItemTypeChange()");
            }

            return ret;
        }

        /// <summary>
        /// Placeholder 1900-01-01 dates also read back as null here, so callers never receive them.
        /// </summary>
        public List<DORVERIX.Entities.InspectionResultModel> Get(DORVERIX.Entities.InspectionResultModel model = null)
        {
            List<DORVERIX.Entities.InspectionResultModel> list = new List<DORVERIX.Entities.InspectionResultModel>();

            try
            {
                list = SQLite.GetAll<DORVERIX.Entities.InspectionResultModel>(TABLE_NAME, model);
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        if (IsSqlEmptyDate(item.ResultDate)) item.ResultDate = null;
                    }
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Inspection_Results.Get()");
            }
            return list;
        }

        public int Count(bool unSync)
        {
            var ret = 0;
            try
            {
                var query = "SELECT COUNT(*) FROM Inspection_Results";
                // Unlike the prompt tables, rows flagged IsDeleted also count as unsynced here.
                if (unSync)
                    query = $"SELECT COUNT(*) FROM Inspection_Results WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var obj = SQLite.RunQuery(query);
                if (obj != null)
                    ret = Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Inspection_Results.Get()");
            }
            return ret;
        }

        public void ClearRowsThatCannotSync()
        {
            try
            {
                SQLiteHelper.Connect();
                // Rows flagged IsDeleted are removed outright, since Sync never sends them.
                SQLiteHelper.ExecuteQuery("DELETE FROM Inspection_Results WHERE IFNULL(IsDeleted,0) = 1", false, true);
                // For example, a live row with Id 7, InspectionPromptResultId 120, IsUpdated 0 and
                // SyncId NULL gets SyncId "7". With a non-null SyncId and IsUpdated 0, Count(true)
                // no longer counts it.
                SQLiteHelper.ExecuteQuery("UPDATE Inspection_Results SET IsUpdated = 0, SyncId = CAST(Id AS TEXT) WHERE IFNULL(IsDeleted,0) = 0 AND IFNULL(InspectionPromptResultId,0) > 0 AND IFNULL(IsUpdated,0) = 0 AND (SyncId IS NULL OR TRIM(IFNULL(SyncId,'')) = '' OR SyncId = '0')", false, true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Results.ClearRowsThatCannotSync()");
            }
        }

        private static bool IsSqlEmptyDate(string value)
        {
            // Null or whitespace is not treated as a placeholder, and the ordinal prefix check
            // runs after trimming, so "  1900-01-01T00:00" matches.
            return !string.IsNullOrWhiteSpace(value) && value.Trim().StartsWith("1900-01-01", StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the number of results the server accepted, or 0 for empty input or a null
        /// response. If anything throws it returns -1, and local updates already made stay in
        /// place.
        /// </summary>
        public int Sync(List<DORVERIX.Entities.InspectionResultModel> list)
        {
            var ret = 0;
            try
            {
                if (list == null || list.Count == 0)
                    return 0;

                // Null rows and deleted rows are dropped, so deletions are never posted here.
                var offlineData = list
                    .Where(item => item != null && item.IsDeleted != 1)
                    .ToList();

                // Rows without a usable SyncId send their local Id instead, so Id 15 with SyncId
                // "0" goes out as "15" and the response can name the local row. This also changes
                // the caller's objects.
                foreach (var item in offlineData)
                {
                    if (item.Id > 0 && (string.IsNullOrEmpty(item.SyncId) || item.SyncId == "0"))
                        item.SyncId = item.Id.ToString();
                }

                if (offlineData.Count == 0)
                    return 0;

                var data = new Dictionary<string, List<DORVERIX.Entities.InspectionResultModel>>();
                data.Add("InspectionPromtResultList", offlineData);
                string jsonString = JsonConvert.SerializeObject(data);
                var syncRetList = ApiHelper.Execute<List<SyncResult>>("api/inspectionPromptResult/saveInspectionPromptResult", Method.POST, jsonString);
                if (syncRetList == null)
                    return ret;

                for (var i = 0; i < syncRetList.Count; i++)
                {
                    var syncRet = syncRetList[i];
                    if (syncRet == null)
                        continue;

                    // Failed results are kept through Save and are neither counted nor applied
                    // locally.
                    if (syncRet.ErrorOccured)
                    {
                        syncRet.Save();
                        continue;
                    }

                    // A success is counted even when no local row can be found for it below.
                    ret++;

                    string localKey = syncRet.SyncId;
                    // When the server returns no key, result i is matched to the i-th row sent,
                    // which assumes results come back in the order sent. For example, after
                    // sending Ids 15 and 16, a keyless second result maps to "16", and when only
                    // one row was sent, any further keyless result maps to that row.
                    if (string.IsNullOrWhiteSpace(localKey) || localKey == "0")
                    {
                        if (i < offlineData.Count && offlineData[i].Id > 0)
                            localKey = offlineData[i].Id.ToString();
                        else if (offlineData.Count == 1 && offlineData[0].Id > 0)
                            localKey = offlineData[0].Id.ToString();
                    }

                    // All stored SyncResult records are read, those with this key and this
                    // result's EntityName are removed, and the rest are saved back with SaveAll.
                    // This runs before the key check below, so it happens even when the key is
                    // unusable.
                    var oldResults = new SyncResult().GetAll();
                    oldResults = oldResults
                        .Where(x => x.SyncId != localKey || x.EntityName != syncRet.EntityName)
                        .ToList();

                    new SyncResult().SaveAll(oldResults);

                    // Without a usable key no local row can be matched, so every step below is
                    // skipped.
                    if (string.IsNullOrWhiteSpace(localKey) || localKey == "0")
                        continue;

                    syncRet.SyncId = localKey;
                    // The server EntityId is handed to UpdateSyncResult together with the column
                    // name InspectionPromptResultId and the local key.
                    SQLite.UpdateSyncResult(TABLE_NAME, "InspectionPromptResultId", syncRet.EntityId, localKey, null);

                    // The row whose Id equals the key is marked as sent, with IsUpdated 0 and
                    // SyncId set to that Id, which removes it from Count(true). A non-numeric key
                    // skips this step.
                    if (int.TryParse(localKey, out int localIdForCleanup) && localIdForCleanup > 0)
                        SQLiteHelper.ExecuteQuery($"UPDATE Inspection_Results SET IsUpdated = 0, SyncId = '{localIdForCleanup}' WHERE Id = {localIdForCleanup}", false, true);

                    // Corrective actions created against the local result take the server id
                    // unless they already hold a different one. For example, key "15" with
                    // EntityId 903 sets InspectionPromptResultId to 903 on rows with
                    // LocalInspectionPromptResultId 15 and InspectionPromptResultId 0 or 903; the
                    // values are bound as parameters.
                    var updateCaCmd = "UPDATE Corrective_Actions SET InspectionPromptResultId = @EntityId " +
                                      "WHERE IFNULL(LocalInspectionPromptResultId,0) = CAST(@LocalKey AS INTEGER) AND IFNULL(LocalInspectionPromptResultId,0) > 0 " +
                                      "AND (IFNULL(InspectionPromptResultId,0) = 0 OR InspectionPromptResultId = @EntityId)";
                    var updateCaParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@EntityId", syncRet.EntityId),
                        new SQLiteParameter("@LocalKey", localKey)
                    };
                    SQLiteHelper.ExecuteQuery(updateCaCmd, false, true, updateCaParams);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Inspection_Results.Sync()");
                ret = -1;
            }
            return ret;
        }
    }
}
