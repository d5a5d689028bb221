/*
 * Keeps the links between item types and manufacturers in the local Item_Type_Manufacturer table
 * and downloads the full list from the web service. Save paths fill the audit fields and a SyncId
 * taken from the row Id before calling the SQLite helper. Deletes go by row id or by an item type
 * and manufacturer pair. Reads use the helper or direct queries. ItemType.Sync rewrites ItemTypeId
 * in this table to server ids, and GetByItemTypeIdAndManufacturerId matches on that column.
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
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class ItemTypeManufacturer
    {
        const string TABLE_NAME = "Item_Type_Manufacturer";
        /// <summary>
        /// Null user fields fall back to the logged-in user id with no "system" default, and blank
        /// strings are kept. Timestamps are filled only when they are default(DateTime). Returns
        /// the helper's count, or 0 after logging.
        /// </summary>
        public int BulkInsertUpdate(List<ItemTypeManufacturerModel> list)
        {
            int result = 0;
            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    model.ModifiedOn = model.ModifiedOn != default(DateTime) ? model.ModifiedOn : DateTime.Now;
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                    model.CreatedOn = model.CreatedOn != default(DateTime) ? model.CreatedOn : DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Item_Type_Manufacturer.BulkInsertUpdate()");
            }
            return result;
        }
        /// <summary>
        /// Unlike ItemType.InsertUpdate, this keeps a ModifiedOn that is already set. Id &gt; 0
        /// updates; anything else fills the created fields and inserts. Returns 1 on success and 0
        /// on failure or exception.
        /// </summary>
        public int InsertUpdate(ItemTypeManufacturerModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = model.ModifiedOn != default(DateTime) ? model.ModifiedOn : DateTime.Now;
                // SyncId is taken before the insert, so a new link with Id 0 is saved with SyncId
                // "0".
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                bool exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    // Update
                    var resultUpdate = SQLite.Update(TABLE_NAME, model);
                    result = resultUpdate != null ? result + 1 : result;
                }
                else
                {
                    // Create
                    model.CreatedOn = model.CreatedOn != default(DateTime) ? model.CreatedOn : DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // The new row id replaces model.Id, and a value of 0 or less counts as
                    // failure.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    result = model.Id > 0 ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Item_Type_Manufacturer.InsertUpdate()");
            }
            return result;
        }
        public int Clear()
        {
            int result = SQLite.ClearTable(TABLE_NAME);
            return result;
        }
        /// <summary>
        /// Builds a model with only Id set and lets the helper delete by it.
        /// </summary>
        public int Delete(int id)
        {
            var model = new ItemTypeManufacturerModel();
            model.Id = id;
            int Id = SQLite.Delete(model);
            return Id;
        }
        /// <summary>
        /// Both ids are ints, so the formatted SQL receives plain digits. Always returns 1,
        /// whatever RunQuery reports, including when no row matched.
        /// </summary>
        public int Delete(int itemtypeid, int manid)
        {
            string DelQry = @"Delete from {0} where ItemTypeId = {1} and ManufacturerId = {2}";
            DelQry = string.Format(DelQry, TABLE_NAME, itemtypeid, manid);
            var res = SQLite.RunQuery(DelQry, isDelete: true);
            return 1;

        }
        /// <summary>
        /// Returns null on exception, so callers must check for null.
        /// </summary>
        public List<ItemTypeManufacturerModel> Get(ItemTypeManufacturerModel model = null)
        {
            try
            {
                List<ItemTypeManufacturerModel> resultList = new List<ItemTypeManufacturerModel>();
                resultList = SQLite.GetAll<ItemTypeManufacturerModel>(TABLE_NAME, model);
                return resultList;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Item_Type_Manufacturer.Get()");
                return null;
            }
        }
        /// <summary>
        /// Sends maxrecords, which defaults to 10000. A thrown call or Success false leaves an
        /// empty ItemType_M_List, so the result is always iterable.
        /// </summary>
        public ItemTypeManufacturerListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            int pageNumber = 1;
            ItemTypeManufacturerListResponse result = new ItemTypeManufacturerListResponse()
            {
                ItemType_M_List = new List<ItemTypeManufacturerModel>()
            };
            try
            {
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("maxrecords", maxrecords);

                var res = ApiHelper.Execute<ItemTypeManufacturerListResponse>("api/itemTypeManufacturer/getAllItemTypesManufacturer", Method.GET, "", dictionary);
                if (res.Success)
                {
                    result = res;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Item_Type_Manufacturer.Fetch()");
            }
            return result;
        }
        /// <summary>
        /// Any error is written to the console and the rows read so far are returned, so an empty
        /// list can mean either no match or a failure.
        /// </summary>
        public List<ItemTypeManufacturerModel> GetByItemTypeId(int itemTypeId)
        {
            List<ItemTypeManufacturerModel> manufacturers = new List<ItemTypeManufacturerModel>();
            try
            {
                string query = @"SELECT * FROM Item_Type_Manufacturer WHERE ItemTypeId = @ItemTypeId";
                using (SQLiteCommand command = new SQLiteCommand(query, Connections.GetSqliteConnection()))
                {
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);
                    command.Connection.Open();
                    using (SQLiteDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                    {
                        while (reader.Read())
                        {
                            ItemTypeManufacturerModel manufacturer = new ItemTypeManufacturerModel
                            {
                                ItemTypeManufactureId = Convert.ToInt32(reader["ItemTypeManufactureId"]),
                                ItemTypeId = Convert.ToInt32(reader["ItemTypeId"]),
                                ManufacturerId = Convert.ToInt32(reader["ManufacturerId"]),
                                LocalManId = Convert.ToInt32(reader["LocalManId"]),
                                SyncId = reader["SyncId"].ToString()
                            };
                            manufacturers.Add(manufacturer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching manufacturers: " + ex.Message);
            }
            return manufacturers;
        }


        /// <summary>
        /// Matches on ItemTypeId and ManufacturerId and returns the first row with only three
        /// fields filled, or null when no row matches. Exceptions reach the caller.
        /// </summary>
        public ItemTypeManufacturerModel GetByItemTypeIdAndManufacturerId(int itemTypeId, int manufacturerId)
        {

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                string query = "SELECT * FROM Item_Type_Manufacturer WHERE ItemTypeId = @ItemTypeId AND ManufacturerId = @ManufacturerId";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);
                    command.Parameters.AddWithValue("@ManufacturerId", manufacturerId);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new ItemTypeManufacturerModel
                            {
                                ItemTypeManufactureId = Convert.ToInt32(reader["ItemTypeManufactureId"]),
                                ItemTypeId = Convert.ToInt32(reader["ItemTypeId"]),
                                ManufacturerId = Convert.ToInt32(reader["ManufacturerId"])
                            };
                        }
                    }
                }

                return null; // Return null if no match found
            }
        }
    }
}
