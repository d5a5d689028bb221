/*
 * Keeps media records for crane lifting items in the local CraneLiftingMedia table and sends
 * pending ones to the web service. Every local save goes through InsertUpdate, which raises
 * IsUpdated. Delete only flags IsDeleted, so changed and deleted rows both stay in the table, are
 * counted by Count(true), and can be posted by Sync. Sync then reports each accepted row through
 * UpdateSyncResult with the MediaId key column. GetByItemId and IsExists offer filtered reads by
 * item and by structure name.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System.Data.SQLite;

namespace LiftingGear_Windows.DAL
{
    public class CraneLifingMediaDAL
    {
        private const string TABLE_NAME = "CraneLiftingMedia";

        /// <summary>
        /// Only missing audit fields and SyncId are filled, and IsUpdated is left as received, so
        /// downloaded rows are not marked as local changes. One failing row aborts the batch with 0
        /// returned.
        /// </summary>
        public int BulkInsertUpdate(List<CraneLiftingMediaModel> list)
        {
            int result = 0;
            try
            {
                foreach (CraneLiftingMediaModel model in list)
                {
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                    if (model.CreatedOn == null)
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLiteManager.SQLite.BulkInsert<CraneLiftingMediaModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CraneLiftingMediaCraneLifingMediaDAL.BulkInsertUpdate()");
            }

            return result;
        }

        /// <summary>
        /// IsUpdated is set to 1 on every save, including inserts, so a new row counts as pending
        /// in Count(true) even after it gets a SyncId from its Id. A positive Id updates, and
        /// anything else inserts and keeps the returned id. Returns 1 on success, else 0.
        /// </summary>
        public int InsertUpdate(CraneLiftingMediaModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                bool isRowExist = SQLiteManager.SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    object sqlResult = SQLiteManager.SQLite.Update<CraneLiftingMediaModel>(TABLE_NAME, model);
                    if (sqlResult != null)
                        result++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    /////// inserting data
                    model.Id = SQLiteManager.SQLite.Insert<CraneLiftingMediaModel>(TABLE_NAME, model, true);
                    result = model.Id > 0 ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CraneLiftingMediaUTMReadingsDAL.InsertUpdate()");
            }

            return result;
        }

        public int Clear()
        {
            return SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// The row is kept and flagged with IsDeleted = 1 through InsertUpdate, so it stays in the
        /// table and counts as unsynced. The return value is the one from InsertUpdate.
        /// </summary>
        public int Delete(CraneLiftingMediaModel model)
        {
            model.IsDeleted = 1;
            int result = InsertUpdate(model);
            return result;
        }

        public List<CraneLiftingMediaModel> Get(CraneLiftingMediaModel model = null)
        {
            List<CraneLiftingMediaModel> result = new List<CraneLiftingMediaModel>();
            try
            {
                result = SQLiteManager.SQLite.GetAll<CraneLiftingMediaModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CraneLiftingMediaCraneLifingMediaDAL.Get()");
            }

            return result;
        }

        #region additional
        /// <summary>
        /// Counts rows whose StructureName matches exactly, doubling single quotes so a name like
        /// O'Neil stays inside the literal. Any count above zero gives true. A failed query logs
        /// and gives false.
        /// </summary>
        public bool IsExists(string StructureName)
        {
            int count = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM CraneLiftingMedia WHERE StructureName = '" + StructureName?.Replace("'", "''") + "' ";
                object sqlResult = SQLiteManager.SQLite.RunQuery(sql, true);
                if (sqlResult != null)
                    count = Convert.ToInt32(sqlResult);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CraneLiftingMediaStructuresDAL.Get()");
            }

            return Convert.ToBoolean(count);
        }
        /// <summary>
        /// With unSync true, only rows with no SyncId or flagged updated or deleted are counted.
        /// For example, 3 edited rows plus 1 deleted row give 4. Returns 0 if the query fails.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM CraneLiftingMedia";
                if (unSync)
                    sql = "SELECT COUNT(*) FROM CraneLiftingMedia WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                object sqlResult = SQLiteManager.SQLite.RunQuery(sql, true);
                if (sqlResult != null)
                    count = Convert.ToInt32(sqlResult);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CraneLiftingMediaUTMReadingsDAL.Get()");
            }

            return count;
        }
        #endregion additional

        public BulkCraneMediaListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            int recordCount = 1;
            BulkCraneMediaListResponse result = new BulkCraneMediaListResponse { CraneLiftingMediaList = new List<CraneLiftingMediaModel>() };


            try
            {
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CraneLiftingMedia.Fetch()");
            }

            return result;
        }
        /// <summary>
        /// Posts the list under the key CraneLiftingMediaList. For each result without an error it
        /// counts one, trims the stored results to the same EntityName with a different SyncId, and
        /// passes the MediaId key, EntityId and SyncId to UpdateSyncResult. Failed results are
        /// saved. An exception returns 0, the same as no successes.
        /// </summary>
        public int Sync(List<CraneLiftingMediaModel> list)
        {
            int count = 0;
            try
            {

                var sendData = new Dictionary<string, List<CraneLiftingMediaModel>>();
                sendData.Add("CraneLiftingMediaList", list);

                string jsonString = JsonConvert.SerializeObject(sendData);
         
                    List<SyncResult> syncResults = ApiHelper.Execute<List<SyncResult>>("api/CraneLiftingMedia/SaveCraneLiftingMedia", RestSharp.Method.POST, jsonString);
                    foreach (SyncResult item in syncResults)
                    {
                        if (item.ErrorOccured)
                            item.Save();
                        else
                        {
                            count++;
                            List<SyncResult> allResults = new SyncResult().GetAll();
                            allResults = allResults.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                            new SyncResult().SaveAll(allResults);
                            SQLiteManager.SQLite.UpdateSyncResult(TABLE_NAME, "MediaId", item.EntityId, item.SyncId);
                        }
                    }
                
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CraneLiftingMedia.Sync()");
                count = 0;
            }

            return count;
        }

        /// <summary>
        /// ItemId takes precedence: itemId 5 with itemMasterId 9 filters on ItemId 5 only.
        /// ItemMasterId is used only when itemId is not positive. When neither is positive, an
        /// empty list is returned without querying.
        /// </summary>
        public List<CraneLiftingMediaModel> GetByItemId(int itemId, int itemMasterId = 0)
        {
            if (itemId > 0)
            {
               return SQLiteManager.SQLite.GetAll<CraneLiftingMediaModel>(TABLE_NAME, new { ItemId = itemId });
            }
            else if (itemMasterId > 0)
            {
                return SQLiteManager.SQLite.GetAll<CraneLiftingMediaModel>(TABLE_NAME, new { ItemMasterId = itemMasterId });
            }
            else
            {
                return new List<CraneLiftingMediaModel>();
            }
            
        }
    }
}
