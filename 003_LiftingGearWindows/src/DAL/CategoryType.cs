/*
 * Keeps category types in a local SQLite table and refreshes them from the web service. Fetch
 * downloads the full list into a response whose list is never null, and a caller can pass that
 * list to BulkInsertUpdate to store it. Get reads rows back sorted by CategoryTypeId. Every method
 * except Clear and Delete catches exceptions, logs them and returns a neutral value (0, or null
 * from Get), so callers must check results instead of expecting exceptions.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class CategoryType
    {
        const string TABLE_NAME = "CategoryType";

        public int BulkInsertUpdate(List<CategoryTypeModel> list) 
        {
            int rowsAffected = 0;
            try
            {
                foreach (CategoryTypeModel model in list)
                {
                    // A row without a SyncId takes its server CategoryTypeId as text (id 7 gives
                    // "7"), so no bulk-stored row keeps a null SyncId; an existing SyncId is left
                    // as it is.
                    model.SyncId = model.SyncId != null ? model.SyncId : model.CategoryTypeId.ToString();
                }

                // The result is the count BulkInsert reports, or 0 if preparing or inserting
                // threw.
                rowsAffected = SQLite.BulkInsert<CategoryTypeModel>(TABLE_NAME, list);
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "CategoryType.BulkInsertUpdate()"); }

            return rowsAffected;
        }

        public int InsertUpdate(CategoryTypeModel model)
        {
            int rowsAffected = 0;
            try
            {
                // A model without a local Id takes the Id of the row already holding its
                // CategoryTypeId, so that row is updated rather than inserted again.
                if (model.Id <= 0 && model.CategoryTypeId > 0)
                    model.Id = Get(new CategoryTypeModel { CategoryTypeId = model.CategoryTypeId })?.FirstOrDefault()?.Id ?? 0;

                // A positive local Id means the row is already stored, so it is updated and
                // flagged with IsUpdated = 1; otherwise it is inserted and the new Id is written
                // back to the model. Either way the result is 1 on success and 0 otherwise.
                if (model.Id > 0)
                {
                    model.IsUpdated = 1;
                    object obj = SQLite.Update(TABLE_NAME, model);
                    rowsAffected = obj != null ? rowsAffected + 1 : rowsAffected;
                }
                else
                {
                    model.Id = SQLite.Insert<ManufacturerModel>(TABLE_NAME, model, true);
                    rowsAffected = model.Id > 0 ? rowsAffected + 1 : rowsAffected;
                }
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "CategoryType.InsertUpdate()"); }

            return rowsAffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Matches on CategoryTypeId, the server id, not the local Id. Unlike the other
            // methods, exceptions are not caught here.
            int val = SQLite.Delete(new CategoryTypeModel() { CategoryTypeId = id }, "");
            return val;
        }

        public List<CategoryTypeModel> Get(CategoryTypeModel model = null)
        {
            try
            {
                List<CategoryTypeModel> list = new List<CategoryTypeModel>();

                // The optional model acts as a filter for GetAll; null reads the whole table.
                list = SQLite.GetAll<CategoryTypeModel>(TABLE_NAME, model);
                return list.OrderBy(x => x.CategoryTypeId).ToList();
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "CategoryType.Get()"); return null; }
        }

        public CategoryTypeListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            Int32 PageNumber = 1;

            // Preset with an empty list so that a failed or unsuccessful call still hands back a
            // usable, empty list.
            CategoryTypeListResponse response = new CategoryTypeListResponse() { CategoryTypMobileList = new List<CategoryTypeModel>() };

            try
            {
                Dictionary<string, object> parameter = new Dictionary<string, object>();
                parameter.Add("maxrecords", maxrecords);

                // Only maxrecords is sent. The server result replaces the preset response only
                // when Success is true.
                CategoryTypeListResponse result = ApiHelper.Execute<CategoryTypeListResponse>("api/categoryType/getAllCategoryType", Method.GET, "", parameter);

                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "CategoryType.Get()");
            }

            return response;
        }
    }
}
