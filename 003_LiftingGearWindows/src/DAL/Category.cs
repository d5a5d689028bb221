/*
 * Keeps a local SQLite table of categories: Fetch downloads them from the web API,
 * BulkInsertUpdate loads a list in one call, and InsertUpdate saves one record, choosing update or
 * insert by whether its CategoryId already exists. Get, Delete and Clear read or remove rows.
 * Records are keyed by CategoryId, and SyncId defaults to it on bulk load.
 */
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Category
    {
        private const string TABLE_NAME = "Category";

        /// <summary>
        /// Insert bulk records
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>

        public int BulkInsertUpdate(List<CategoryModel> list)
        {
            int iCount = 0;

            foreach (CategoryModel model in list)
            {
                // An existing SyncId is kept; otherwise CategoryId 4 gives SyncId "4".
                model.SyncId = model.SyncId != null ? model.SyncId : model.CategoryId.ToString();
            }

            // The count comes from BulkInsert, and exceptions are not caught here.
            iCount = SQLite.BulkInsert(TABLE_NAME, list);

            return iCount;

        }

        /// <summary>
        /// Insert Update record
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertUpdate(CategoryModel model)
        {
            int retVal = 0;
            try
            {
                // Existence is checked by CategoryId rather than by the local Id.
                bool exists = SQLite.Exists(TABLE_NAME, model.CategoryId);
                if (exists)
                {
                    // IsUpdated is set only on the update path; an inserted row keeps whatever
                    // IsUpdated the model already carries.
                    model.IsUpdated = 1;

                    var affectedRows = SQLite.Update(TABLE_NAME, model);
                    if (affectedRows != null)
                        retVal += 1;
                }
                else
                {
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    // The method counts 1 only when Insert returns a positive Id.
                    retVal = model.Id > 0 ? retVal + 1 : retVal;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and 0 is returned.
                CommonMethods.LogError(ex.Message, "Category.Get()");
            }
            return retVal;
        }

        /// <summary>
        /// Clear table data
        /// </summary>
        /// <returns></returns>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Only CategoryId is set on the model passed to Delete, and the returned count is
            // passed straight back; exceptions propagate.
            var affectedRows = SQLite.Delete(new CategoryModel { CategoryId = id });
            return affectedRows;
        }

        /// <summary>
        /// Get list of Category filter by params
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<CategoryModel> Get(CategoryModel model = null)
        {
            try
            {
                List<CategoryModel> result = new List<CategoryModel>();
                result = SQLite.GetAll<CategoryModel>(TABLE_NAME, model);
                // Rows are sorted by CategoryId, and a null model means no filter.
                return result.OrderBy(x => x.CategoryId).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Category.Get()");
            }
            // Failure yields null, not an empty list.
            return null;
        }


        /// <summary>
        /// Get list of Category filter by params
        /// </summary>
        /// <param name="pagenumber"></param>
        /// <param name="maxrecords"></param>
        /// <returns></returns>
        public CategoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            // The empty list is what callers get when the request throws or reports no success.
            CategoryListResponse response = new CategoryListResponse
            {
                CategoryList = new List<CategoryModel>()
            };
            try
            {
                Dictionary<string, object> _params = new Dictionary<string, object>();
                _params.Add("maxrecords", maxrecords);

                var apiResponse = ApiHelper.Execute<CategoryListResponse>($"api/category/getAllCategory", RestSharp.Method.GET,"", _params);
                if (apiResponse.Success)
                {
                    response = apiResponse;
                }

            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Category.Get()");
            }

            return response;
        }


    }
}
