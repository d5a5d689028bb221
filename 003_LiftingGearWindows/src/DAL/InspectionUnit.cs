/*
 * Keeps the local InspectionUnits table in step with the remote service. Fetch pulls a unit list
 * from the api, and BulkInsertUpdate stores it with SyncId defaulted to the server id. Local edits
 * go through InsertUpdate, which marks each row with IsUpdated = 1. Sync posts units to the api
 * and, for each accepted result, swaps the temporary id for the server's EntityId in both
 * InspectionUnits and ItemMaster. Most methods log exceptions and return zero or null instead of
 * throwing, so callers must check the return value.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Newtonsoft.Json;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionUnit
    {
        private const string TABLE_NAME = "InspectionUnits";

        public int BulkInsertUpdate(List<InspectionUnitModel> list)
        {
            int itemsAffected = 0;
            try
            {
                // Update SyncId if Null

                foreach (InspectionUnitModel item in list)
                {
                    // An existing SyncId is kept; otherwise the server id becomes the SyncId as
                    // text (InspectionUnitId 42 gives "42"), so later sync results can be matched
                    // by it.
                    item.SyncId = (item.SyncId != null ? item.SyncId : item.InspectionUnitId.ToString());
                }

                // If the insert throws, the count stays 0 and the error is only logged.
                itemsAffected += SQLite.BulkInsert<InspectionUnitModel>(TABLE_NAME, list);
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "InspectionUnits.BulkInsertUpdate()");
            }
            return itemsAffected;
        }

        public int InsertUpdate(InspectionUnitModel model)
        {
            int itemsAffected = 0;
            try
            {
                // Update SyncId if Null
                model.SyncId = (model.SyncId != null ? model.SyncId : model.InspectionUnitId.ToString());
                // Marks the row as locally changed on both the update and the insert path.
                model.IsUpdated = 1;

                bool isUpdate = SQLite.Exists(TABLE_NAME, model.InspectionUnitId);

                // The branch depends on the local Id, not on InspectionUnitId: Id 0 inserts and
                // stores the returned Id back on the model, while a positive Id updates.
                if (model.Id > 0)
                {
                    dynamic result = SQLite.Update<InspectionUnitModel>(TABLE_NAME, model);
                    if (result != null)
                        itemsAffected += 1;
                }
                else
                {
                    model.Id = SQLite.Insert<InspectionUnitModel>(TABLE_NAME, model, true);
                    // The count rises only when the insert returned a positive Id.
                    itemsAffected = (model.Id > 0 ? itemsAffected + 1 : itemsAffected);
                }
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "InspectionUnits.InsertUpdate()");
            }
            return itemsAffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Rows are matched by InspectionUnitId, so the argument is the server id, not the
            // local Id.
            int itemsAffected = SQLite.Delete(new InspectionUnitModel { InspectionUnitId = id });
            return itemsAffected;
        }

        public List<InspectionUnitModel> Get(InspectionUnitModel model = null)
        {
            try
            {
                List<InspectionUnitModel> list = new List<InspectionUnitModel>();
                // A null model is passed straight through as the filter.
                list = SQLite.GetAll<InspectionUnitModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "InspectionUnits.Get()");
                // Failure returns null rather than an empty list, so callers must handle both.
                return null;
            }
        }

        public List<InspectionUnitModel> GetUnsync()
        {
            try
            {
                List<InspectionUnitModel> list = new List<InspectionUnitModel>();
                list = SQLite.GetUnsync<InspectionUnitModel>(TABLE_NAME);
                return list;
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "InspectionUnits.GetUnsync()");
                // As with Get, failure returns null.
                return null;
            }
        }

        public InspectionUnitListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int unitId = 0, DateTime? lastSynced = null, string searchWord = "")
        {
            InspectionUnitListResponse response = new InspectionUnitListResponse();
            // Starts with an empty list, so a failed or unsuccessful call still hands back a
            // usable response.
            response.InspectionUnitList = new List<InspectionUnitModel>();

            if (lastSynced != null)
            {
                lastSynced = lastSynced.Value.AddDays(-1);
            }

            try
            {
                Dictionary<string, object> request = new Dictionary<string, object>();
                // Only maxrecords is sent as a query value.
                request.Add("maxrecords", maxRecords);

                InspectionUnitListResponse result = ApiHelper.Execute<InspectionUnitListResponse>("api/inspectionUnits/getAllInspectionUnits", Method.GET, parameters: request);
                // The api result replaces the default only when Success is true.
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "InspectionUnits.Fetch()");
            }
            return response;
        }

        public int Sync(List<InspectionUnitModel> list)
        {
            int itemsAffected = 0;
            try
            {
                foreach (InspectionUnitModel jobDivision in list)
                {
                    // A unit not yet saved on the server (InspectionUnitId 0 or below) sends its
                    // local Id as SyncId: Id 7 gives "7". A saved unit sends its server id. This
                    // overwrites any SyncId set earlier.
                    if (jobDivision.InspectionUnitId <= 0)
                        jobDivision.SyncId = jobDivision.Id.ToString();
                    else
                        jobDivision.SyncId = jobDivision.InspectionUnitId.ToString();
                }
                // The list is copied into request models, wrapped under the key
                // "InspectionUnitList", and serialized as the JSON body.
                List<InspectionUnitRequestModel> conv = CommonMethods.CopyToList<InspectionUnitRequestModel>(list);
                Dictionary<string, List<InspectionUnitRequestModel>> body = new Dictionary<string, List<InspectionUnitRequestModel>>();
                body.Add("InspectionUnitList", conv);
                var json = JsonConvert.SerializeObject(body);

                List<SyncResult> synResult = ApiHelper.Execute<List<SyncResult>>("api/inspectionUnits/saveInspectionUnit", Method.POST, json);
                foreach (SyncResult item in synResult)
                {
                    // A failed result is saved for later and is not counted.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        itemsAffected++;
                        var allSyncs = new SyncResult().GetAll();
                        // Keeps every stored result except those for the same entity with this
                        // SyncId, then writes the list back, so an earlier failure for this unit
                        // is cleared once it succeeds.
                        allSyncs = allSyncs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(allSyncs);

                        // Rows whose InspectionUnitId equals the SyncId take the server's
                        // EntityId.
                        SQLite.UpdateSyncResult(TABLE_NAME, "InspectionUnitId", item.EntityId, item.SyncId);
						
						// Items linked to the temporary id are repointed too: with SyncId "7" and
						// EntityId 1503, ItemMaster rows with InspectionUnitId 7 become 1503.
						// Without this step they would keep a dangling id.
						string sql = "UPDATE ItemMaster SET InspectionUnitId = @EntityId WHERE InspectionUnitId = @SyncId";
						List<SQLiteParameter> parameters = new List<SQLiteParameter>
						{
							new SQLiteParameter("@EntityId", item.EntityId),
							new SQLiteParameter("@SyncId", item.SyncId)
						};
						SQLiteHelper.ExecuteQuery(sql, false, true, parameters);
                    }
                }
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "InspectionUnits.Sync()");
                // Any exception resets the count to 0, even if some rows were already rewritten
                // locally.
                itemsAffected = 0;
            }
            return itemsAffected;
        }

        public bool CheckIfInspectionUnitExists(string unitSerialNumber)
        {
            // Both sides are lower-cased, so serial numbers match regardless of case.
            const string query = @"
        SELECT COUNT(1)
        FROM InspectionUnits
        WHERE LOWER(UnitSerialNumber) = @UnitSerialNumber
    ";

            using (SQLiteConnection connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    // A null serial number throws here, and this method does not catch it.
                    command.Parameters.AddWithValue("@UnitSerialNumber", unitSerialNumber.ToLower());

                    // Any positive count means at least one unit has that serial number.
                    bool exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
                    return exists;
                }
            }
        }
    }
}
