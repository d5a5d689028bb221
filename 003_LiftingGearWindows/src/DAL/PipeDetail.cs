/*
 * Mirrors pipe details between the central web service and the local PipeDetail table. Fetch
 * downloads rows, and BulkInsertUpdate stores them after filling in missing audit and sync fields.
 * InsertUpdate records local edits with IsUpdated set to 1, and Sync posts rows and passes the
 * server's ids back to the sync helper. Unlike manufacturers, no linked tables are rewritten after
 * a successful upload. Failures are logged through CommonMethods.LogError and reported through the
 * return value.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using DORVERIX.Entities;

using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Models;

using RestSharp;
using Newtonsoft.Json;
using LiftingGear_Windows.Classes;
using ApiManager.Requests;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class PipeDetail
    {
        const string TABLE_NAME = "PipeDetail";

        #region Syncing...

        public int BulkInsertUpdate(List<PipeDetailModel> list)
        {
            int cnt = 0;
            try
            {
                // A missing CreatedBy or ModifiedBy takes the logged-in user's id from
                // GetLoginParameter.UserId. A null SyncId becomes the PipeDetailId as text, so
                // PipeDetailId 305 gives SyncId "305". The objects are changed in place before the
                // one bulk write, which returns 0 on an exception.
                foreach (PipeDetailModel obj in list)
                {
                    // make sure all key fields have non-null values
                    obj.ModifiedBy = obj.ModifiedBy != null ? obj.ModifiedBy : GetLoginParameter.UserId;
                    obj.SyncId = obj.SyncId != null ? obj.SyncId : obj.PipeDetailId.ToString(); ;
                    obj.CreatedBy = obj.CreatedBy != null ? obj.CreatedBy : GetLoginParameter.UserId;

                }
                cnt = SQLite.BulkInsert<PipeDetailModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.BulkInsertUpdate()");
            }
            return cnt;
        }

        public int InsertUpdate(PipeDetailModel model)
        {
            int cnt = 0;
            try
            {
                // ModifiedOn is stamped with the local clock on every save, while ModifiedBy falls
                // back to the current user only when it is null.
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;

                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;

                // SyncId at this point is for CRUD purpose, updated SyncId will come from server

                model.SyncId = model.SyncId != null ? model.SyncId : model.PipeDetailId.ToString();

                // always trigger modified, because Inserted or Updated methods are also called for syncing
                model.IsUpdated = 1;

                bool dataExists = SQLite.Exists(TABLE_NAME, model.PipeDetailId);

                // A positive local Id means update. Otherwise CreatedOn and CreatedBy are filled
                // in, the row is inserted, and the new Id is written onto the model. The result is
                // 1 on success and 0 otherwise or on an exception.
                if (model.Id > 0)
                {
                    object result = SQLite.Update<PipeDetail>(TABLE_NAME, model);
                    if (result != null) cnt++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;

                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<PipeDetail>(TABLE_NAME, model, true);
                    cnt = model.Id > 0 ? cnt + 1 : cnt;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.InserUpdate()");
            }
            return cnt;
        }

        #endregion

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // The argument is placed in PipeDetailId, the column Sync fills with server ids, not
            // in the local Id.
            var model = new PipeDetailModel { PipeDetailId = id };
            int cnt = SQLite.Delete(model);
            return cnt;
        }

        public ApiManager.Response.PipeDetailListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int standardId = 0, DateTime? lastSyned = null, string orderBy = "CreatedOn", string sortMethod = "DESC")
        {
            // Starts with an empty PipeDetailsList, which is kept whenever the call fails, returns
            // an unsuccessful reply or throws; maxRecords, 10 by default, is sent as maxrecords.
            ApiManager.Response.PipeDetailListResponse objResponse = new ApiManager.Response.PipeDetailListResponse
            {
                PipeDetailsList = new List<DORVERIX.Entities.PipeDetailModel>()
            };

            try
            {
                Dictionary<string, object> lst = new Dictionary<string, object>();
                lst.Add("maxrecords", maxRecords);

                var result = ApiHelper.Execute<ApiManager.Response.PipeDetailListResponse>("api/PipeDetails/getPipeDetailsForMobile", Method.GET, "", lst);
                if (result.Success)
                {
                    objResponse = result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.GetUnSync()");
            }

            return objResponse;
        }
        public List<DORVERIX.Entities.PipeDetailModel> Get(DORVERIX.Entities.PipeDetailModel model)
        {
            try
            {
                List<DORVERIX.Entities.PipeDetailModel> list = new List<DORVERIX.Entities.PipeDetailModel>();
                list = SQLite.GetAll<DORVERIX.Entities.PipeDetailModel>(TABLE_NAME, model);
                // Rows are returned ordered by PipeDetailId ascending, whatever order GetAll
                // produced; null is returned if the read throws.
                var lstSortedByISEPipeNumber = list.OrderBy(x => x.PipeDetailId).ToList();
                return lstSortedByISEPipeNumber;

            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.Get(model)");
                return null;
            }
        }

        

        /// <summary>
        /// Wraps the list under PipeDetailsList and posts it to the server. Each failed result is
        /// saved to the local log. Each success drops earlier log entries for the same item and
        /// passes PipeDetailId, the server EntityId and the SyncId to the sync helper. Returns the
        /// success count, or -1 on an exception, including a null reply.
        /// </summary>
        public int Sync(List<ApiManager.Requests.PipeDetailRequestModel> list)
        {
            int cnt = 0;
            try
            {

                Dictionary<string, List<ApiManager.Requests.PipeDetailRequestModel>> dict = new Dictionary<string, List<ApiManager.Requests.PipeDetailRequestModel>>();
                dict.Add("PipeDetailsList", list);

                var json = JsonConvert.SerializeObject(dict);
                List<SyncResult> res = ApiHelper.Execute<List<SyncResult>>("api/PipeDetails/savePipeDetailsForMobile",
                    Method.POST, json);

                // if records where returned, update local sync ids
                foreach (LiftingGear_Windows.Models.SyncResult item in res)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        cnt++;
                        // remove existing log for this item
                        List<LiftingGear_Windows.Models.SyncResult> lst = new LiftingGear_Windows.Models.SyncResult().GetAll();
                        // Every entry except those of this EntityName with the same SyncId is
                        // saved back.
                        lst = lst.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new LiftingGear_Windows.Models.SyncResult().SaveAll(lst);

                        SQLite.UpdateSyncResult(TABLE_NAME, "PipeDetailId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "PipeDetail.Sync()");
                cnt = -1;
            }

            return cnt;

        }


    }





}
