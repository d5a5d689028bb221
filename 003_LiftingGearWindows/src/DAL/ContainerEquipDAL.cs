/*
 * Manages container equipment rows locally and keeps them in step with the web service. Local
 * edits go through InsertUpdate, which sets IsUpdated, and through the soft deletes, which also
 * set IsDeleted and clear SyncId; Count(true) counts exactly such rows. Sync posts changed records
 * and SyncDelete posts deleted ids. Each successful SyncResult triggers SaveAll on the stored
 * results, and then either the local row is updated or it is removed. Fetch and BulkInsertUpdate
 * bring server data in. Only GetByItemId and GetByLocalItemId leave out soft-deleted rows.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class ContainerEquipDAL
    {
        const string TABLE_NAME = "ContainerEquipment";

        public int BulkInsertUpdate(List<ContainerEquipmentModel> list)
        {
            int rowsAffected = 0;
            try
            {
                foreach (var model in list)
                {
                    // The bulk path keeps existing user names and stamps every row's ModifiedOn
                    // with the current time; CreatedOn is set only when the row has none.
                    model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                    model.ModifiedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    if (model.CreatedOn == default(DateTime))
                        model.CreatedOn = DateTime.Now;

                    // A row without a local id gets SyncId "0" as a placeholder, because its id is
                    // known only after the insert. Other rows keep their SyncId or take their
                    // local id as text.
                    if (model.LocalContainerEquipmentId == 0)
                        model.SyncId = "0";   // recovery flag
                    else
                        model.SyncId = model.SyncId ?? model.LocalContainerEquipmentId.ToString();
                }

                rowsAffected = SQLite.BulkInsert(TABLE_NAME, list);

                // Fix bad SyncIds post-insert
                string sql = @"UPDATE ContainerEquipment 
                   SET SyncId = CAST(LocalContainerEquipmentId AS TEXT) 
                   WHERE SyncId IS NULL OR SyncId = '0'";

                // The returned count is still the one from BulkInsert; this update does not add to
                // it.
                SQLiteHelper.ExecuteQuery(sql);
            }
            catch (Exception ex) 
            { CommonMethods.LogError(ex.Message, "ContainerEquipment.BulkInsertUpdate()"); }

            return rowsAffected;
        }

        public int InsertUpdate(ContainerEquipmentModel model)
        {
            int rowsAffected = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // Every save marks the row IsUpdated = 1, so Count(true) reports it as unsynced
                // until it is synced.
                model.IsUpdated = 1;

                // A positive local id means an update, and a missing SyncId is filled from that
                // id. Otherwise the row is inserted as new.
                if (model.LocalContainerEquipmentId > 0)
                {
                    model.SyncId = model.SyncId ?? model.LocalContainerEquipmentId.ToString();
                    object obj = SQLite.Update(TABLE_NAME, model);
                    if (obj != null) rowsAffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;

                    model.LocalContainerEquipmentId =
                        SQLite.Insert(TABLE_NAME, model, true);

                    rowsAffected = model.LocalContainerEquipmentId > 0 ? 1 : 0;

                    // The SyncId can be derived only once the insert has produced the id, so a
                    // second Update writes it (new id 23 gives "23"). The result stays 1 whether
                    // or not that update succeeds.
                    if (model.LocalContainerEquipmentId > 0)
                    {
                        model.SyncId = model.LocalContainerEquipmentId.ToString();
                        SQLite.Update(TABLE_NAME, model); // second step
                    }
                }
            }
            catch (Exception ex)
            { CommonMethods.LogError(ex.Message, "ContainerEquipment.InsertUpdate()"); }

            return rowsAffected;
        }

        public List<ContainerEquipmentModel> Get(ContainerEquipmentModel model = null)
        {
            var list = new List<ContainerEquipmentModel>();
            // On failure this logs the error and returns an empty list, not null, so the filtering
            // callers below do not throw.
            try { list = SQLite.GetAll<ContainerEquipmentModel>(TABLE_NAME, model); }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "ContainerEquipment.Get()"); }
            return list;
        }

        public List<ContainerEquipmentModel> GetByItemId(int itemId)
        {
            var model = new ContainerEquipmentModel { ItemId = itemId };
            // Filters by server ItemId, then drops soft-deleted rows.
            return Get(model).Where(x => x.IsDeleted == 0).ToList();
        }

        public int Delete(int localContainerEquipmentId)
        {
            // This is a soft delete: the row stays with IsDeleted = 1, SyncId cleared and
            // IsUpdated = 1, so it later shows up in Count(true). The result is 0 when no row has
            // that local id.
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string sql = @"
                    UPDATE ContainerEquipment
                    SET IsDeleted = 1,
                        SyncId = NULL,
                        IsUpdated = 1
                    WHERE LocalContainerEquipmentId = @id";

                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@id", localContainerEquipmentId);
                    return cmd.ExecuteNonQuery(); // 1 if row existed & updated
                }
            }
        }


        public int Clear() { return SQLite.ClearTable(TABLE_NAME); }

        public ContainerEquipmentListResponse Fetch(int itemId)
        {
            // Preset empty list; the server result replaces it only when Success is true.
            var response = new ContainerEquipmentListResponse { ContainerEquipmentList = new List<ContainerEquipmentModel>() };
            try
            {
                var param = new Dictionary<string, object> { { "itemId", itemId } };
                var result = ApiHelper.Execute<ContainerEquipmentListResponse>(
                    "api/containerequipment/getContainerEquipmentByItem", Method.GET, "", param);

                if (result.Success) response = result;
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "ContainerEquipment.Fetch()"); }
            return response;
        }

        public int Sync(List<ContainerEquipmentModel> list)
        {
            int syncedCount = 0;

            try
            {
                foreach (var item in list)
                {
                    if (item.ContainerEquipmentId == 0) item.ContainerEquipmentId = 0;
                }

                // The request body is a JSON object with one key, ContainerEquipmentList, that
                // holds the whole list.
                var data = new Dictionary<string, List<ContainerEquipmentModel>> 
                { 
                    { "ContainerEquipmentList", list } 
                };

                var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                var results = ApiHelper.Execute<List<SyncResult>>("api/containerequipment/saveContainerEquipment", Method.POST, jsonString);

                // A null results list throws here, and that lands in the catch, which returns 0.
                foreach (var result in results)
                {
                    // Failed results are saved locally. Each successful one is counted, its stored
                    // result (same entity and SyncId) is dropped, and the local row is then updated
                    // from the result.
                    if (result.ErrorOccured) result.Save();
                    else
                    {
                        syncedCount++;

                        var syncResultList = new SyncResult()
                            .GetAll()
                            .Where(x => x.SyncId != result.SyncId || x.EntityName != result.EntityName)
                            .ToList();

                        new SyncResult().SaveAll(syncResultList);

                        // update sync result id
                        SQLite.UpdateSyncResult(TABLE_NAME, "ContainerEquipmentId", result.EntityId, result.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ContainerEquipment.Sync()");
                // Any exception reports 0 even if some items had already been synced in this call.
                syncedCount = 0;
            }

            return syncedCount;
        }

        public int SyncDelete(List<DeletedItem> list)
        {
            int syncedCount = 0;
            try
            {
                // The request body is a JSON object whose Ids key holds the deleted items.
                var data = new Dictionary<string, object> { { "Ids", list } };
                var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                var results = ApiHelper.Execute<List<SyncResult>>("api/containerequipment/deleteContainerEquipment", Method.POST, jsonString);

                foreach (var result in results)
                {
                    if (result.ErrorOccured) result.Save();
                    else
                    {
                        syncedCount++;

                        var unsyncResultList = new SyncResult()
                            .GetAll()
                            .Where(x => x.SyncId != result.SyncId || x.EntityName != result.EntityName)
                            .ToList();

                        new SyncResult().SaveAll(unsyncResultList);

                        // After the server confirms, the local row is hard-deleted by its server
                        // ContainerEquipmentId.
                        string query = "DELETE FROM ContainerEquipment WHERE ContainerEquipmentId = @entityId;";
                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", result.EntityId) });
                    }
                }
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "ContainerEquipment.SyncDelete()"); syncedCount = -1; }
            return syncedCount;
        }
        
        public List<ContainerEquipmentModel> GetByLocalItemId(int localItemId)
        {
            var model = new ContainerEquipmentModel { LocalItemId = localItemId };
            // Same as GetByItemId but matches the local parent item id.
            return Get(model).Where(x => x.IsDeleted == 0).ToList();
        }

        /// <summary>
        /// Soft-deletes every row under one local item in one statement and returns how many rows
        /// were marked.
        /// </summary>
        public int DeleteByLocalItemId(int localItemId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string sql = @"
        UPDATE ContainerEquipment
        SET IsDeleted = 1,
            SyncId = NULL,
            IsUpdated = 1
        WHERE LocalItemId = @localItemId";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@localItemId", localItemId);

                    return cmd.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// The same soft delete, matched on the server ItemId.
        /// </summary>
        public int DeleteByItemId(int itemId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string sql = @"
        UPDATE ContainerEquipment
        SET IsDeleted = 1,
            SyncId = NULL,
            IsUpdated = 1
        WHERE ItemId = @itemId";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@itemId", itemId);

                    return cmd.ExecuteNonQuery();
                }
            }
        }

        public int Count(bool unSync)
        { 
            int count = 0;
            try
            {
                var query = "SELECT COUNT(*) FROM ContainerEquipment";

                // With unSync false every row is counted, soft-deleted ones included. With true,
                // only rows with a null SyncId, a pending edit or a pending delete are counted.
                if (unSync)
                    query = "SELECT COUNT(*) FROM ContainerEquipment WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                object unSyncRecords = SQLite.RunQuery(query, true);
                // A null scalar or any error leaves the count at 0.
                if (unSyncRecords != null)
                    count = Convert.ToInt32(unSyncRecords);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "ContainerEquipment.Get()");
            }

            return count;
        }

    }
}
