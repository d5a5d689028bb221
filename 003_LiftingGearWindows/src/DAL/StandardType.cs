/*
 * Keeps standard types in the local SQLite StandardType table, reads them from the server and
 * sends local changes back. InsertUpdate and BulkInsertUpdate fill in the audit fields, and
 * InsertUpdate also sets the sync keys from the local Id. GetUnsync gives the rows that Sync
 * posts. For each accepted row, Sync writes the server id back, moves Standard rows from the local
 * id to the server id, and clears IsNew. Failures are logged and give 0 or null instead of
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
using System.Data.SQLite;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Local store for the StandardType table, shaped like Standards. Id is the local key,
    /// StandardID the type's id (the local Id until the server assigns one), and SyncId carries the
    /// local Id.
    /// </summary>
    public class StandardType
    {
        private const string TABLE_NAME = "StandardType";

        /// <summary>
        /// Fills only missing audit fields and a missing SyncId, then writes the whole list with
        /// one bulk insert. For example, StandardID 7 with a null SyncId gets SyncId "7". The
        /// result is the bulk insert's return value, or 0 after an exception.
        /// </summary>
        public int BulkInsertUpdate(List<StandardTypeModel> list)
        {
            int result = 0;
            try
            {
                foreach (StandardTypeModel model in list)
                {
                    model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                    if (model.ModifiedOn == default(DateTime)) model.ModifiedOn = DateTime.Now;
                    model.SyncId = model.SyncId ?? model.StandardID.ToString();
                    if (model.CreatedOn == default(DateTime)) model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "StandardType.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// A new row takes its local Id as StandardID and SyncId until the server assigns one.
        /// </summary>
        public int InsertUpdate(StandardTypeModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // Every save marks the row as locally changed and refreshes ModifiedOn, for both
                // new and existing rows.
                model.IsUpdated = 1;
                if (model.Id > 0)
                {
                    // An existing row keeps its SyncId, and falls back to its local Id only when
                    // the SyncId is empty.
                    model.SyncId = !string.IsNullOrEmpty(model.SyncId) ? model.SyncId : model.Id.ToString();
                    if (SQLite.Update(TABLE_NAME, model) != null) result++;
                }
                else
                {
                    model.IsNew = true;
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    // The Insert returns the new local Id. The second Update then stores the
                    // SyncId and StandardID, which can only be known once that Id exists. For
                    // example, a row inserted as Id 12 with StandardID 0 becomes StandardID 12
                    // with SyncId "12". Only the insert's Id decides the count, and the second
                    // Update's result is ignored.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    model.SyncId = model.Id.ToString();
                    if (model.StandardID == 0) model.StandardID = model.Id;
                    SQLite.Update(TABLE_NAME, model);
                    if (model.Id > 0) result++;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "StandardType.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public List<StandardTypeModel> Get(StandardTypeModel model = null)
        {
            try
            {
                return SQLite.GetAll<StandardTypeModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "StandardType.Get()");
                // On failure this returns null rather than an empty list.
                return null;
            }
        }

        public int GetMaxStandardTypeID()
        {
            // IFNULL makes an empty table give 0 instead of a database null.
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar("SELECT IFNULL(MAX(StandardID), 0) FROM StandardType"));
        }

        public List<StandardTypeModel> GetUnsync()
        {
            try
            {
                return SQLite.GetUnsync<StandardTypeModel>(TABLE_NAME);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "StandardType.GetUnsync()");
                return null;
            }
        }

        /// <summary>
        /// Only maxrecords reaches the request. Returns an empty list when the call fails.
        /// </summary>
        public StandardTypesListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int standardTypeId = 0, DateTime? lastSynced = null, string searchWord = "")
        {
            // The response starts with an empty list, so a failed or unsuccessful call returns an
            // empty list and never null.
            StandardTypesListResponse response = new StandardTypesListResponse { StandardTypes = new List<StandardTypeModel>() };
            try
            {
                var parameters = new Dictionary<string, object> { { "maxrecords", maxRecords } };
                var result = ApiHelper.Execute<StandardTypesListResponse>(AppConstants.GET_STANDARD_TYPES, Method.GET, "", parameters);
                if (result.Success) response = result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "StandardType.Fetch()");
            }
            return response;
        }

        /// <summary>
        /// Sends the standard types in one POST and writes the server ids back, moving the
        /// standards that point at the local id to the server id. Returns the number accepted.
        /// </summary>
        public int Sync(List<StandardTypeRequestModel> list)
        {
            int result = 0;
            foreach (var item in list)
            {
                // New items are posted with StandardID 0, so the local id that InsertUpdate copied
                // there is not sent as a server id.
                if (item.IsNew) item.StandardID = 0;
            }
            try
            {
                string strToSend = JsonConvert.SerializeObject(new Dictionary<string, List<StandardTypeRequestModel>> { { "StandardTypeList", list } });
                var syncResults = ApiHelper.Execute<List<SyncResult>>(AppConstants.SAVE_STANDARD_TYPES, Method.POST, strToSend);
                // Results that carry an error are saved and skipped. Only accepted results are
                // counted and written back.
                foreach (SyncResult item in syncResults)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    result++;
                    SQLite.UpdateSyncResult(TABLE_NAME, "StandardID", item.EntityId, item.SyncId);
                    var parameters = new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) };
                    // SyncId holds the local Id, so it matches both Standard.Standardtypeid and
                    // StandardType.Id. For example, local type 12 accepted as server id 340 moves
                    // every Standard with type 12 to 340, then clears IsNew on StandardType row
                    // 12.
                    SQLiteHelper.ExecuteQuery("UPDATE Standard SET Standardtypeid = @EntityId WHERE Standardtypeid = @SyncId", false, true, parameters);
                    SQLiteHelper.ExecuteQuery("UPDATE StandardType SET IsNew = 0 WHERE Id = @SyncId", false, true, new List<SQLiteParameter> { new SQLiteParameter("@SyncId", item.SyncId) });
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "StandardType.Sync()");
                // Any exception makes the result 0, even when some results were already written to
                // the local tables.
                result = 0;
            }
            return result;
        }
    }
}
