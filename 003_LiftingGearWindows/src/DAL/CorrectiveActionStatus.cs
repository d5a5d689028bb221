/*
 * Stores corrective-action status rows in the local CorrectiveActionStatus table and downloads
 * that list from the web service. Fetch returns a response object that callers can pass to
 * BulkInsertUpdate, which fills missing audit fields and writes all rows at once. InsertUpdate
 * handles single edits, and Get reads rows back, optionally filtered by a model.
 */
using ApiManager;
using ApiManager.Response;
using DORVERIX.Entities;
using System.Collections.Generic;
using System;
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System.Data.SQLite;
namespace LiftingGear_Windows.DAL
{
    public class CorrectiveActionStatus
    {
        private const string TABLE_NAME = "CorrectiveActionStatus";

        /// <summary>
        /// Only audit fields that are missing are filled, so values from the server survive. Any
        /// exception logs, writes nothing and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<CorrectiveActionStatusModel> list)
        {
            int result = 0;
            try
            {

                foreach (CorrectiveActionStatusModel model in list)
                {              
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }


                    if (model.CreatedOn == null)
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLiteManager.SQLite.BulkInsert<CorrectiveActionStatusModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CorrectiveActionStatus.BulkInsertUpdate()");
            }

            return result;
        }

        /// <summary>
        /// A positive Id updates that row and raises IsUpdated, marking it as locally changed. Any
        /// other Id inserts with fresh CreatedOn and CreatedBy. The result is Insert's return value
        /// added to 0, and unlike the picture table the new id is not copied back into the model.
        /// </summary>
        public int InsertUpdate(CorrectiveActionStatusModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
               
                bool isRowExist = SQLiteManager.SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    model.IsUpdated = 1;
                    object sqlResult = SQLiteManager.SQLite.Update<CorrectiveActionStatusModel>(TABLE_NAME, model);
                    if (sqlResult != null)
                        result++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    /////// inserting data
                    result = result + SQLiteManager.SQLite.Insert<CorrectiveActionStatusModel>(TABLE_NAME, model, false);
                }
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CorrectiveActionStatus.InsertUpdate()");
            }

            return result;
        }

        public int Clear()
        {
            return SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLiteManager.SQLite.Delete(new CorrectiveActionStatusModel { Id = id },"");
            return result;
        }

        public List<CorrectiveActionStatusModel> Get(CorrectiveActionStatusModel model = null)
        {
            List<CorrectiveActionStatusModel> result = new List<CorrectiveActionStatusModel>();
            try
            {
                result = SQLiteManager.SQLite.GetAll<CorrectiveActionStatusModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CorrectiveActionStatus.Get()");
            }

            return result;
        }

        /// <summary>
        /// The request carries a single maxrecords attribute, 10000 by default. The caller receives
        /// the server response only when Success is true. Otherwise, or on any exception, it gets a
        /// response holding an empty CorrectiveActionStatuses list, never null.
        /// </summary>
        public CorrectiveActionStatusListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            int recordCount = 1;
            CorrectiveActionStatusListResponse result = new CorrectiveActionStatusListResponse { CorrectiveActionStatuses = new List<CorrectiveActionStatusModel>() };
            try
            {
                var attrs = new Dictionary<string, object> {
                    { "maxrecords", maxrecords }
                };

                CorrectiveActionStatusListResponse item = ApiHelper.Execute<CorrectiveActionStatusListResponse>("api/CorrectiveActionStatus/GetCorrectiveActionStatus", RestSharp.Method.GET, "", attrs);
                    if (item.Success)
                    {
                        result = item;
                    }
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "CorrectiveActionStatus.Fetch()");
            }

            return result;
        }
        
    }
}
