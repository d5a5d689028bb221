/*
 * Keeps the links between item types and categories in the local ItemTypeCategory table. It saves
 * them singly or in bulk, deletes them by row or by item type, and reads them through the SQLite
 * helper or a direct query. It also downloads all links from the web service. Both save paths use
 * the row's Id as SyncId when none is set, and a single insert copies the new row id into
 * ItemtypeCategoryId.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Zentanor.CodeBlocks.SQLiteManager;
namespace LiftingGear_Windows.DAL
{
    public class ItemTypeCategory
    {
        const string TABLE_NAME = "ItemTypeCategory";
        /// <summary>
        /// Fills only SyncId before the bulk insert: Id 9 with a null SyncId gives "9", and Id 0
        /// gives "0". Returns the helper's count, or 0 after logging.
        /// </summary>
        public int BulkInsertUpdate(List<ItemTypeCategoryModel> list)
        {
            int result = 0;
            try
            {
                foreach (var model in list)
                {
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemTypeCategory.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Id &gt; 0 updates the row with IsUpdated 1; otherwise it inserts. SyncId is set before
        /// the insert, so a new link with Id 0 keeps SyncId "0" after it receives its real Id.
        /// Returns 1 on success and 0 on failure.
        /// </summary>
        public int InsertUpdate(ItemTypeCategoryModel model)
        {
            int result = 0;
            try
            {
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                bool exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    // Update
                    model.IsUpdated = 1;
                    var resultUpdate = SQLite.Update(TABLE_NAME, model);
                    result = resultUpdate != null ? result + 1 : result;
                }
                else
                {
                    // Create
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    // Mirrors the new row id, so Id and ItemtypeCategoryId hold the same value
                    // after an insert.
                    model.ItemtypeCategoryId = model.Id;
                    result = model.Id > 0 ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemTypeCategory.InsertUpdate()");
            }
            return result;
        }
        public int Clear()
        {
            int result = SQLite.ClearTable(TABLE_NAME);
            return result;
        }
        public int Delete(ItemTypeCategoryModel model)
        {
            int Id = SQLite.Delete(model);
            return Id;
        }

        /// <summary>
        /// Removes every link whose ItemtypeId equals the argument, passed to the helper as text.
        /// </summary>
        public int DeleteAll(int itemtypeid)
        {

            int Id = SQLite.Delete(TABLE_NAME, "ItemtypeId", itemtypeid.ToString());
            return Id;
        }
        /// <summary>
        /// Returns an empty list on exception, whereas ItemType.Get returns null.
        /// </summary>
        public List<ItemTypeCategoryModel> Get(ItemTypeCategoryModel model = null)
        {
            List<ItemTypeCategoryModel> resultList = new List<ItemTypeCategoryModel>();
            try
            {
                resultList = SQLite.GetAll<ItemTypeCategoryModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemTypeCategory.Get()");
            }
            return resultList;
        }
        /// <summary>
        /// The URL carries the arguments as itemTypeId and CategoryId, and the dictionary adds them
        /// again under "itmetypeid" and "categoryid". The response is used without a success
        /// check. An exception leaves the empty list.
        /// </summary>
        public List<ItemTypeCategoryModel> Fetch(int ItemTypeId = 0, int CategoryId = 0)
        {
            int pageNumber = 1;
            List<ItemTypeCategoryModel> result = new List<ItemTypeCategoryModel>();
            try
            {
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("itmetypeid", ItemTypeId);
                dictionary.Add("categoryid", CategoryId);


                var res = ApiHelper.Execute<List<ItemTypeCategoryModel>>($"api/itemTypes/getItemTypesCategory?itemTypeId={ItemTypeId}&CategoryId={CategoryId}", Method.GET, "", dictionary);
                result = res;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemTypeCategory.Fetch()");
            }
            return result;
        }
        /// <summary>
        /// Filters on ItemtypeId, the column that ItemType.Sync rewrites to server ids. A NULL in
        /// any of the four columns read throws from GetInt32 with no catch. No match gives an empty
        /// list.
        /// </summary>
        public List<ItemTypeCategoryModel> GetCategoriesByItemTypeId(int itemTypeId)
        {
            List<ItemTypeCategoryModel> list = new List<ItemTypeCategoryModel>();

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                string query = "SELECT * FROM ItemTypeCategory WHERE ItemtypeId = @ItemTypeId";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ItemTypeCategoryModel category = new ItemTypeCategoryModel
                            {
                                CategoryId = reader.GetInt32(reader.GetOrdinal("CategoryId")),
                                ItemtypeId = reader.GetInt32(reader.GetOrdinal("ItemtypeId")),
                                ItemtypeCategoryId = reader.GetInt32(reader.GetOrdinal("ItemtypeCategoryId")),
                                LocalItemTypeId = reader.GetInt32(reader.GetOrdinal("LocalItemTypeId"))
                            };

                            list.Add(category);
                        }
                    }
                }
            }

            return list;
        }

    }
}
