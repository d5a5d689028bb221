/*
 * Keeps internal rig locations in the local InternalRigLocation table and exchanges them with the
 * web service. Local edits go through InsertUpdate, which stamps audit fields and sets IsUpdated
 * so the row is marked for upload. Fetch pulls a rig's list from the server, and BulkInsertUpdate
 * stores such lists. Sync posts a request and, for each accepted result, replaces the local id
 * with the server id in this table and in the location and ItemMaster rows that point at it.
 * Failures are logged and returned as a zero or negative count rather than thrown, except in Clear
 * and Delete.
 */
using ApiManager.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using Zentanor.CodeBlocks.SQLiteManager;
using LiftingGear_Windows.Models;
using ApiManager.Requests;

namespace LiftingGear_Windows.DAL
{
   public class InternalRigLocation
   {
      /// <summary>
      /// Table name passed to every SQLite helper call; the raw SQL in Sync spells out its table
      /// names itself.
      /// </summary>
      const string TABLE_NAME = "InternalRigLocation";

      /// <summary>
      /// Bulk insert/update list of locations
      /// </summary>
      /// <param name="list"></param>
      /// <returns></returns>
      public int BulkInsertUpdate(List<InternalRigLocationModel> list)
      {
         // Stays 0 if anything throws, because the exception is only logged.
         int success = 0;

         try
         {
            foreach (InternalRigLocationModel model in list)
            {
               // Rows without ModifiedBy are credited to the logged-in user, and rows without a
               // SyncId take their server Id as text, so a row with Id 15 and no SyncId is stored
               // with SyncId "15".
               model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
               model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
            }
            success = SQLite.BulkInsert(TABLE_NAME, list);
         }
         catch (Exception ex)
         {
            string error = ex.Message;
            CommonMethods.LogError(error, "InternalRigLocation.BulkInsertUpdate()");
         }

         return success;
      }

      /// <summary>
      /// Insert/update operation for a single item
      /// </summary>
      /// <param name="model"></param>
      /// <returns></returns>
      public int InsertUpdate(InternalRigLocationModel model)
      {
         int success = 0;

         try
         {
            model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
            model.ModifiedOn = DateTime.Now;
            model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
            // IsUpdated = 1 marks the row as changed locally; Sync sets it back to 0 once the
            // server accepts it.
            model.IsUpdated = 1;
            bool exist = SQLite.Exists(TABLE_NAME, model.LocalId);
                  // A positive LocalId means the row is already stored, so it is updated;
                  // otherwise it is inserted and the new local key is written back into the
                  // caller's model. The method returns 1 on success and 0 otherwise.
                  if (model.LocalId > 0)
                  {
                     var result = SQLite.Update(TABLE_NAME, model);
                     if (result != null) success++;
                  }
                  else
                  {
                     model.CreatedOn = DateTime.Now;
                     model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                     int refId = SQLite.Insert(TABLE_NAME, model);
                     model.LocalId = refId;
                     if (refId > 0)
                        success++;
                  }


         }
         catch (Exception ex)
         {
            string error = ex.Message;
            CommonMethods.LogError(error, "InternalRigLocation.InsertUpdate()");
         }
         return success;
      }



      /// <summary>
      /// This method will be used remove all the data from the table
      /// </summary>
      /// <returns></returns>
      public int Clear()
      {
         return SQLite.ClearTable(TABLE_NAME);
      }

      /// <summary>
      /// This method will delete record from the table for an Id
      /// </summary>
      /// <param name="id"></param>
      /// <returns></returns>
      public int Delete(int id)
      {
         // Matches on the server Id field, not on LocalId.
         int result = SQLite.Delete(new InternalRigLocationModel() { Id = id });
         return result;
      }



      /// <summary>
      /// This method will fetch the records from the table based on the passed condition
      /// </summary>
      /// <param name="model"></param>
      /// <returns></returns>
      public List<InternalRigLocationModel> Get(InternalRigLocationModel model = null)
      {
         List<InternalRigLocationModel> list = new List<InternalRigLocationModel>();
         try
         {
            // The optional model is handed to GetAll as the condition; on an exception the empty
            // list is returned.
            list = SQLite.GetAll<InternalRigLocationModel>(TABLE_NAME, model);
         }
         catch (Exception ex)
         {
            string error = ex.Message;
            CommonMethods.LogError(error, "InternalRigLocation.Get()");
         }
         return list;
      }

      public InternalRigLocationListResponse Fetch(int rigId)
      {
         int status = 1;
         // Starts with an empty list so callers get a usable object when the request throws or
         // Success is false.
         InternalRigLocationListResponse result = new InternalRigLocationListResponse()
         {
            InternalRigLocationList = new List<InternalRigLocationModel>()
         };
         try
         {
            Dictionary<string, object> parms = new Dictionary<string, object>();
            parms.Add("rigId", rigId);
            InternalRigLocationListResponse response = ApiHelper.Execute<InternalRigLocationListResponse>("api/locations/getAllInternalRigLocations", RestSharp.Method.GET, "", parms);

            if (response.Success)
            {
               result = response;
            }
         }
         catch (Exception ex)
         {
            string error = ex.Message;
            CommonMethods.LogError(error, "InternalRigLocation.Fetch()");
         }
         return result;
      }
      /// <summary>
      /// Returns the number of accepted results, or -1 if anything throws, even after some rows
      /// were already rewritten.
      /// </summary>
      public int Sync(LocationRequestModel request)
      {
         int success = 0;
         try
         {
            string json = JsonConvert.SerializeObject(request);
            List<SyncResult> results = ApiHelper.Execute<List<SyncResult>>("api/locations/saveLocations", RestSharp.Method.POST, json);
            foreach (SyncResult item in results)
            {
               // Rejected results are stored through Save so they remain in the error list.
               if (item.ErrorOccured)
                  item.Save();
               else
               {
                  success++;
                  var errors = new SyncResult().GetAll();

                  // Stored errors with the same entity name that match by either SyncId or
                  // EntityId are dropped, and the remaining list is saved back.
                  if (errors.Where(x => (x.SyncId == item.SyncId || x.EntityId == item.EntityId) && x.EntityName == item.EntityName).Count() > 0)
                  {
                     errors.RemoveAll(x => (x.SyncId == item.SyncId || x.EntityId == item.EntityId) && x.EntityName == item.EntityName);
                     new SyncResult().SaveAll(errors);
                  }
                  // For EntityId 42 and SyncId "7", the row with LocalId 7 becomes Id 42 with
                  // SyncId "42" and IsUpdated 0. The location rows and ItemMaster rows that hold 7
                  // as a local reference are then pointed at 42. LocalId itself is left unchanged,
                  // so all four updates can match on the same SyncId.
                  string query = "update InternalRigLocation set Id = @entityId, SyncId = @entityId, IsUpdated = 0 where LocalId = @syncId";
                  SQLiteHelper.ExecuteQuery(query, false, false, SyncParameters(item));

                  query = "update location set internalriglocationid = @entityId where localinternallocationid = @syncId";
                  SQLiteHelper.ExecuteQuery(query, false, false, SyncParameters(item));

                  string query1 = "UPDATE ItemMaster SET LocationId = @entityId WHERE LocationId = @syncId AND LocalLocationId = @syncId";
                  SQLiteHelper.ExecuteQuery(query1, false, false, SyncParameters(item));

                  SQLiteHelper.ExecuteQuery("UPDATE ItemMaster SET LocationId = @entityId WHERE LocalLocationId = @syncId", false, false, SyncParameters(item));

               }
            }
         }
         catch (Exception ex)
         {
            string error = ex.Message;
            CommonMethods.LogError(error, "InternalRigLocation.Sync()");
            success = -1;
         }
         return success;
      }

      /// <summary>
      /// A new parameter list is built for each query rather than shared between commands.
      /// </summary>
      private static List<SQLiteParameter> SyncParameters(SyncResult item)
      {
         return new List<SQLiteParameter>()
         {
            new SQLiteParameter("@entityId", item.EntityId),
            new SQLiteParameter("@syncId", item.SyncId)
         };
      }
   }
}
