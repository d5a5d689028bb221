/*
 * Stores daily work scope records in the local DailyWrokScope table and exchanges them with the
 * DailyWorkScope API. Local saves key on LocalWorkScopeId and mark rows IsUpdated. Local deletes
 * are soft: the row is flagged IsDeleted and its SyncId is cleared. Sync posts rows to the server,
 * then for each successful result removes that item's stored sync result and writes the server
 * WorkScopeId into both the table and the caller's list. SyncDelete posts the deleted ids and
 * removes the confirmed rows for good, and Fetch loads the work scopes for one job.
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
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace LiftingGear_Windows.DAL
{
    public class WorkScopeDAL
    {

    /// <summary>
    /// Table name as spelled in the database; the raw SQL in Delete and SyncDelete repeats it
    /// literally instead of using this constant.
    /// </summary>
    private const string TABLE_NAME = "DailyWrokScope";

    /// <summary>
    /// Only SyncId is filled before the bulk insert, taken from LocalWorkScopeId when it is null,
    /// e.g. 5 gives "5"; the audit fields stay as supplied. A null list throws inside the try and
    /// returns 0 after logging.
    /// </summary>
    public int BulkInsertUpdate(List<WorkScopeModel> list)
    {
        int result = 0;
        try
        {
            foreach (WorkScopeModel entity in list)
            {
                entity.SyncId = entity.SyncId != null ? entity.SyncId : entity.LocalWorkScopeId.ToString();
            }

            result = Zentanor.CodeBlocks.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);
        }
        catch (Exception ex)
        {
            string content = ex.Message;
            CommonMethods.LogError(content, "DailyWrokScope.BulkInsertUpdate()", false);
        }
        
        return result;
    }
    

    /// <summary>
    /// A positive LocalWorkScopeId updates; otherwise the row is inserted and the id returned by
    /// Insert becomes LocalWorkScopeId. Returns 1 on success and 0 otherwise, including after a
    /// logged exception.
    /// </summary>
    public int InsertUpdate(WorkScopeModel model)
    {
        int result = 0;
        try
        {
            model.ModifiedBy = model.ModifiedBy == null ? Models.GetLoginParameter.UserId : model.ModifiedBy;
            model.ModifiedOn = DateTime.Now;
            model.SyncId = model.SyncId == null ? model.LocalWorkScopeId.ToString() : model.SyncId;
            // Flags the row as changed locally on both the update and insert paths.
            model.IsUpdated = 1;

            if (model.LocalWorkScopeId > 0)
            {
                var updatedResult = Zentanor.CodeBlocks.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                if (updatedResult != null) result = result + 1;
            }
            else
            {
                model.CreatedOn = DateTime.Now;
                model.CreatedBy = model.CreatedBy == null ? Models.GetLoginParameter.UserId : model.CreatedBy;
                model.LocalWorkScopeId = Zentanor.CodeBlocks.SQLiteManager.SQLite.Insert(TABLE_NAME, model, true);
                result = model.LocalWorkScopeId > 0 ? result = result + 1 : result;
            }

        }
        catch (Exception ex)
        {
            string content = ex.Message;
            CommonMethods.LogError(content, "DailyWrokScope.InsertUpdate()", false);
        }

        return result;
    }

    public int Clear()
    {
        return Zentanor.CodeBlocks.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
    }

    /// <summary>
    /// Soft delete: the row stays but is marked deleted and changed, and its SyncId is set to NULL.
    /// Returns the number of rows affected, which is 0 when no row has that LocalWorkScopeId.
    /// Database errors reach the caller because nothing here catches them.
    /// </summary>
    public int Delete(int localId)
    {
        using (SQLiteConnection con = new SQLiteConnection(Connections.GetSqliteConnection()))
        {
            con.Open();

            var query = @"
            UPDATE DailyWrokScope 
            SET IsDeleted = 1, 
                SyncId = NULL,
                IsUpdated = 1
            WHERE LocalWorkScopeId = @id";

            using (SQLiteCommand cmd = new SQLiteCommand(query, con))
            {
                cmd.Parameters.AddWithValue("@id", localId);
                return cmd.ExecuteNonQuery();
            }
        }
    }




        /// <summary>
        /// When GetAll throws, the error is logged and the initial empty list is returned instead
        /// of null.
        /// </summary>
        public List<WorkScopeModel> Get(WorkScopeModel model = null)
        {
            List<WorkScopeModel> list = new List<WorkScopeModel>();
            try
            {
                list = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<WorkScopeModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "DailyWrokScope.Get()", false);
            }
      
            return list;
        }

        /// <summary>
        /// The result replaces the empty default only when Success is true, so a failed or throwing
        /// call yields an empty DailyWorkScopeList.
        /// </summary>
        public WorkScopeListResponse Fetch(Int32 jobNo)
        {
            WorkScopeListResponse response = new WorkScopeListResponse { DailyWorkScopeList = new List<WorkScopeModel>() };
            try
            {
                var parameters = new Dictionary<string, object> { { "jobNo", jobNo } };
                var result = ApiHelper.Execute<WorkScopeListResponse>("api/DailyWorkScope/getDailyWorkScopeByJob", RestSharp.Method.GET, "", parameters);
                if (result.Success) response = result;
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "DailyWrokScope.Fetch()", false);
            }

            return response;

        }



        /// <summary>
        /// Posts the rows as {"DailyWorkScopeList":[...]} and applies each returned result. Returns
        /// the number of successes, or 0 if anything throws, even after some rows were already
        /// updated.
        /// </summary>
        public int Sync(List<WorkScopeModel> list)
        {
            int result = 0;
            try
            {
                foreach (var item in list)
                {
                    if (item.WorkScopeId == 0) item.WorkScopeId = 0;
                }

                var model = new Dictionary<string, List<WorkScopeModel>>();
                model.Add("DailyWorkScopeList", list);
                string strToSend = JsonConvert.SerializeObject(model);

                var LSRResult = ApiHelper.Execute<List<SyncResult>>("api/DailyWorkScope/saveDailyWorkScope", RestSharp.Method.POST, strToSend);

                // A null response throws here and is caught below. Failed results are kept through
                // Save, while successes raise the count.
                foreach (SyncResult item in LSRResult)
                {
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        result++;
                        // The stored results are read, filtered and written back once per
                        // successful item.
                        var backupsrs = new SyncResult().GetAll();
                        // SaveAll writes back every stored result except this item's (same SyncId
                        // and EntityName).
                        backupsrs = backupsrs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(backupsrs);

                        Zentanor.CodeBlocks.SQLiteManager.SQLite.UpdateSyncResult(TABLE_NAME, "WorkScopeId", item.EntityId, item.SyncId);
                        // The grid row takes the server id too, so a second save in the same visit
                        // updates that record instead of posting a new one.
                        WorkScopeModel syncedRow = list.FirstOrDefault(r => r.SyncId == item.SyncId);
                        // If EntityId cannot be converted to an int, Convert.ToInt32 throws; the
                        // catch below then resets the count to 0.
                        if (syncedRow != null) syncedRow.WorkScopeId = Convert.ToInt32(item.EntityId);
                    }
                }
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "DailyWrokScope.Sync()", false);
                result = 0;

            }

            return result;
        }

        /// <summary>
        /// Posts the deleted ids as {"Ids":[...]}. Returns the number of successes, or -1 when an
        /// exception occurs, unlike Sync, which returns 0.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int result = 0;
            try
            {
                var strToSend = JsonConvert.SerializeObject(new { Ids = list });
                var LSRResult = ApiHelper.Execute<List<SyncResult>>("api/DailyWorkScope/deleteDailyWorkScope", Method.POST, strToSend);

                foreach (SyncResult item in LSRResult)
                {
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        result++;
                        var backupsrs = new SyncResult().GetAll();
                        backupsrs = backupsrs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(backupsrs);
                        // A row is removed for good only after the server reports success. It is
                        // matched on WorkScopeId, the column Sync fills with the server id, not on
                        // the LocalWorkScopeId used by Delete.
                        string query = "DELETE FROM DailyWrokScope WHERE WorkScopeId = @id;";
                        var parameters = new List<SQLiteParameter> { new SQLiteParameter("@id", item.EntityId) };
                        Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(query, false, true, parameters);
                    }

                }
            }
            catch (Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "DailyWrokScope.SyncDelete()", false);
                result = -1;
            }

            return result;
        }
    }
}
