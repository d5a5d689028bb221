/*
 * Stores client records locally and downloads a user's clients from the web service.
 * BulkInsertUpdate repairs each downloaded ClientModel before one bulk write. InsertUpdate stamps
 * audit fields and chooses between update and insert by whether the ClientID already exists. Both
 * fall back to GetLoginParameter.UserId for the audit user. Errors are logged and become 0, null
 * or empty-list results instead of exceptions.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Clients
    {
        const string TABLE_NAME = "Clients";

        public int BulkInsertUpdate(List<ClientModel> list) 
        {
            int rowsAffected = 0;
            try
            {
                // A blank or whitespace login user id falls back to "system", so the bulk path
                // never leaves CreatedBy or ModifiedBy empty.
                string createdBy = string.IsNullOrWhiteSpace(GetLoginParameter.UserId) 
                    ? "system" 
                    : GetLoginParameter.UserId;

                foreach (ClientModel model in list)
                {
                    // Null entries are skipped here but stay in the list that is handed to
                    // BulkInsert.
                    if (model == null) continue;

                    // Repair nullable/garbage fields
                    model.ClientName = model.ClientName ?? string.Empty;
                    model.ModifiedBy = string.IsNullOrWhiteSpace(model.ModifiedBy) 
                        ? createdBy 
                        : model.ModifiedBy;

                    // An unset DateTime (the default, DateTime.MinValue) is replaced with the
                    // current time, while a real timestamp from the server is kept.
                    if (model.ModifiedOn == default)
                        model.ModifiedOn = DateTime.Now;

                    // The SyncId defaults to the server ClientID as text (ClientID 42 gives "42").
                    model.SyncId = model.SyncId != null ? model.SyncId : model.ClientID.ToString();

                    if (model.CreatedOn == default)
                        model.CreatedOn = DateTime.Now;

                    model.CreatedBy = string.IsNullOrWhiteSpace(model.CreatedBy)
                        ? createdBy
                        : model.CreatedBy;
                }
                
                rowsAffected = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "Clients.BulkInsertUpdate()"); }

            return rowsAffected;
        }

        public int InsertUpdate(ClientModel model)
        {
            int rowsAffected = 0;
            try
            {
                // Unlike the bulk path, an empty but non-null ModifiedBy is kept here. ModifiedOn
                // is always overwritten with the current time.
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;

                model.SyncId = model.SyncId != null ? model.SyncId : model.ClientID.ToString();

                // Existence is checked by ClientID, the server id. A known client is updated; an
                // unknown one gets creation stamps and is inserted.
                bool exists = SQLite.Exists(TABLE_NAME, model.ClientID);

                if (exists)
                {
                    object obj = SQLite.Update(TABLE_NAME, model);
                    rowsAffected = obj != null ? rowsAffected + 1 : rowsAffected;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // Insert returns the new local row id, which is stored in model.Id; any id
                    // above 0 counts as one affected row.
                    model.Id = SQLite.Insert<ManufacturerModel>(TABLE_NAME, model, true);
                    rowsAffected = model.Id > 0 ? rowsAffected + 1 : rowsAffected;
                }
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "Clients.InsertUpdate()"); }

            return rowsAffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Deletes by ClientID rather than by the local Id, and lets exceptions propagate to
            // the caller.
            int val = SQLite.Delete(new ClientModel() { ClientID = id }, "");
            return val;
        }

        public List<ClientModel> Get(ClientModel model = null)
        {
            try
            {
                List<ClientModel> list = new List<ClientModel>();
                
                // The optional model filters the rows; unlike the category types, rows come back
                // in whatever order GetAll returns them.
                list = SQLite.GetAll<ClientModel>(TABLE_NAME, model);

                return list;
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "Clients.Get()"); return null; }
        }

        public ClientsListResponse Fetch(string userId, int pageNumber = 1, int maxRecords = 10, int clientId = 0)
        {
             // Preset with an empty Clients list so that a failed call returns an empty result
             // instead of null.
             ClientsListResponse response = new ClientsListResponse() { Clients = new List<ClientModel>() };
            DataSet responseDataSet = new DataSet();
            
            try
            {
                Dictionary<string, object> parameter = new Dictionary<string, object>();
                // Only userId and maxRecords are sent as parameters. The server result is used
                // only when Success is true.
                parameter.Add("userId", userId);
                parameter.Add("maxRecords", maxRecords);

                ClientsListResponse result = ApiHelper.Execute<ClientsListResponse>("api/Clients/GetClients", Method.GET, "", parameter);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Clients.Fetch()");
            }

            return response;
        }
    }
}
