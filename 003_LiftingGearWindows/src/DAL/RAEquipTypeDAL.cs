/*
 * Stores risk-assessment equipment types in the RAEquipType table. It follows the same Fetch,
 * BulkInsertUpdate and Get flow as the categories, and adds GetByCategoryId to list the types
 * belonging to one category. BulkInsertUpdate has no exception handling, while the read and fetch
 * methods log and return a fallback value.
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
    public class RAEquipTypeDAL
    {
        const string TABLE_NAME = "RAEquipType";

        public int Clear()
        {
            var count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }

        /// <summary>
        /// A null SyncId becomes the RAEquipTypeId as text, e.g. 12 becomes "12". Exceptions from
        /// the insert reach the caller.
        /// </summary>
        public int BulkInsertUpdate(List<RAEquipTypeModel> list)
        {
            var id = 0;
            foreach (var item in list)
            {
                item.SyncId = item.SyncId ?? item.RAEquipTypeId.ToString();
            }
            id = SQLite.BulkInsert(TABLE_NAME, list);
            return id;
        }

        public List<RAEquipTypeModel> Get(RAEquipTypeModel model = null)
        {
            try
            {
                var resultsFromSQLite = SQLite.GetAll<RAEquipTypeModel>(TABLE_NAME, model);
                // Results are ordered by RAEquipTypeId in memory. On failure Get returns null,
                // unlike GetByCategoryId, which returns an empty list.
                var orderedResults = resultsFromSQLite.OrderBy(x => x.RAEquipTypeId).ToList();
                return orderedResults;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RAEquipType.Get()", false);
                return null;
            }
        }
        
        /// <summary>
        /// The int category id is formatted into the SQL, e.g. 5 gives WHERE RACategoryId = 5 ORDER
        /// BY Name, so these results are sorted by Name rather than by id. The query string goes to
        /// GetAll as its second argument, with an empty table name.
        /// </summary>
        public List<RAEquipTypeModel> GetByCategoryId(int raCategoryId)
        {
            try
            {
                var query = $"SELECT * FROM {TABLE_NAME} WHERE RACategoryId = {raCategoryId} ORDER BY Name";
                return SQLite.GetAll<RAEquipTypeModel>("", query);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RAEquipType.GetByCategoryId()", false);
                return new List<RAEquipTypeModel>();
            }
        }

        /// <summary>
        /// Sends pagenumber and maxrecords. A thrown call or Success false returns the empty
        /// RAEquipTypes list built here.
        /// </summary>
        public RAEquipTypeListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var res = new RAEquipTypeListResponse { RAEquipTypes = new List<RAEquipTypeModel>() };
            try
            {
                var param = new Dictionary<string, object>
                {
                    { "pagenumber", pagenumber },
                    { "maxrecords", maxrecords }
                };
                var response = ApiHelper.Execute<RAEquipTypeListResponse>(
                    "api/AssetInventory/getRAEquipType",
                    RestSharp.Method.GET, "", param);

                if (response.Success)
                {
                    res = response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RAEquipType.Fetch()", false);
            }
            return res;
        }
    }
}
