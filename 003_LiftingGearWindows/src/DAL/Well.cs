/*
 * Keeps the local Well table: writes fill audit fields and a SyncId as the inspection DAL does,
 * Get filters through the SQLite helper, and Fetch pulls a rig's wells from the server. Nothing
 * here posts wells back; InsertUpdate only flags the row IsUpdated.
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
using System.Data.SQLite;
using System.Windows;
using Zentanor.CodeBlocks;

namespace LiftingGear_Windows.DAL
{
    public class Well
    {
        #region Locals

        private const string TABLE_NAME = "Well";
        #endregion

        #region Insert / Update / Remove

        /// <summary>
        /// Fills only missing audit values, so wells that already carry them keep them, then saves
        /// the list in one BulkInsert; returns 0 if anything throws.
        /// </summary>
        public int BulkInsertUpdate(List<WellModel> list)
        {
            int result = 0;
            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy.ToString() : GetLoginParameter.UserId;
                    // ModifiedOn and CreatedOn default to the local current time when missing.
                    if (model.ModifiedOn == null) model.ModifiedOn = DateTime.Now;
                    if (model.SyncId == null) model.SyncId = model.Id.ToString();
                    if (model.CreatedOn == null) model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy.ToString() : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert<WellModel>(TABLE_NAME, list);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "Well.BulkInsertUpdate()"); }
            return result;
        }

        /// <summary>
        /// ModifiedOn is always refreshed and IsUpdated set. A positive Id updates the row;
        /// anything else inserts it with creation fields and stores the returned id on model.Id.
        /// Returns 1 on success, 0 otherwise.
        /// </summary>
        public int InsertUpdate(WellModel model)
        {
            int rowsaffected = 0;
            try
            {
                model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy.ToString() : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // Set before the insert, so a new well with Id 0 gets SyncId "0".
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var updated = SQLite.Update<WellModel>(TABLE_NAME, model);
                    if (updated != null) rowsaffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy.ToString() : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<WellModel>(TABLE_NAME, model, true);
                    rowsaffected = model.Id > 0 ? rowsaffected + 1 : rowsaffected;
                }

            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "Well.InsertUpdate()"); }
            return rowsaffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            var rowsaffected = SQLite.Delete(new WellModel { Id = id }, "");
            return rowsaffected;
        }
        #endregion

        #region Gets
        /// <summary>
        /// The model is the GetAll filter; an error gives an empty list.
        /// </summary>
        public List<WellModel> Get(WellModel model = null)
        {
            List<WellModel> list = new List<WellModel>();
            try
            {
                list = SQLite.GetAll<WellModel>(TABLE_NAME, model);
            }
            catch (Exception ex) { string mesg = ex.Message; CommonMethods.LogError(mesg, "Well.Get()"); }
            return list;
        }
        #endregion

        #region Fetch

        /// <summary>
        /// Sends rigId and maxrecords, 10000 by default, as GET parameters. The server's response
        /// is returned only when Success is set; otherwise, or if the call throws, the caller gets
        /// an empty, non-null WellList, and the exception is not logged.
        /// </summary>
        public WellListResponse Fetch(int rigId, int pagenumber = 1, int maxrecords = 10000)
        {
            int result = 1;
            var response = new WellListResponse { WellList = new List<WellModel>() };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("rigId", rigId);
                parameters.Add("maxrecords", maxrecords);
                var res = ApiHelper.Execute<WellListResponse>("api/Well/getwellForMobile", Method.GET, "", parameters);
                if (res.Success)
                {
                    response = res;
                }
            }
            catch (Exception ex) { string mesg = ex.Message; }
            return response;
        }
        #endregion
    }
}
