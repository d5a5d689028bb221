/*
 * Keeps inspection prompts in the local SQLite table Item_Inspection_Prompt and fetches them from
 * the server. Fetch requests one page from api/InspectionPrompt/GetAllInspectionPrompt and returns
 * request models whose PromptOptionsList feeds the option table. BulkInsertUpdate copies those
 * request models into stored prompt models and fills missing audit fields and SyncId. It inserts
 * the prompts first, then hands every collected option to
 * InspectionPromptOptions.BulkInsertUpdate. InsertUpdate, Delete, Get and Count follow the option
 * table's local pattern: Delete is a soft delete through InsertUpdate, and Count(true) counts rows
 * with a null SyncId or IsUpdated 1.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionPrompts
    {
        private const string TABLE_NAME = "Item_Inspection_Prompt";

        /// <summary>
        /// Returns only the prompt insert count from SQLite.BulkInsert, because the option insert
        /// result is not added and an option failure is logged inside that class. A null list or a
        /// copy that throws gives 0, and nothing is stored.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionPromptRequestModel> list)
        {
            var ret = 0;
            try
            {
                var newList = new List<DORVERIX.Entities.InspectionPromptModel>();
                var optionlist = new List<DORVERIX.Entities.InspectionPromptOptionModel>();
                foreach (var item in list)
                {
                    // CopyTo builds the stored prompt from the request item, while the nested
                    // options are read from the request item rather than from the copy.
                    var newItem = CommonMethods.CopyTo<InspectionPromptModel>(item);
                    if(item.PromptOptionsList != null && item.PromptOptionsList.Count > 0)
                    {
                        // Options from every prompt go into one list so that a single bulk insert
                        // covers them, and prompts with a null or empty list add nothing.
                        optionlist.AddRange(item.PromptOptionsList);
                    }

                    newItem.ModifiedBy = newItem.ModifiedBy != null ? newItem.ModifiedBy : GetLoginParameter.UserId;
                    if (newItem.ModifiedOn == default(DateTime))
                    {

                        newItem.ModifiedOn = DateTime.Now;
                    }
                    newItem.SyncId = newItem.SyncId != null ? newItem.SyncId : newItem.Id.ToString();
                    if (newItem.CreatedOn == default(DateTime))
                    {

                        newItem.CreatedOn = DateTime.Now;
                    }
                    newItem.CreatedBy = newItem.CreatedBy != null ? newItem.CreatedBy : GetLoginParameter.UserId;

                    newList.Add(newItem);
                }

                // Prompts are inserted before their options, so if this call throws, the catch
                // also skips the option insert.
                ret = SQLite.BulkInsert(TABLE_NAME, newList);

                new DAL.InspectionPromptOptions().BulkInsertUpdate(optionlist);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Inspection_Prompt.BulkInsertUpdate()");
            }

            return ret;
        }

        public int InsertUpdate(DORVERIX.Entities.InspectionPromptModel model)
        {
            var ret = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                var isExist = SQLite.Exists(TABLE_NAME, model.Id);
                // Any Id > 0 takes the update path whether or not that row is stored, and only an
                // Id of 0 or below inserts.
                if (model.Id > 0)
                {
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        ret++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // The returned Id is written back to the model, and 1 is reported only when
                    // that Id is positive.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);

                    ret = model.Id > 0 ? ret + 1 : ret;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Inspection_Prompt.InsertUpdate()");
            }

            return ret;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(DORVERIX.Entities.InspectionPromptModel model)
        {
            // The row stays in the table flagged IsDeleted 1, and InsertUpdate also sets IsUpdated
            // 1 on it.
            model.IsDeleted = 1;
            int ret = InsertUpdate(model);
            return ret;
        }

        public List<DORVERIX.Entities.InspectionPromptModel> Get(DORVERIX.Entities.InspectionPromptModel model = null)
        {
            List<DORVERIX.Entities.InspectionPromptModel> list = new List<DORVERIX.Entities.InspectionPromptModel>();

            try
            {
                list = SQLite.GetAll<DORVERIX.Entities.InspectionPromptModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Inspection_Prompt.Get()");
            }
            return list;
        }

        public int Count(bool unSync)
        {
            var ret = 0;
            try
            {
                var query = "SELECT COUNT(*) FROM Item_Inspection_Prompt";
                if (unSync)
                    query = $"SELECT COUNT(*) FROM Item_Inspection_Prompt WHERE SyncId IS NULL OR ISUPDATED = 1";
                var obj = SQLite.RunQuery(query);
                if (obj != null)
                    ret = Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Inspection_Prompt.Get()");
            }
            return ret;
        }

        /// <summary>
        /// Requests one page, sending pageNumber and maxRecords (10000 by default). Only a response
        /// with Success set replaces the empty-list response built first. A failed call, or an
        /// exception (which is logged), still returns an object with an empty InspectionPromptList.
        /// </summary>
        public InspectionPromptListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            int totalcount = 1;
            var retObj = new InspectionPromptListResponse()
            {
                InspectionPromptList = new List<InspectionPromptRequestModel>()
            };

            try
            {
                var data = new Dictionary<string, object>();
                data.Add("pageNumber", pagenumber);
                data.Add("maxRecords", maxrecords);

                var ret = ApiHelper.Execute<InspectionPromptListResponse>("api/InspectionPrompt/GetAllInspectionPrompt", Method.GET, "", data);

                if (ret.Success)
                {
                    retObj = ret;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Inspection_Prompt.Fetch()");
            }
            return retObj;
        }
    }
}
