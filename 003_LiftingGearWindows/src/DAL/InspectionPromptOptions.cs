/*
 * Stores inspection prompt options in the local SQLite table InspectionPromptOption.
 * BulkInsertUpdate fills any missing audit fields and SyncId on each row, then runs one
 * BulkInsert. InsertUpdate stamps a single record, flags it IsUpdated and chooses between update
 * and insert. Delete only sets IsDeleted and goes through InsertUpdate, so deleted rows stay in
 * the table. Get and Count read rows back, and Count(true) counts rows with a null SyncId or
 * IsUpdated 1; most methods log failures through CommonMethods.LogError and return 0 or an empty
 * list, while Clear has no catch.
 */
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
    public class InspectionPromptOptions
    {
        public const string TABLE_NAME = "InspectionPromptOption";

        /// <summary>
        /// Values already on an item are kept and only blanks are filled, so imported rows keep
        /// their own audit data, and IsUpdated is left as given. Returns what SQLite.BulkInsert
        /// returns, or 0 when anything throws, including a null list.
        /// </summary>
        public int BulkInsertUpdate(List<DORVERIX.Entities.InspectionPromptOptionModel> list)
        {
            var ret = 0;
            try
            {
                foreach(var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    // default(DateTime) marks a date that was never set, and only then is local
                    // time stored.
                    if (item.ModifiedOn == default(DateTime))
                    {
                        item.ModifiedOn = DateTime.Now;
                    }
                    // A missing SyncId becomes the Id as text, so Id 42 gives "42".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    if (item.CreatedOn == default(DateTime))
                    {
                        item.CreatedOn = DateTime.Now;
                    }
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }

                ret = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch(Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionPromptOption.BulkInsertUpdate()");
            }

            return ret;
        }

        /// <summary>
        /// Id &gt; 0 of a stored row updates it. Otherwise the record is inserted and the new Id is written
        /// back to the model. Both paths set IsUpdated to 1, which Count(true) treats as awaiting
        /// sync. Returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(DORVERIX.Entities.InspectionPromptOptionModel model)
        {
            var ret = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // Unlike the bulk path, ModifiedOn is overwritten on every call.
                model.ModifiedOn = DateTime.Now;
                // For a new record with Id 0 this stores "0", which is not null, so only the
                // IsUpdated flag keeps it in Count(true).
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                var isExist = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0 && isExist)
                {
                    var result = SQLite.Update<InspectionPromptOptionModel>(TABLE_NAME, model);
                    if (result != null)
                        ret++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<InspectionPromptOptionModel>(TABLE_NAME, model, true);

                    ret = model.Id > 0 ? ret + 1 : ret;
                }
            }
            catch(Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionPromptOption.InsertUpdate()");
            }

            return ret;
        }

        /// <summary>
        /// There is no catch here, so errors from ClearTable reach the caller.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// This is a soft delete: InsertUpdate also flags the row IsUpdated and restamps
        /// ModifiedOn, and a model whose Id is not stored is inserted as a new deleted row.
        /// </summary>
        public int Delete(DORVERIX.Entities.InspectionPromptOptionModel model)
        {
            model.IsDeleted = 1;
            int ret = InsertUpdate(model);
            return ret;
        }

        public List<DORVERIX.Entities.InspectionPromptOptionModel> Get(DORVERIX.Entities.InspectionPromptOptionModel model = null)
        {
            List<DORVERIX.Entities.InspectionPromptOptionModel> list = new List<DORVERIX.Entities.InspectionPromptOptionModel>();

            try
            {
                // The filter model, null by default, is passed to GetAll unchanged, and on an
                // exception the empty list created above is returned.
                list = SQLite.GetAll<DORVERIX.Entities.InspectionPromptOptionModel>(TABLE_NAME, model);
            }
            catch(Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionPromptOption.Get()");
            }
            return list;
        }

        public int Count(bool unSync)
        {
            var ret = 0;
            try
            {
                var query = "SELECT COUNT(*) FROM InspectionPromptOption";
                if (unSync)
                    query = $"SELECT COUNT(*) FROM InspectionPromptOption WHERE SyncId IS NULL OR ISUPDATED = 1";
                var obj = SQLite.RunQuery(query);
                // A null result or an exception leaves the count at 0.
                if (obj != null)
                    ret = Convert.ToInt32(obj);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "InspectionPromptOption.Get()");
            }
            return ret;
        }

    }
}
