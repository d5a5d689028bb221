/*
 * Stores risk-assessment categories downloaded from the server in the RACategory table. Fetch
 * requests them, BulkInsertUpdate gives each a SyncId and writes them in one batch, and Get reads
 * them back sorted by RACategoryId. Get and Fetch log exceptions, but BulkInsertUpdate lets them
 * reach the caller.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class RACategoryDAL
    {
        const string TABLE_NAME = "RACategory";

        public int Clear()
        {
            var count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }

        /// <summary>
        /// A missing SyncId falls back to the category id as text, e.g. RACategoryId 3 becomes "3".
        /// There is no try/catch here, so a failing insert throws to the caller instead of
        /// returning 0.
        /// </summary>
        public int BulkInsertUpdate(List<RACategoryModel> list)
        {
            var id = 0;
            foreach (var item in list)
            {
                item.SyncId = item.SyncId ?? item.RACategoryId.ToString();
            }
            id = SQLite.BulkInsert(TABLE_NAME, list);
            return id;
        }

        public List<RACategoryModel> Get(RACategoryModel model = null)
        {
            try
            {
                var resultsFromSQLite = SQLite.GetAll<RACategoryModel>(TABLE_NAME, model);
                // Sorting happens in memory after the read, so results come back in ascending
                // RACategoryId order whatever order the rows are stored in.
                var orderedResults = resultsFromSQLite.OrderBy(x => x.RACategoryId).ToList();
                return orderedResults;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RACategory.Get()", false);
                return null;
            }
        }

        /// <summary>
        /// Both pagenumber and maxrecords are sent, 1 and 10000 by default. A thrown call or
        /// Success false leaves the empty RACategories list built here.
        /// </summary>
        public RACategoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var res = new RACategoryListResponse { RACategories = new List<RACategoryModel>() };
            try
            {
                var param = new Dictionary<string, object>
                {
                    { "pagenumber", pagenumber },
                    { "maxrecords", maxrecords }
                };
                var response = ApiHelper.Execute<RACategoryListResponse>(
                    "api/AssetInventory/getRACategory",
                    RestSharp.Method.GET, "", param);

                if (response.Success)
                {
                    res = response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RACategory.Fetch()", false);
            }
            return res;
        }
    }
}
