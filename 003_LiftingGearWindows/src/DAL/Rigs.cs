/*
 * Keeps the local Rigs SQLite table in step with rig records and pulls the rig list from the
 * server API. Before anything is written, bulk and single saves fill in the audit fields
 * (modified/created by and on) and a sync id, using the login user or the clock, and then hand the
 * models to the shared SQLite helper. Single saves choose update or insert by whether the rig id
 * already exists. Reads, clears and deletes go straight to the helper, and Fetch falls back to an
 * empty rig list when the API call fails or throws.
 */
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
using System.Windows.Controls;

namespace LiftingGear_Windows.DAL
{
    public class Rigs
    {
        /// <summary>
        /// Table name passed to the SQLite helper by every method here except Delete, which passes
        /// only a model.
        /// </summary>
        private const string TABLE_NAME = "Rigs";


        /// <summary>
        /// Returns 0 for a null or empty list without touching the database. Null entries are
        /// skipped while the fields are filled, but they stay in the list handed to BulkInsert.
        /// </summary>
        public int BulkInsertUpdate(List<RigModel> list)
        {
            int result = 0;

            if (list == null || list.Count == 0)
                return 0;

            // A blank or whitespace login id becomes "system", so ModifiedBy and CreatedBy are
            // never left blank on this path.
            string currentUser = string.IsNullOrWhiteSpace(GetLoginParameter.UserId)
                ? "system"
                : GetLoginParameter.UserId;

            foreach (var rig in list)
            {
                if (rig == null) continue;

                // Normalize non-nullable strings
                rig.RigName = rig.RigName ?? string.Empty;
                rig.RigLocation = rig.RigLocation ?? string.Empty;

                // ---- MANDATORY FIELDS (avoid NOT NULL violation) ----
                rig.ModifiedBy = string.IsNullOrWhiteSpace(rig.ModifiedBy)
                    ? currentUser
                    : rig.ModifiedBy;

                // default(DateTime), which is DateTime.MinValue, marks a timestamp that was never
                // set; only those are replaced with the local clock.
                if (rig.ModifiedOn == default(DateTime))
                {
                    rig.ModifiedOn = DateTime.Now;
                }

                // ---- SYNC ----
                rig.SyncId = rig.SyncId != null
                    ? rig.SyncId
                    : rig.RigID.ToString();

                // ---- OPTIONAL BUT SAFE ----
                if (rig.CreatedOn == default(DateTime))
                {
                    // The sync id above falls back to RigID only when it is null, e.g. RigID 7
                    // gives "7"; an empty string is kept as it is.
                    rig.CreatedOn = DateTime.Now;
                }

                rig.CreatedBy = string.IsNullOrWhiteSpace(rig.CreatedBy)
                    ? currentUser
                    : rig.CreatedBy;
            }

            result = Zentanor.CodeBlocks.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);
            return result;

        }

        /// <summary>
        /// Assigns an id when RigID is 0 and fills the audit and sync fields, then updates or
        /// inserts. Returns 1 after a non-null update result, otherwise the value Insert returns.
        /// </summary>
        public int InsertUpdate(RigModel model)
        {
            int result = 0;

            if(model.RigID == 0)
            {
                // Next id is the table maximum plus one, e.g. 41 gives 42, so the Exists check
                // that follows normally takes the insert branch.
                model.RigID = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetMaxID(TABLE_NAME) + 1;
            }

            // Unlike BulkInsertUpdate, only a null ModifiedBy is replaced, and there is no
            // "system" fallback.
            model.ModifiedBy = model.ModifiedBy == null ? Models.GetLoginParameter.UserId : model.ModifiedBy;

            if (model.ModifiedOn == default(DateTime))
            {
                model.ModifiedOn = DateTime.Now;
            }

            model.SyncId = model.SyncId == null ? model.RigID.ToString() : model.SyncId;

            bool exists = Zentanor.CodeBlocks.SQLiteManager.SQLite.Exists(TABLE_NAME, model.RigID);
            if (exists)
            {
                var updatedResult = Zentanor.CodeBlocks.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                if (updatedResult != null) result = result + 1;
            }
            else
            {
                // Created fields are filled only on the insert path; an update sends whatever
                // CreatedOn and CreatedBy the caller supplied.
                if (model.CreatedOn == default(DateTime))
                {
                    model.CreatedOn = DateTime.Now;
                }
                model.CreatedBy = model.CreatedBy == null ? Models.GetLoginParameter.UserId : model.CreatedBy;
                result += Zentanor.CodeBlocks.SQLiteManager.SQLite.Insert(TABLE_NAME, model);
            }

            return result;
        }

        public int Clear()
        {
            return Zentanor.CodeBlocks.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = Zentanor.CodeBlocks.SQLiteManager.SQLite.Delete(new RigModel() { RigID = id });
            return result;
        }

        /// <summary>
        /// Any exception is logged and null is returned, so callers must handle null as well as an
        /// empty list.
        /// </summary>
        public List<RigModel> Get(RigModel model = null)
        {
            try
            {
                var results = new List<RigModel>();
                results = Zentanor.CodeBlocks.SQLiteManager.SQLite.GetAll<RigModel>(TABLE_NAME, model);
                return results;
            }
            catch(Exception ex)
            {
                string content = ex.Message;
                CommonMethods.LogError(content, "Rigs.Get(model)");
                return null;
            }
        }
        /// <summary>
        /// The result replaces the empty default only when Success is true; a failure, or an
        /// exception that is logged, leaves Rigs as an empty list.
        /// </summary>
        public RigsListResponse Fetch(string userId ,int pagenumber = 1, int maxrecords = 10, int rigsId = 0)
        {
            RigsListResponse response = new RigsListResponse { Rigs = new List<RigModel>() };
            DataSet dt = new DataSet();
            try
            {
                var parameters = new Dictionary<string, object> { { "userId", userId }, { "maxrecords", maxrecords } };
                var result = ApiHelper.Execute<RigsListResponse>("api/rigs/getRigs", RestSharp.Method.GET, "", parameters);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Rigs.Fetch(userId)");
            }

           
            return response;

        }
    }
}
