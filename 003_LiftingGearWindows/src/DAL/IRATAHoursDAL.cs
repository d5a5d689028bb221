/*
 * Stores inspectors' rope-access experience hours in the local IRATAHours table and keeps them in
 * step with the web service. Local saves go through InsertUpdate, which flags rows with IsUpdated,
 * and Delete only marks a row as deleted. Sync posts changed rows, while SyncDelete posts
 * deletions and removes a row from the table only once the server confirms it. Fetch and
 * BulkInsertUpdate bring an inspector's list down from the server and store it. Rejected sync
 * results are saved, and exceptions are logged and returned as 0 or -1, except in Clear and
 * Delete.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using ApiManager.Response;
using DORVERIX.Entities;
using Newtonsoft.Json;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// This class will provide Core methods for IRATAHours
    /// </summary>
    public class IRATAHoursDAL
    {
        /// <summary>
        /// Table name used by the SQLite helper calls; the raw SQL in Delete and SyncDelete names
        /// the table itself.
        /// </summary>
        const string TABLE_NAME = "IRATAHours";

        #region Sqlite Methods

        /// <summary>
        /// Bulk Insert Update operations for List of Records
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int BulkInsertUpdate(List<IRATAHoursModel> list)
        {
            int success = 0;

            try
            {
                foreach (IRATAHoursModel model in list)
                {
                    // Rows without a SyncId take their LocalIRATAExpId as text. ModifiedBy is not
                    // filled in here, so rows are stored with whatever the list carries.
                    model.SyncId = model.SyncId != null ? model.SyncId : model.LocalIRATAExpId.ToString();
                }
                success = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                CommonMethods.LogError(error, "IRATAHours.BulkInsertUpdate()");
            }
            return success;
        }

        /// <summary>
        /// Insert/Update operation for IRATAHoursModel
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertUpdate(IRATAHoursModel model)
        {
            int success = 0;
            try
            {
                // An existing ModifiedBy or SyncId is kept; only missing values are filled, from
                // the logged-in user and from LocalIRATAExpId.
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalIRATAExpId.ToString();
                // Marks the row for upload by Sync.
                model.IsUpdated = 1;
                bool exist = SQLite.Exists(TABLE_NAME, model.LocalIRATAExpId);
                // A LocalIRATAExpId above 0 means an existing row to update. Otherwise the row is
                // inserted, CreatedOn and CreatedBy are set only then, and the key returned by
                // Insert replaces LocalIRATAExpId in the caller's model. The method returns 1 or
                // 0.
                if (model.LocalIRATAExpId > 0)
                {
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null) success++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    model.LocalIRATAExpId = SQLite.Insert(TABLE_NAME, model);
                    success = model.LocalIRATAExpId > 0 ? success + 1 : success;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                CommonMethods.LogError(error, "IRATAHours.InsertUpdate()");
            }
            return success;
        }

        /// <summary>
        /// This method will be used remove all the data from the table
        /// </summary>
        /// <returns></returns>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Method to soft delete information from IRATA
        /// </summary>
        /// <param name="localId"></param>
        /// <returns></returns>
        public int Delete(int localId)
        {
            // This method has no try/catch, so connection or SQL errors reach the caller. The row
            // stays in the table: it is flagged IsDeleted, marked IsUpdated for sync, and its
            // SyncId is cleared. SyncDelete removes it for good once the server accepts the
            // deletion.
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                string sql = @"
            UPDATE IRATAHours 
            SET IsDeleted = 1, 
                SyncId = NULL,
                IsUpdated = 1
            WHERE LocalIRATAExpId = @id";

                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddWithValue("@id", localId);
                    // Returns the number of rows changed, which is 0 when no row has that
                    // LocalIRATAExpId.
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// This method will fetch the records from the table based on the passed condition
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<IRATAHoursModel> Get(IRATAHoursModel model = null)
        {
            List<IRATAHoursModel> list = new List<IRATAHoursModel>();
            try
            {
                // The optional model is handed to GetAll as the condition; on an exception the
                // empty list is returned.
                list = SQLite.GetAll<IRATAHoursModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                CommonMethods.LogError(error, "IRATAHours.Get()");
            }
            return list;
        }
        #endregion

        #region Web API Methods

        /// <summary>
        /// This method will fetch the records from the web service 
        /// </summary>
        /// <param name="inspectorId"></param>
        /// <returns></returns>
        public IRATAHoursListResponse Fetch(int inspectorId)
        {
            int status = 1;
            // Starts as an empty list so a failed request still yields an object; only a response
            // with Success set replaces it.
            IRATAHoursListResponse result = new IRATAHoursListResponse()
            {
                InspIRATAExpList = new List<IRATAHoursModel>()
            };
            try
            {
                Dictionary<string, object> parms = new Dictionary<string, object>();
                // Passed to ApiHelper as the request's inspectorId parameter.
                parms.Add("inspectorId", inspectorId);

                IRATAHoursListResponse response = ApiHelper.Execute<IRATAHoursListResponse>("api/IRATAExp/getIRATAExp", RestSharp.Method.GET, "", parms);

                if (response.Success)
                {
                    result = response;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                CommonMethods.LogError(error, "IRATAHours.Fetch()");
            }
            return result;
        }

        /// <summary>
        /// Method to Sync Add and update operations of IRATA related information to web service
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int Sync(List<IRATAHoursModel> list)
        {
            int success = 0;
            try
            {
                foreach (var item in list)
                {
                    if (item.IRATAExpId == 0)
                        item.IRATAExpId = 0;
                }

                // The list is wrapped under the key InspIRATAExpList, so the body is a JSON object
                // holding that array, the same property name that Fetch reads back.
                Dictionary<string, List<IRATAHoursModel>> dict = new Dictionary<string, List<IRATAHoursModel>>() { { "InspIRATAExpList", list } };

                string json = JsonConvert.SerializeObject(dict);

                List<SyncResult> results = ApiHelper.Execute<List<SyncResult>>("api/IRATAExp/saveIRATAExp", RestSharp.Method.POST, json);
                foreach (SyncResult item in results)
                {
                    // Rejected results are logged with their entity name and SyncId, then saved
                    // through Save.
                    if (item.ErrorOccured)
                    {
                        CommonMethods.LogError($"Sync error for entity {item.EntityName}, SyncId {item.SyncId}", "IRATAHoursDAL.Sync");
                        item.Save();
                    }
                    else
                    {
                        success++;
                        var errors = new SyncResult().GetAll();
                        // Rewrites the stored error list, dropping only the entry with this entity
                        // name and the accepted SyncId.
                        errors = errors.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(errors);
                        SQLite.UpdateSyncResult(TABLE_NAME, "IRATAExpId", item.EntityId, item.SyncId);
                        // The grid row takes the server id too, so a second save in the same visit
                        // updates that record instead of posting a new one.
                        IRATAHoursModel syncedRow = list.FirstOrDefault(r => r.SyncId == item.SyncId);
                        if (syncedRow != null) syncedRow.IRATAExpId = Convert.ToInt32(item.EntityId);
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                CommonMethods.LogError(error, "IRATAHours.Sync()");
                // Any exception resets the count to 0, while SyncDelete reports -1 instead.
                success = 0;
            }
            return success;
        }

        /// <summary>
        /// Posts the deleted items under the key Ids and returns the number of accepted deletions,
        /// or -1 if anything throws.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int success = 0;
            try
            {
                Dictionary<string, object> dict = new Dictionary<string, object>() { { "Ids", list } };

                string json = JsonConvert.SerializeObject(dict);

                List<SyncResult> results = ApiHelper.Execute<List<SyncResult>>("api/IRATAExp/deleteIRATAExp", RestSharp.Method.POST, json);
                foreach (SyncResult item in results)
                {
                    // A rejected deletion is saved as an error, and its row stays in the table as
                    // soft-deleted.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        success++;
                        var errors = new SyncResult().GetAll();
                        errors = errors.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(errors);

                        // Removes the row for good by its server IRATAExpId: for EntityId 42 the
                        // row with IRATAExpId 42 is deleted, and nothing changes if no row has
                        // that id.
                        string qry = "DELETE FROM  IRATAHours where IRATAExpId = @entityId;";
                        List<SQLiteParameter> parameters = new List<SQLiteParameter>() { new SQLiteParameter("@entityId", item.EntityId) };
                        int result = SQLiteHelper.ExecuteQuery(qry, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                CommonMethods.LogError(error, "IRATAHours.Sync()");
                success = -1;
            }
            return success;
        }

        #endregion
    }
}
