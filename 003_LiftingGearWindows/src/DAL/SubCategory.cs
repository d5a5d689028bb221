/*
 * Keeps subcategories from the server in the local SubCategory table. Fetch downloads them, and
 * BulkInsertUpdate and InsertUpdate write them with only SyncId defaulted, setting neither audit
 * fields nor IsUpdated. Get reads rows back and Delete removes them by Id.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class SubCategory
    {
        const string TABLE_NAME = "SubCategory";
        /// <summary>
        /// Only SyncId is filled in, from the Id as text when missing, e.g. Id 15 gives "15".
        /// Returns 0 when the insert throws.
        /// </summary>
        public int BulkInsertUpdate(List<SubCategoryModel> list)
        {
            int id = 0;
            try
            {
                foreach (var item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                }
                id = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "SubCategory.BulkInsertUpdate()", false);
            }
            return id;
        }
        /// <summary>
        /// No IsUpdated flag or modification stamp is set, so edits saved here are not marked as
        /// local changes. Id above zero updates, zero or less inserts.
        /// </summary>
        public int InsertUpdate(SubCategoryModel model)
        {
            int id = 0;
            try
            {
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var op = SQLite.Update(TABLE_NAME, model);
                    if (op != null) id++;
                }
                else
                {
                    // The insert is called with false as its last argument, where the other tables
                    // pass true. Its return value is added to id rather than written back into
                    // model.Id.
                    id += SQLite.Insert<SubCategoryModel>(TABLE_NAME, model, false);
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "SubCategory.InsertUpdate()", false);
            }
            return id;
        }
        public int Clear()
        {
            var count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }
        /// <summary>
        /// Only Id is set on the model passed to SQLite.Delete.
        /// </summary>
        public int Delete(int id)
        {
            int op = SQLite.Delete(new SubCategoryModel { Id = id });
            return op;
        }

        /// <summary>
        /// Returns an empty list, not null, when the read throws.
        /// </summary>
        public List<SubCategoryModel> Get(SubCategoryModel model = null)
        {
            List<SubCategoryModel> List = new List<SubCategoryModel>();
            try
            {
                List = SQLite.GetAll<SubCategoryModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "SubCategory.Get()", false);
            }
            return List;
        }

        /// <summary>
        /// Sends maxrecords as the only parameter. A thrown call or Success false returns the empty
        /// SubCategoryList built here.
        /// </summary>
        public SubCategoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var id = 1;
            var res = new SubCategoryListResponse { SubCategoryList = new List<SubCategoryModel>() };
            try
            {
                var param = new Dictionary<string, object>
                {
                    { "maxrecords", maxrecords }
                };
                var response = ApiHelper.Execute<SubCategoryListResponse>("api/subcategory/getAllSubCategory", Method.GET, "", param);
                if (response.Success)
                {
                    res = response;
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "SubCategory.Fetch()", false);
            }
            return res;
        }
    }
}
