/*
 * Keeps the local Manufacturer table in step with the central web service and answers lookups
 * against it. Fetch pulls the server list, and BulkInsertUpdate writes that list locally.
 * InsertUpdate records single edits, flagging them with IsUpdated = 1. Sync posts rows to the
 * server and then rewrites local keys in Manufacturer, ItemMaster and Item_Type_Manufacturer using
 * the ids the server returns. Most write paths log exceptions through CommonMethods.LogError and
 * return 0 or -1 instead of throwing, so callers read the returned count to learn the outcome. The
 * lookup methods at the end each open and dispose their own SQLite connection per call.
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
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Holds no instance state: every method works only on its arguments, the table-name constant
    /// and the shared database, so a new instance can be created wherever one is needed.
    /// </summary>
    public class Manufacturer
    {
        /// <summary>
        /// Table name given to every SQLite helper call in this class; the raw SQL in Sync and in
        /// the lookup methods spells the same name out directly.
        /// </summary>
        const string TABLE_NAME = "Manufacturer";

        #region Syncing...
               
        /// <summary>
        /// insert/update all manufacturers in local database after getting from server, this method is called from inspector screen
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int BulkInsertUpdate(List<ManufacturerModel> list)
        {
            int cnt = 0;
            try
            {
                // Defaults are filled in place on the caller's objects before the single bulk
                // write. For example, a row with ManufactureId 42 and a null SyncId is stored with
                // SyncId "42", and a null Address is stored as "".
                foreach (ManufacturerModel obj in list)
                {

                    // nake sure all key fields have non-null values
                    obj.SyncId = obj.SyncId != null ? obj.SyncId : obj.ManufactureId.ToString();
                    obj.Address = obj.Address == null ? "" : obj.Address; 
                   
                }
                // Returns the count reported by the bulk helper; any exception is logged and 0 is
                // returned, so 0 on its own does not separate a failure from nothing being
                // written.
                cnt = SQLite.BulkInsert<ManufacturerModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "Manufacturer.Sync()");
            }
            return cnt;
        }

        /// <summary>
        /// this method is called when manufacturer screen is loaded and new manufacturer is added
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertUpdate(ManufacturerModel model)
        {
            int cnt = 0;
            try
            {
                // always trigger modified, because Inserted or Updated methods are also called for syncing
                model.IsUpdated = 1;

                bool dataExists = false;

                // A positive local Id is kept, and the row is updated if it exists. Without one, an existing
                // row with the same name and address supplies its Id, SyncId and ManufactureId, so
                // adding the same manufacturer again updates that row instead of inserting a
                // second copy.
                if (model.Id > 0)
                {
                    // if local Id is supplied, use it to determine if data already exists
                    dataExists = SQLite.Exists(TABLE_NAME, model.Id);
                }
                else
                {
                    // check if manufacturer with similar name and address already exists
                    var existing_manufacture = SQLite.GetManufactureByNameAndAddress(TABLE_NAME, model.ManufactureName, model.Address);
                    if (existing_manufacture != null)
                    {
                        model.Id = existing_manufacture.Id;
                        model.SyncId = Convert.ToString(existing_manufacture.SyncId);
                        model.ManufactureId = existing_manufacture.ManufactureId;
                        dataExists = true;
                    }
                }

                // Returns 1 when the update helper gives a non-null result or the insert yields a
                // positive new Id, and 0 otherwise or on an exception. The new Id is written back
                // onto the caller's model.
                if (dataExists)
                {
                    object result = SQLite.Update<ManufacturerModel>(TABLE_NAME, model);
                    if (result != null) cnt++;
                }
                else
                {
                    model.Id = SQLite.Insert<ManufacturerModel>(TABLE_NAME, model, true);
                    cnt = model.Id > 0 ? cnt + 1 : cnt;
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "Manufacturer.Sync()");
            }
            return cnt;
        }
        #endregion
        /// <summary>
        /// Empties the local Manufacturer table through the shared helper and returns its count;
        /// nothing is sent to the server.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME );
        }

        /// <summary>
        /// The argument is placed in ManufactureId, the column that Sync fills with server ids, not
        /// in the local Id.
        /// </summary>
        public int Delete(int id)
        {
            var model = new ManufacturerModel() { ManufactureId = id };
            int cnt = SQLite.Delete(model);
            return cnt;
        }

        /// <summary>
        /// used to get all manufacturers, should be used in combination of other fileds for more specific results
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<DORVERIX.Entities.ManufacturerModel> Get(DORVERIX.Entities.ManufacturerModel model = null)
        {
            // A null or partly filled model is passed to GetAll unchanged as the filter. When the
            // read throws, null is returned instead of an empty list, so callers must check for
            // null.
            try
            {
                List<DORVERIX.Entities.ManufacturerModel> list = new List<DORVERIX.Entities.ManufacturerModel>();
                list =  SQLite.GetAll<DORVERIX.Entities.ManufacturerModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "Manufacturer.Sync()");
                return null;
            }
        }

        /// <summary>
        /// Sends maxrecords, manufacturerId, orderBy and sortingMethod as query parameters to the
        /// getManufacturer endpoint.
        /// </summary>
        public ApiManager.Response.ManufacturerListResponse Fetch(int pagenumber = 1, int maxrecords = 10000, int manufacturerId = 0, string orderBy = "ManufactureId", string sortingMethod = "ASC")
        {
            int cnt = 1;
            // Starts from a response with an empty ManufactureList, so a failed call, an
            // unsuccessful reply or an exception all return an empty list, never null.
            ApiManager.Response.ManufacturerListResponse objResponse = new ManufacturerListResponse() { ManufactureList = new List<ManufacturerModel>() };
            try
            {
                Dictionary<string, object> lst = new Dictionary<string, object>();
                lst.Add("maxrecords", maxrecords);
                lst.Add("manufacturerId", manufacturerId);
                lst.Add("orderBy", orderBy);
                lst.Add("sortingMethod", sortingMethod);

                var result = ApiHelper.Execute<ApiManager.Response.ManufacturerListResponse>("api/manufacturer/getManufacturer", Method.GET, "", lst);
                if (result.Success)
                {
                    objResponse = result;
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "Manufacturer.Fetch()");
            }

            return objResponse;
        }

        /// <summary>
        /// Posts manufacturers to the server and applies the per-row results. Returns the number of
        /// rows the server accepted, or -1 if anything throws, including a null result list, since
        /// foreach over null throws.
        /// </summary>
        public int Sync(List<ApiManager.Requests.ManufacturerRequestModel> list)
        {
            int cnt = 0;
            try
            {
                // set manufacturer Id to 0 for all new items, so server will store those
                foreach (ApiManager.Requests.ManufacturerRequestModel item in list)
                {
                    // Rows flagged IsNew are sent with ManufactureId 0, so only rows that already
                    // exist on the server carry a server id in the request.
                    if ((item as ApiManager.Requests.ManufacturerRequestModel).IsNew)
                    {
                        (item as ApiManager.Requests.ManufacturerRequestModel).ManufactureId = 0;
                    }
                }

                // The list is wrapped under the key SearchManufacturerList, so the posted body is
                // a JSON object holding one array rather than a bare array.
                Dictionary<string, List<ManufacturerRequestModel>> dict = new Dictionary<string, List<ManufacturerRequestModel>>();
                dict.Add("SearchManufacturerList", list);

                var json = JsonConvert.SerializeObject(dict);
                List<SyncResult> res = ApiHelper.Execute<List<SyncResult>>("api/manufacturer/saveManufacturer",
                    Method.POST, json);


                // if records where returned, update local sync ids
                foreach (LiftingGear_Windows.Models.SyncResult item in res)
                {
                    // A failed row has its SyncResult saved to the local log, and its local rows
                    // are left unchanged; only successful rows go through the key rewrites below.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        cnt++;
                        // update rows in other tables too for FK purpose
                        // remove existing log for this item
                        List<LiftingGear_Windows.Models.SyncResult> lst = new LiftingGear_Windows.Models.SyncResult().GetAll();
                        lst = lst.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new LiftingGear_Windows.Models.SyncResult().SaveAll(lst);

                        // After the sync helper gets the ManufactureId column with EntityId and
                        // SyncId, items and item-type links holding the local key in
                        // LocalManufactureId or localmanid are repointed. For example, EntityId 57
                        // with SyncId "12" sets ManufacturerId 57 on ItemMaster rows whose
                        // LocalManufactureId is 12, and clears IsNew on the Manufacturer row with
                        // Id 12.
                        SQLite.UpdateSyncResult(TABLE_NAME, "ManufactureId", item.EntityId, item.SyncId);
                        // point this manufact Id to Item silently
                        // Update the ItemMaster's ManufacturerId field to point to the new ManufactureId
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append("UPDATE ItemMaster SET ManufacturerId = @EntityId WHERE LocalManufactureId = @SyncId");

                        Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(stringBuilder.ToString(), false, true,
                            new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });


                        //to update Item_Type_Manufacturer table
                        string queryCommand = "Update Item_Type_Manufacturer Set manufacturerid = @EntityId, itemtypemanufactureid = id where localmanid = @SyncId";
                        // This update also copies each matched row's own id into
                        // itemtypemanufactureid, so the link row carries its local id next to the
                        // server manufacturer id.
                        Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(queryCommand, false, true,
                            new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });

                        //to update Manufacture table
                        string querManufacture = "UPDATE Manufacturer SET IsNew = 0 WHERE Id = @SyncId";
                        // SyncId is matched against the local Id column here, so a manufacturer's
                        // SyncId is expected to equal its local row Id.
                        Zentanor.CodeBlocks.SQLiteManager.SQLiteHelper.ExecuteQuery(querManufacture, false, true,
                            new List<SQLiteParameter> { new SQLiteParameter("@SyncId", item.SyncId) });  
                        
                       
                    }
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "Manufacturer.Sync()");
                cnt = -1;
            }

            return cnt;

        }

        // Method to get the manufacturer by name
        public ManufacturerModel GetByName(string name)
        {
            // Returns the first row whose ManufactureName equals name, with only ManufactureId and
            // ManufactureName filled in, or null when no row matches.
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                var query = "SELECT * FROM Manufacturer WHERE ManufactureName = @ManufactureName";
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ManufactureName", name);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new ManufacturerModel
                            {
                                ManufactureId = Convert.ToInt32(reader["ManufactureId"]),
                                ManufactureName = reader["ManufactureName"].ToString(),
                            };
                        }
                    }
                }
            }
            return null;
        }
        public ManufacturerModel GetExistingManufacturer(string manufacturerName)
        {
            // Lowers both the column and the argument to match names case-insensitively, and reads
            // at most one row. A null manufacturerName throws at ToLower, and the typed getters
            // below expect every selected column to be non-NULL.
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                // Query to fetch manufacturer details based on the name
                string query = @"
            SELECT ManufactureId, Id, ItemtypeId, Address, SyncId, IsUpdated, IsDeleted
            FROM Manufacturer
            WHERE LOWER(ManufactureName) = @ManufacturerName
            LIMIT 1";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ManufacturerName", manufacturerName.ToLower());  // Ensure case-insensitive match

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new ManufacturerModel
                            {
                                ManufactureId = reader.GetInt32(reader.GetOrdinal("ManufactureId")),
                                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                                ItemtypeId = reader.GetInt32(reader.GetOrdinal("ItemtypeId")),
                                Address = reader.GetString(reader.GetOrdinal("Address")),
                                SyncId = reader.GetString(reader.GetOrdinal("SyncId")),
                                IsUpdated = reader.GetInt32(reader.GetOrdinal("IsUpdated")),
                                IsDeleted = reader.GetInt32(reader.GetOrdinal("IsDeleted"))
                            };
                        }
                    }
                }
            }
            return null; // Return null if no manufacturer is found
        }
        // Method to retrieve the maximum Manufacturer ID from the database
        public int GetMaxManufacturerID()
        {
            // IFNULL turns the NULL from an empty table into 0, and any error is written to the
            // console and also yields 0, so both cases return the same value.
            int maxId = 0; // Default to 0 if no records are found

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                // SQL query to get the maximum ManufactureId
                string query = "SELECT IFNULL(MAX(ManufactureId), 0) FROM Manufacturer";

                using (var command = new SQLiteCommand(query, connection))
                {
                    try
                    {
                        connection.Open();

                        // Execute the query and retrieve the maximum ManufactureId
                        object result = command.ExecuteScalar();

                        // Convert the result to int safely
                        if (result != null && int.TryParse(result.ToString(), out int parsedId))
                        {
                            maxId = parsedId;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxId; // Return the maximum ManufactureId or 0 if none found
        }

        public string GetSyncIdByManufactureId(int manufactureId)
        {
            // ExecuteScalar gives null when no row matches, so the empty string is returned. When
            // several rows share the ManufactureId, only the first row's SyncId comes back, and
            // errors are written to the console and also return the empty string.
            string syncId = string.Empty; // Default value if no match is found

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                // SQL query to fetch SyncId where ManufactureId matches
                string query = "SELECT SyncId FROM Manufacturer WHERE ManufactureId = @ManufactureId";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ManufactureId", manufactureId);

                    try
                    {
                        connection.Open();

                        // Execute the query and fetch the result
                        object result = command.ExecuteScalar();

                        // Check if the result is not null and cast it to string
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
