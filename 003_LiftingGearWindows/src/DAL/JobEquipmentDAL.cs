/*
 * Keeps a local SQLite table of job equipment rows and fills it from the server. Fetch asks the
 * job-equipment endpoint for one job's rows, and the returned list can then be handed to
 * BulkInsertUpdate. Get reads rows back filtered by a model, and Clear and Delete remove rows.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class JobEquipmentDAL
    {
        const string TABLE_NAME = "JobEquipements";

        /// <summary>
        /// The whole list goes to the SQLite helper in one call, and its reported count is
        /// returned. Unlike the other bulk writers here, no sync or audit fields are filled first.
        /// </summary>
        public int BulkInsertUpdate(List<JobEquipementModel> list)
        {
            int result = 0;
            result = SQLite.BulkInsert(TABLE_NAME, list);

            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // The model passed to the delete helper carries only JobEquipmentsId, together with
            // this table's name.
            int result = SQLite.Delete(new JobEquipementModel { JobEquipmentsId = id }, TABLE_NAME);
            return result;
        }

        public List<JobEquipementModel> Get(JobEquipementModel model)
        {
            try
            {
                List<JobEquipementModel> result = new List<JobEquipementModel>();
                result = SQLite.GetAll<JobEquipementModel>(TABLE_NAME, model);
                return result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Standard.Get(model)");
                // A failed read returns null rather than an empty list, so callers must check for
                // null before iterating.
                return null;
            }
        }

        /// <summary>
        /// The result starts with an empty JobEquipmentsList, so a thrown error or an unsuccessful
        /// response still returns a non-null list. Only a response with Success set replaces it.
        /// </summary>
        public JobEquipmentResponse Fetch(int jobNo = 0, int pagenumber = 1, int maxrecords = 10000)
        {
            int currentPageNo = 1;
            JobEquipmentResponse result = new JobEquipmentResponse()
            {
                JobEquipmentsList = new List<JobEquipementModel>()
            };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("jobNo", jobNo);
                parameters.Add("pagenumber", pagenumber);
                parameters.Add("maxrecords", maxrecords);
                JobEquipmentResponse response = ApiHelper.Execute<JobEquipmentResponse>("api/jobs/getJobEquipments", RestSharp.Method.GET, parameters: parameters);
                if (response.Success)
                {
                    result = response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobEquipmentDAL.Fetch");
            }
            return result;
        }


    }
}
