/*
 * Stores job inspector assignments in a local SQLite table and pulls them from the server. Fetch
 * returns the server list for a rig and job, and BulkInsertUpdate loads such a list. InsertUpdate
 * saves one edited record and flags it as updated. Both writers first fill a null SyncId from Id,
 * and their failures are logged and reported as a count of 0.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class JobInspector
    {
        const string TABLE_NAME = "JobInspector";

        public int BulkInsertUpdate(List<JobInspectorModel> list)
        {
            int result = 0;

            try
            {
                foreach (var item in list)
                {
                    // A missing SyncId falls back to the Id as text, so Id 42 gives "42". An
                    // existing SyncId is kept.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                // Any failure is logged and 0 is returned, including the exception a null list
                // raises in the loop.
                var str = ex.Message;
                CommonMethods.LogError(str,"JobInspector.BulkInsertUpdate()");
            }

            return result;
        }

        public int InsertUpdate(JobInspectorModel model)
        {
            int result = 0;

            try
            {
                
                 model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                    // IsUpdated = 1 marks the row as edited locally; rows written by
                    // BulkInsertUpdate do not get this flag here.
                    model.IsUpdated = 1;

                // Whether the Id already exists in the table decides between the update and insert
                // paths.
                bool isPresent = SQLite.Exists(TABLE_NAME,model.Id);
                if (isPresent)
                {
                    var updateStatus = SQLite.Update(TABLE_NAME, model);
                    // The update counts as 1 whenever the helper returns anything non-null.
                    if (updateStatus != null) result++;
                }
                else
                {
                    // On insert, the id returned by the helper replaces model.Id, and only a
                    // positive value counts. The result is therefore 0 or 1.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    result = (model.Id > 0) ? result + 1 : result;
                }

            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "JobInspector.InsertUpdate()");
            }


            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLite.Delete(new JobInspectorModel { Id = id });
            return result;
        }

        public List<JobInspectorModel> Get(JobInspectorModel model)
        {
            // The list starts empty, so a failed read returns an empty list instead of null,
            // unlike JobEquipmentDAL.Get.
            List<JobInspectorModel> result = new List<JobInspectorModel>();
            try
            {
                result = SQLite.GetAll<JobInspectorModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "JobInspector.Get()");
            }
            return result;
        }

        /// <summary>
        /// Sends maxrecords, RigId and JobNo to the inspector endpoint. The pre-built empty result
        /// is returned unless the response reports Success.
        /// </summary>
        public JobInspectorListResponse Fetch(int rigId,int JobNo, int pagenumber = 1, int maxrecords = 10000)
        {
            int currentPageNo = 1;
            JobInspectorListResponse result = new JobInspectorListResponse()
            {
                JobInspectorList=new List<JobInspectorModel>()
            };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("maxrecords", maxrecords);
                parameters.Add("RigId", rigId);
                parameters.Add("JobNo",JobNo);
                JobInspectorListResponse response = ApiHelper.Execute<JobInspectorListResponse>("api/insepector/getJobInspector", RestSharp.Method.GET, parameters: parameters);
                if (response.Success)
                {
                    result = response;
                }

            }
            catch (Exception ex)
            {
                var str = ex.Message;
                CommonMethods.LogError(str, "JobInspector.Fetch()");
            }
            return result;
        }

    }
}
