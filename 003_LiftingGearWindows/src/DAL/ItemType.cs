/*
 * Stores equipment item types in the local ItemType table and moves them between that table and
 * the web service. Local saves fill in the audit fields and a SyncId, then pass rows to the SQLite
 * helper. Reads go through the same helper or through direct parameterised queries on their own
 * connections. Fetch downloads the server list. Sync uploads local changes, and for each item the
 * server accepts it rewrites the stored sync results and repoints ItemMaster,
 * Item_Type_Manufacturer and ItemTypeCategory rows from the local SyncId to the server's EntityId.
 * Items the server rejects are saved as sync results.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using Zentanor.CodeBlocks.SQLiteManager;
namespace LiftingGear_Windows.DAL
{
    public class ItemType
    {
        const string TABLE_NAME = "ItemType";
        /// <summary>
        /// Fills defaults on each model in place, then hands the whole list to the helper's bulk
        /// insert in a single call. Callers see the filled values on their own objects. Returns the
        /// helper's count, or 0 after logging if anything throws, including inside the loop.
        /// </summary>
        public int BulkInsertUpdate(List<ItemTypeModel> list)
        {
            int result = 0;
            try
            {
                // Falls back to "system" when no user is logged in, so blank CreatedBy and
                // ModifiedBy values are replaced with a non-blank name on this path.
                string UserId = string.IsNullOrWhiteSpace(GetLoginParameter.UserId) ? "system" : GetLoginParameter.UserId;

                foreach (var model in list)
                {
                    if (model == null)
                        continue;  // Skip null models

                    // Ensure Name is never null
                    model.Name = model.Name ?? string.Empty;

                    // Set ModifiedBy only if it's empty
                    model.ModifiedBy = string.IsNullOrWhiteSpace(model.ModifiedBy) ? UserId : model.ModifiedBy;

                    // Set ModifiedOn only if it's default (uninitialized)
                    if (model.ModifiedOn == default(DateTime))
                    {
                        model.ModifiedOn = DateTime.Now;
                    }

                    // Ensure SyncId is only set if not already assigned
                    model.SyncId = model.SyncId != null ? model.SyncId : model.ItemTypeID.ToString();

                    // Set CreatedOn only if it's default (uninitialized)
                    if (model.CreatedOn == default(DateTime))
                    {
                        model.CreatedOn = DateTime.Now;
                    }

                    // Set CreatedBy only if it's empty
                    model.CreatedBy = string.IsNullOrWhiteSpace(model.CreatedBy) ? UserId : model.CreatedBy;
                }

                // By now every non-null model has a Name, both timestamps, both user fields and a
                // SyncId; a model with a null SyncId and ItemTypeID 42 goes in with SyncId "42".
                result = SQLite.BulkInsert<ItemTypeModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemType.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Picks update or insert by Id, not by ItemTypeID: Id &gt; 0 updates the row, and anything
        /// else inserts and writes the new row id back into model.Id. Both paths set IsUpdated to
        /// 1. Returns 1 on success and 0 on failure or exception.
        /// </summary>
        public int InsertUpdate(ItemTypeModel model)
        {
           
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // ModifiedOn is always restamped here, whereas BulkInsertUpdate keeps a value that
                // is already set.
                model.ModifiedOn = DateTime.Now;
                model.IsUpdated = 1;
                bool exists = SQLite.Exists(TABLE_NAME, model.ItemTypeID);
                if (model.Id > 0)
                {
                    // Update
                    var resultUpdate = SQLite.Update(TABLE_NAME, model);
                    // Only a null return from Update counts as failure; any other value counts as
                    // one updated row.
                    result = resultUpdate != null ? result + 1 : result;
                }
                else
                {
                    // Create
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    // An id of 0 or less from Insert counts as failure, and model.Id keeps that
                    // value.
                    result = model.Id > 0 ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemType.InsertUpdate()");
            }
            return result;
        }
       
        /// <summary>
        /// Has no try/catch, so helper exceptions reach the caller.
        /// </summary>
        public int Clear()
        {
            int result = SQLite.ClearTable(TABLE_NAME);
            return result;
        }
        /// <summary>
        /// Builds a model with only ItemTypeID set and leaves Id at 0 before handing it to the
        /// helper's delete.
        /// </summary>
        public int Delete(int id)
        {
            var model = new ItemTypeModel();
            model.ItemTypeID = id;
            int Id = SQLite.Delete(model);
            return Id;
        }
        /// <summary>
        /// A null model is passed through to GetAll as is. Returns null on exception rather than an
        /// empty list, so callers must check for null.
        /// </summary>
        public List<ItemTypeModel> Get(ItemTypeModel model = null)
        {
            try
            {
                List<ItemTypeModel> resultList = new List<ItemTypeModel>();
                resultList = SQLite.GetAll<ItemTypeModel>(TABLE_NAME, model);
                return resultList;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemType.Get()");
                return null;
            }
        }
        public List<ItemTypeModel> GetOrderedByName()
        {
            try
            {
                // The empty table name goes with raw SQL; a null from the helper becomes an empty
                // list, so this method never returns null.
                return SQLite.GetAll<ItemTypeModel>("", $"SELECT * FROM itemtype ORDER BY name") ?? new List<ItemTypeModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemType.GetOrderedByName()");
                return new List<ItemTypeModel>();
            }
        }
        /// <summary>
        /// Starts with an empty ItemTypes list and replaces it only when the call succeeds. A
        /// thrown call or Success false therefore still gives callers a list they can iterate. The
        /// parameter dictionary carries maxRecords.
        /// </summary>
        public ItemTypesListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int typeId = 0, DateTime? lastSynced = null, string orderBy = "CreatedOn", string sortMethod = "DESC", string searchWord = "")
        {
            ItemTypesListResponse result = new ItemTypesListResponse()
            {
                ItemTypes = new List<ItemTypeModel>()
            };
            if (lastSynced.HasValue)
            {
                lastSynced = lastSynced.Value.AddDays(-1);
            }
            try
            {
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("maxrecords", maxRecords);

                var res = ApiHelper.Execute<ItemTypesListResponse>("api/ItemTypes/GetItemTypes", Method.GET, "", dictionary);
                // A null response throws here; the catch logs it and the empty result is returned.
                if (res.Success)
                {
                    result = res;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "ItemType.Fetch()");
            }
            return result;
        }
        /// <summary>
        /// Returns the number of items the server accepted, or -1 if anything throws. A throw
        /// partway through leaves the local rewrites for earlier items in place.
        /// </summary>
        public int Sync(List<ItemTypeRequestModel> list)
        {
            int result = 0;
            try
            {
                foreach (var item in list)
                {
                    // New items go out with ItemTypeID 0 instead of their local id, and this
                    // changes the caller's objects.
                    if (item.IsNew)
                    {
                        item.ItemTypeID = 0;
                    }
                }
                Dictionary<string, List<ItemTypeRequestModel>> dictionary = new Dictionary<string, List<ItemTypeRequestModel>>();
                // The body is a single JSON object whose "ItemTypeCategoryList" key holds the
                // whole list.
                dictionary.Add("ItemTypeCategoryList", list);
                string json = JsonConvert.SerializeObject(dictionary);
                var dtList = ApiHelper.Execute<List<SyncResult>>($"api/ItemTypes/SaveItemTypeForMobile", Method.POST, json);
                // A null response list throws here, and Sync then returns -1.
                foreach (SyncResult item in dtList)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        
                    }
                    else
                    {
                        result++;
                        var dbList = new SyncResult().GetAll();
                        // Keeps every entry except this item's earlier one.
                        dbList = dbList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(dbList);
                        // Rewrites the ItemType row for this SyncId. The next statements repoint
                        // child rows: with SyncId "17" and EntityId 305, ItemMaster rows with
                        // LocalItemTypeId 17 get ItemType 305, and the manufacturer and category
                        // links follow the same way.
                        var update = SQLite.UpdateSyncResult(TABLE_NAME, "ItemTypeID", item.EntityId, item.SyncId);

                        string Itemmaster = "UPDATE ItemMaster SET ItemType = @EntityId WHERE LocalItemTypeId = @SyncId";
                        SQLiteHelper.ExecuteQuery(Itemmaster, false, true, SyncParameters(item));
                        string ItemManufacturer = "UPDATE Item_Type_Manufacturer SET ItemTypeId = @EntityId WHERE LocalItemTypeId = @SyncId";
                        SQLiteHelper.ExecuteQuery(ItemManufacturer, false, true, SyncParameters(item));
                        string ItemtypeCategory = "Update ItemTypeCategory Set ItemtypeId = @EntityId where LocalItemTypeId = @SyncId";
                        SQLiteHelper.ExecuteQuery(ItemtypeCategory, false, true, SyncParameters(item));
                        string Standard = "Update Standard Set ItemtypeID = @EntityId where ItemtypeID = @SyncId";
                        SQLiteHelper.ExecuteQuery(Standard, false, true, SyncParameters(item));
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                CommonMethods.LogError(msg, "ItemType.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Builds new parameter objects on every call, so each ExecuteQuery gets its own list.
        /// </summary>
        private static List<SQLiteParameter> SyncParameters(SyncResult item)
        {
            return new List<SQLiteParameter>
            {
                new SQLiteParameter("@EntityId", item.EntityId),
                new SQLiteParameter("@SyncId", item.SyncId)
            };
        }

        /// <summary>
        /// Matches the name case-insensitively through LOWER on both sides; SQLite's built-in LOWER
        /// folds only ASCII letters. Returns the first matching row, or null when none matches. A
        /// NULL CreatedBy is replaced with the current user id. NULL in ItemTypeID, Id or
        /// CategoryTypeId throws from GetInt32, and nothing here catches it.
        /// </summary>
        public ItemTypeModel GetExistingItemType(string itemTypeName)
        {
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                string query = @"
                         SELECT ItemTypeID, Id, SyncId, CategoryTypeId, CreatedBy,IsNew
                         FROM ItemType
                         WHERE LOWER(Name) = LOWER(@Name)
                         LIMIT 1";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@Name", itemTypeName);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new ItemTypeModel
                            {
                                ItemTypeID = reader.GetInt32(0),
                                Id = reader.GetInt32(1),
                                SyncId = reader.IsDBNull(2) ? null : reader.GetString(2),
                                CategoryTypeId = reader.GetInt32(3),
                                CreatedBy = reader.IsDBNull(4)? GetLoginParameter.UserId : reader.GetString(4),
                                IsNew = reader.GetBoolean(5) ? false : reader.GetBoolean(5)
                            };
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lowercases the argument in C# and the column in SQL, so "Shackle" and "SHACKLE" match. A
        /// null name throws before the query runs.
        /// </summary>
        public bool CheckIfItemtypeExists(string ItemTypeName)
        {
            string query = @"
        SELECT COUNT(1)
        FROM ItemType
        WHERE LOWER(Name) = @Name";

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@Name", ItemTypeName.ToLower());
                    bool exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
                    return exists;
                }
            }
        }

        /// <summary>
        /// IFNULL turns an empty table into 0; with ids 3, 7 and 12 the result is 12. Errors are
        /// only written to the console and give 0.
        /// </summary>
        public int GetMaxItemTypeID()
        {
            int maxItemTypeID = 0; // Default value if no records are found

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(ItemTypeID), 0) FROM ItemType";

                using (var command = new SQLiteCommand(query, connection))
                {
                    try
                    {
                        connection.Open();
                        object result = command.ExecuteScalar();

                        if (result != null && int.TryParse(result.ToString(), out int parsedResult))
                        {
                            maxItemTypeID = parsedResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxItemTypeID;
        }

        /// <summary>
        /// Returns an empty string when no row matches, because ExecuteScalar returns null. A NULL
        /// SyncId also gives an empty string, because DBNull.ToString() is empty. Errors are only
        /// written to the console.
        /// </summary>
        public string GetSyncIdByItemTypeId(int itemTypeId)
        {
            string syncId = string.Empty;

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT SyncId FROM ItemType WHERE ItemTypeID = @ItemTypeID";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ItemTypeID", itemTypeId);

                    try
                    {
                        connection.Open();
                        object result = command.ExecuteScalar();

                        if (result != null)
                        {
                            syncId = result.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return syncId;
        }

    }
}
