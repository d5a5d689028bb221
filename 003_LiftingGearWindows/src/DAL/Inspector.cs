/*
 * Stores inspectors in the local Inspector table, keyed by the local Id. Fetch loads inspectors
 * from the api. BulkInsertUpdate saves them after downloading each signature image from its url
 * into SingImageBinary, so signatures are available offline. InsertUpdate, Get, Delete and Clear
 * work on the same table.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;
using ApiManager.Requests;
using Newtonsoft.Json;
using LiftingGear_Windows.Models;
using RestSharp;

namespace LiftingGear_Windows.DAL
{
    public class Inspector
    {
        private const string TABLE_NAME = "Inspector";

        public int BulkInsertUpdate(List<InspectorModel> list)
        {
            int itemsAffected = 0;
            try
            {
                // Update SyncId if Null

                foreach (InspectorModel item in list)
                {
                    // An existing SyncId is kept; otherwise the local Id becomes the SyncId as
                    // text.
                    item.SyncId = (item.SyncId != null ? item.SyncId : item.Id.ToString());
                    // A null or whitespace url becomes "", so only a non-blank url triggers a
                    // download below.
                    if (string.IsNullOrWhiteSpace(item.SignatureUrl))
                        item.SignatureUrl = "";
                    if (!string.IsNullOrWhiteSpace(item.SignatureUrl))
                    {
                         // One download per inspector, all run before the single bulk insert. If
                         // any download throws, the catch skips the insert for the whole list.
                         item.SingImageBinary = CommonMethods.DownloadLogoImage(item.SignatureUrl);
                    }
                    
                }

                itemsAffected += SQLite.BulkInsert<InspectorModel>(TABLE_NAME, list);
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "Inspector.BulkInsertUpdate()");
            }
            return itemsAffected;
        }

        public int InsertUpdate(InspectorModel model)
        {
            int itemsAffected = 0;
            try
            {
                // Update SyncId if Null
                model.SyncId = (model.SyncId != null ? model.SyncId : model.Id.ToString());
                // Marks the row as locally changed before either write.
                model.IsUpdated = 1;

                bool isUpdate = SQLite.Exists(TABLE_NAME, model.Id);

                // A positive Id updates the row; otherwise the insert's returned Id is stored back
                // on the model.
                if (model.Id > 0)
                {
                    dynamic result = SQLite.Update<InspectorModel>(TABLE_NAME, model);
                    if (result != null)
                        itemsAffected += 1;
                }
                else
                {
                    model.Id = SQLite.Insert<InspectorModel>(TABLE_NAME, model, true);
                    // The count rises only when the insert returned a positive Id.
                    itemsAffected = (model.Id > 0 ? itemsAffected + 1 : itemsAffected);
                }
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "Inspector.InsertUpdate()");
            }
            return itemsAffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Matches by local Id, unlike InspectionUnit.Delete, which matches by the server id.
            int itemsAffected = SQLite.Delete(new InspectorModel { Id = id });
            return itemsAffected;
        }

        public List<InspectorModel> Get(InspectorModel model = null)
        {
            // On failure the empty list is returned, not null.
            List<InspectorModel> list = new List<InspectorModel>();
            try
            {
                list = SQLite.GetAll<InspectorModel>(TABLE_NAME, model);
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "Inspector.Get()");
            }
            return list;
        }

        public InspectorListResponse Fetch(int jobNo = 0, int pagenumber = 1, int maxrecords = 10000)
        {
            InspectorListResponse response = new InspectorListResponse();
            // The empty default list is returned when the call fails or Success is false.
            response.inspectorList = new List<InspectorModel>();
            try
            {
                Dictionary<string, object> request = new Dictionary<string, object>();
                request.Add("jobNo", jobNo);
                // jobNo and maxrecords go to the api as query values, with defaults 0 and 10000.
                request.Add("maxrecords", maxrecords);

                InspectorListResponse result = ApiHelper.Execute<InspectorListResponse>("api/Insepector/GetInspector", Method.GET, parameters: request);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception exception)
            {
                string exMessage = exception.Message;
                CommonMethods.LogError(exMessage, "Inspector.Fetch()");
            }
            return response;
        }
    }
}
