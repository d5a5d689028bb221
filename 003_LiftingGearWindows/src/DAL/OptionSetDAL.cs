/*
 * Mirrors the server's reporting-office option set in the local ReportingOffice table. Fetch
 * downloads the list and BulkInsertUpdate writes it as given, with no field defaults. Get reads
 * the rows back, and GetOptionsByJobNo reads them by joining the job table on its
 * reportingofficeid.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class OptionSetDAL
    {
        const string TABLE_NAME = "ReportingOffice";
        /// <summary>
        /// Rows are written exactly as received, and the method returns 0 when the insert throws.
        /// </summary>
        public int BulkInsertUpdate(List<OptionSet> list)
        {
            int id = 0;
            try
            {
                id = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "ReportingOffice.BulkInsertUpdate()", false);
            }
            return id;
        }

        /// <summary>
        /// A null model is passed straight through to SQLite.GetAll. An exception yields null, not
        /// an empty list.
        /// </summary>
        public List<OptionSet> Get(OptionSet model = null)
        {
            try
            {
                List<OptionSet> List = new List<OptionSet>();
                List = SQLite.GetAll<OptionSet>(TABLE_NAME, model);
                return List;
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "ReportingOffice.Get()", false);
                return null;
            }
        }
        public int Clear()
        {
            var count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }

        /// <summary>
        /// There is no Success flag to test here: any non-null response replaces the empty list, so
        /// a failed call returns an empty list rather than null.
        /// </summary>
        public List<OptionSet> Fetch(int maxrecords = 10000)
        {
            var options = new List<OptionSet>();
            try
            {
                var param = new Dictionary<string, object>
                {
                    { "maxrecords", maxrecords }
                };
                var Response = ApiHelper.Execute<List<OptionSet>>("api/ReportingOffice/GetReportingOfficeOptionSet", RestSharp.Method.GET, "", param);
                if (Response != null)
                {
                    options = Response;
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "ReportingOffice.Fetch()", false);
            }
            return options;
        }

        public List<OptionSet> GetOptionsByJobNo(string jobNo)
        {
            var query = @"
    SELECT os.*
    FROM ReportingOffice os
    INNER JOIN job j ON os.id = j.reportingofficeid
    WHERE j.jobno = @jobNo";

            return SQLite.GetAllByQuery<OptionSet>(query, new { jobNo });
        }
    }
}
