/*
 * Keeps the local Section table in step with the server. Fetch downloads the sections without
 * paging parameters, BulkInsertUpdate fills in missing audit fields and writes them in one batch,
 * and InsertUpdate records a single local change with IsUpdated set. Delete is a soft delete built
 * on InsertUpdate, so deleted rows stay in the table and count as unsynced. Count reports either
 * all rows or only those with no SyncId or with IsUpdated set.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Sections
    {
        const string TABLE_NAME = "Section";
        /// <summary>
        /// Null audit fields are filled with the current user and time, and a null SyncId with the
        /// Section Id as text, e.g. Id 7 gives "7". Values already present are kept.
        /// </summary>
        public int BulkInsertUpdate(List<SectionModel> list)
        {
            int id = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null) item.ModifiedOn = DateTime.Now;
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    if (item.CreatedOn == null) item.CreatedOn = DateTime.Now;
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                id = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Section.BulkInsertUpdate()", false);
            }
            return id;
        }
        /// <summary>
        /// ModifiedOn is always reset and IsUpdated is set to 1. Id above zero updates the row;
        /// zero or less inserts it and writes the new key back into model.Id. The result is 1 on
        /// success and 0 on failure or after a logged exception.
        /// </summary>
        public int InsertUpdate(SectionModel model)
        {
            int id = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var op = SQLite.Update(TABLE_NAME, model);
                    if (op != null) id++;
                }
                else
                {
                    // Creation stamps are set only on the insert path.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<SectionModel>(TABLE_NAME, model, true);
                    id = model.Id > 0 ? id + 1 : id;
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Section.InsertUpdate()", false);
            }
            return id;
        }
        public int Clear()
        {
            var count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }
        /// <summary>
        /// Setting IsDeleted to 1 and saving through InsertUpdate keeps the row, marks it IsUpdated
        /// and returns InsertUpdate's 1 or 0. With Id 0 the insert branch runs instead.
        /// </summary>
        public int Delete(SectionModel model)
        {
            model.IsDeleted = 1;
            var id = InsertUpdate(model);
            return id;
        }

        /// <summary>
        /// Returns an empty list, not null, when the read throws.
        /// </summary>
        public List<SectionModel> Get(SectionModel model = null)
        {
            var List = new List<SectionModel>();
            try
            {
                List = SQLite.GetAll<SectionModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Section.Get()", false);
            }
            return List;
        }
        /// <summary>
        /// With unSync true, only rows with no SyncId or with ISUPDATED = 1 are counted, which
        /// includes rows edited or soft-deleted through InsertUpdate. Returns 0 when the query
        /// yields null or throws.
        /// </summary>
        public int Count(bool unSync)
        {
            var id = 0;
            try
            {
                var query = "SELECT COUNT(*) FROM Section";
                if (unSync) query = "SELECT COUNT(*) FROM Section WHERE SyncId IS NULL OR ISUPDATED = 1";
                var Count = SQLite.RunQuery(query, true);
                if (Count != null) id = Convert.ToInt32(Count);
                
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Section.Get()", false);
            }
            return id;
        }

        /// <summary>
        /// No paging parameters are sent. If the call throws or Success is false, SectionDatalist
        /// stays the empty list built here.
        /// </summary>
        public SectionListResponse Fetch()
        {
            var id = 1;
            var res = new SectionListResponse { SectionDatalist = new List<SectionModel>() };
            try
            {
                var param = new Dictionary<string, object>();
                var response = ApiHelper.Execute<SectionListResponse>("api/Section/GetAllSection", RestSharp.Method.GET, "", param);
                if (response.Success)
                {
                    res = response;
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
                CommonMethods.LogError(err, "Section.Fetch()", false);
            }
            return res;
        }
    }
}
