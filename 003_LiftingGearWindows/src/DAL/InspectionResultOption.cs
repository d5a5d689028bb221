/*
 * Keeps inspection result options in the local SQLite table InspectionResultOption and fetches
 * them from the server. Unlike the prompt tables it fills no audit fields: BulkInsertUpdate and
 * InsertUpdate only default SyncId to the Id, and Delete removes the row instead of flagging it.
 * Fetch returns the server list when the call succeeds and an empty-list response otherwise.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionResultOption
    {
        private const string TABLE_NAME = "InspectionResultOption";

        /// <summary>
        /// Each item without a SyncId gets its Id as text before one BulkInsert, and any exception
        /// makes the method return 0.
        /// </summary>
        public int BulkInsertUpdate(List<DORVERIX.Entities.InspectionResultOptionModel> list)
        {
            var ret = 0;
            try
            {
                foreach (var item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                }

                ret = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch(Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionResultOption.BulkInsertUpdate()");
            }

            return ret;
        }

        public int InsertUpdate(DORVERIX.Entities.InspectionResultOptionModel model)
        {
            var ret = 0;
            try
            {
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                var isExist = SQLite.Exists(TABLE_NAME, model.Id);
                // Only the update path sets IsUpdated 1. An inserted row keeps the IsUpdated value
                // it arrived with, and a new record with Id 0 keeps the SyncId "0" set above.
                if (model.Id > 0)
                {
                    model.IsUpdated = 1;
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        ret++;
                }
                else
                {
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);

                    ret = model.Id > 0 ? ret + 1 : ret;
                }
            }
            catch(Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionResultOption.InsertUpdate()");
            }

            return ret;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Hard delete of the row with this Id, passed as a bare model, so nothing is left behind
        /// for a later sync to pick up.
        /// </summary>
        public int Delete(int id)
        {
            int ret = SQLite.Delete(new DORVERIX.Entities.InspectionResultOptionModel() { Id = id });
            return ret;
        }

        public List<DORVERIX.Entities.InspectionResultOptionModel> Get(DORVERIX.Entities.InspectionResultOptionModel model = null)
        {
            List<DORVERIX.Entities.InspectionResultOptionModel> list = new List<DORVERIX.Entities.InspectionResultOptionModel>();

            try
            {
                list = SQLite.GetAll<DORVERIX.Entities.InspectionResultOptionModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionResultOption.Get()");
            }
            return list;
        }

        /// <summary>
        /// The query data carries only maxrecords under the key "maxrecords". The result list lives
        /// in InspectionPromptResultOptForMobileList, which starts empty and is replaced only when
        /// Success is true; exceptions are logged and the empty response is returned.
        /// </summary>
        public InspectionResultOptionListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            int totalcount = 1;
            var retObj = new InspectionResultOptionListResponse()
            {
                InspectionPromptResultOptForMobileList = new List<InspectionResultOptionModel>()
            };

            try
            {
                var data = new Dictionary<string, object>();
                data.Add("maxrecords", maxrecords);

                var ret = ApiHelper.Execute<InspectionResultOptionListResponse>("api/inspectionPromptResultOption/getAllInspectionResultOption", Method.GET, "", data);

                if (ret.Success)
                {
                    retObj = ret;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionResultOption.Fetch()");
            }
            return retObj;
        }
    }
}
