/*
 * Stores the criticality reference list in the local Criticality table and downloads it page by
 * page from the web service. Fetch returns a response object, and BulkInsertUpdate writes its rows
 * exactly as received, with no audit or sync fields filled. Single rows are saved through
 * InsertUpdate, which keys on CriticalityId rather than Id.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using System.Collections.Generic;
using System;
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Classes;

namespace LiftingGear_Windows.DAL
{
    public class Criticality
    {
        private const string TABLE_NAME = "Criticality";

        /// <summary>
        /// Rows are written unchanged in one BulkInsert call. Any exception logs and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<CriticalityModel> list)
        {
            int result = 0;
            try
            {
                foreach (CriticalityModel model in list)
                {

              

                }
                result = SQLiteManager.SQLite.BulkInsert<CriticalityModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Criticality.BulkInsertUpdate()");
            }

            return result;
        }

        public int InsertUpdate(CriticalityModel model)
        {
            int result = 0;
            try
            {
                
                // A positive CriticalityId updates the row and sets IsUpdated, while any other
                // value inserts. Returns 1 for a successful update, Insert's return value for an
                // insert, or 0 if an exception is logged.
                if (model.CriticalityId >0)
                {
                    model.IsUpdated = 1;
                    object sqlResult = SQLiteManager.SQLite.Update<CriticalityModel>(TABLE_NAME, model);
                    if (sqlResult != null)
                        result++;
                }
                else
                {
                    result = result + SQLiteManager.SQLite.Insert<CriticalityModel>(TABLE_NAME, model, false);
                }
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Criticality.InsertUpdate()");
            }

            return result;
        }

        public int Clear()
        {
            return SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }


        public List<CriticalityModel> Get(CriticalityModel model = null)
        {
            List<CriticalityModel> result = new List<CriticalityModel>();
            try
            {
                result = SQLiteManager.SQLite.GetAll<CriticalityModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Criticality.Get()");
            }

            return result;
        }

        /// <summary>
        /// Sends pageNumber and maxRecords (1 and 100 by default) as request attributes. The caller
        /// receives the server response only when Success is true. Otherwise it gets a response
        /// with an empty CriticalityList.
        /// </summary>
        public CriticalityListResponse Fetch(int pagenumber = 1, int maxrecords = 100)
        {
            int recordCount = 1;
            CriticalityListResponse result = new CriticalityListResponse { CriticalityList = new List<CriticalityModel>() };
            try
            {
                var attrs = new Dictionary<string, object> {
                    { "pageNumber", pagenumber },
                    { "maxRecords", maxrecords }
                };

                CriticalityListResponse item = ApiHelper.Execute<CriticalityListResponse>("api/InspectionPrompt/GetCriticalityData", RestSharp.Method.GET, "", attrs);
                    if (item.Success)
                    {
                        result = item;
                    }
            }
            catch (Exception ex)
            {
                string errorMsg = ex.Message;
                CommonMethods.LogError(errorMsg, "Criticality.Fetch()");
            }

            return result;
        }
        
    }
}
