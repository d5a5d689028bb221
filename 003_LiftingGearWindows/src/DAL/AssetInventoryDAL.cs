/*
 * Keeps a local SQLite table of asset-inventory records in step with a web API. Fetch downloads
 * records, BulkInsertUpdate loads such a list into the table, InsertUpdate saves one local edit
 * stamped with the logged-in user, and Sync posts a list back and applies the per-record results
 * to the table and to the stored error log. SyncId is what ties a local row to a sync result: it
 * is filled from AssetInventoryId on bulk load and from the local Id on local insert or before
 * posting. Several methods log failures and return 0, null or an empty response instead of
 * throwing.
 */
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;

using DORVERIX.Entities;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class AssetInventoryDAL
    {
        private const string TABLE_NAME = "AssetInventory";

        /// <summary>
        /// Clear table data
        /// </summary>
        /// <returns></returns>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Insert bulk records
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>

        public int BulkInsertUpdate(List<AssetInventoryModel> list)
        {
            int iCount = 0;

            foreach (AssetInventoryModel model in list)
            {
                // A SyncId that is already set is kept; otherwise it is taken from
                // AssetInventoryId, so a record with AssetInventoryId 57 and no SyncId gets "57".
                model.SyncId = model.SyncId != null ? model.SyncId : model.AssetInventoryId.ToString();
            }

            // The result is whatever count BulkInsert reports; nothing here catches exceptions,
            // and a null list fails in the loop above.
            iCount = SQLite.BulkInsert(TABLE_NAME, list);

            return iCount;

        }

        /// <summary>
        /// Insert Update record
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertUpdate(AssetInventoryModel model)
        {
            int retVal = 0;
            try
            {
                // UserId is always replaced with the current login, while ModifiedBy is filled
                // only when null; ModifiedOn is text in the current culture's date format.
                model.UserId = GetLoginParameter.UserId;
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now.ToString();
                // Both the update and the insert path leave the row with IsUpdated set to 1.
                model.IsUpdated = 1;

                // An Id above 0 means the row already exists locally and is updated, counting 1
                // when Update returns non-null; 0 or less takes the insert path.
                if (model.Id > 0)
                {
                    var affectedRows = SQLite.Update(TABLE_NAME, model);
                    if (affectedRows != null)
                        retVal += 1;
                }
                else
                {
                    model.CreatedOn = DateTime.Now.ToString();
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    // A new local row starts with AssetInventoryId 0, and its creation fields are
                    // set only here.
                    model.AssetInventoryId = 0;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    if (model.Id > 0)
                    {
                        // SyncId needs the Id, which exists only after the insert, hence the
                        // second Update; if Insert returns 12, SyncId becomes "12". The method
                        // returns 1 once the insert succeeds.
                        model.SyncId = model.Id.ToString();
                        SQLite.Update(TABLE_NAME, model);
                        retVal = 1;
                    }

                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.InsertUpdate()");
            }
            return retVal;
        }

        /// <summary>
        /// Get list of AssetInventory filter by params
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<AssetInventoryModel> Get(AssetInventoryModel model = null)
        {
            try
            {
                List<AssetInventoryModel> result = new List<AssetInventoryModel>();
                // The model acts as the filter and may be null; rows come back sorted by
                // AssetInventoryId, so local rows still at 0 come first.
                result = SQLite.GetAll<AssetInventoryModel>(TABLE_NAME, model);
                return result.OrderBy(x => x.AssetInventoryId).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.Get()");
            }
            // Failure yields null, not an empty list, so callers must check for it.
            return null;
        }

        /// <summary>
        /// Get list of AssetInventory filter by params
        /// </summary>
        /// <param name="pagenumber"></param>
        /// <param name="maxrecords"></param>
        /// <returns></returns>
        public BulkAssetInventoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            // Callers get an empty, non-null list when the call throws or reports no success.
            BulkAssetInventoryListResponse response = new BulkAssetInventoryListResponse
            {
                AssetInventoryList = new List<AssetInventoryModel>()
            };
            try
            {
                Dictionary<string, object> _params = new Dictionary<string, object>();
                _params.Add("pagenumber", pagenumber);
                _params.Add("maxrecords", maxrecords);

                var apiResponse = ApiHelper.Execute<BulkAssetInventoryListResponse>($"api/AssetInventory/getAssetInventory?assetInventoryId=0&kitBoxId=0", Method.GET,"", _params);
                // A null apiResponse throws on Success and is caught, leaving the empty response.
                if (apiResponse.Success)
                {
                    response = apiResponse;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.Get()");
            }

            return response;
        }
        /// <summary>
        /// Sends the whole list in one request and returns the number of results without
        /// ErrorOccured; any exception returns 0, even after some rows have already been updated.
        /// </summary>
        public int Sync(List<AssetInventoryModel> list)
        {
            int retVal = 0;
            try
            {
                foreach (AssetInventoryModel r in list)
                {
                    // Each record must carry a SyncId so its result can be matched back, e.g. a
                    // row with Id 12 and no SyncId is sent as "12".
                    if (string.IsNullOrEmpty(r.SyncId))
                        r.SyncId = r.Id.ToString();
                    if (r.AssetInventoryId == 0)
                        r.AssetInventoryId = 0;
                }

                // Newtonsoft serializes this as an object with an AssetInventoryList array and a
                // UserId value.
                var payload = new { AssetInventoryList = list, UserId = GetLoginParameter.UserId };
                var postData = JsonConvert.SerializeObject(payload);
                var syncResults = ApiHelper.Execute<List<SyncResult>>("api/AssetInventory/SaveAssetInventory", Method.POST, postData);

                foreach (SyncResult item in syncResults)
                {
                    // Failed results are stored through Save, are not counted, and leave the local
                    // row as it was.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    // Drops the logged entries of the same entity with this item's SyncId, keeps
                    // all others, then saves that list back.
                    var errorLogs = new SyncResult().GetAll();
                    errorLogs = errorLogs.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                    new SyncResult().SaveAll(errorLogs);

                    // The result's EntityId and SyncId go to UpdateSyncResult along with the
                    // AssetInventoryId column name.
                    int affectedRows = SQLite.UpdateSyncResult(TABLE_NAME, "AssetInventoryId", item.EntityId, item.SyncId);
                    retVal++;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.Sync()");
                retVal = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Reads records from db based on id
        /// </summary>
        /// <param name="assetInventoryId"></param>
        /// <returns></returns>
        public AssetInventoryModel GetById(int assetInventoryId)
        {
            // The lookup is by AssetInventoryId, not by the local Id, and returns null when
            // nothing matches; an id of 0 returns the first new local row. Errors are not caught
            // here.
            return SQLite.GetAll<AssetInventoryModel>("", $"SELECT * FROM AssetInventory WHERE AssetInventoryId = {assetInventoryId}").FirstOrDefault();
        }

    }
}
