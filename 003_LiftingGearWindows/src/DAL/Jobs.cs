/*
 * Holds jobs in a local SQLite table and exchanges them with the server. Fetch downloads active
 * jobs for a user, and BulkInsertUpdate stores them after filling audit fields and fetching
 * signature images. InsertUpdate saves one job, allocating a JobNo when none is set. Sync posts
 * each job's three equipment colour values; successful results clear matching pending SyncResult
 * entries and are recorded on the Job row by JobNo, while failed results are saved as SyncResult
 * records.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Jobs
    {
        const string TABLE_NAME = "Job";

        public int BulkInsertUpdate(List<JobModel> list)
        {
            int result = 0;
            // Null or empty input returns 0 without touching the table.
            if (list == null || list.Count == 0) return 0;
            // A blank login user id falls back to "system", which then fills any blank CreatedBy
            // or ModifiedBy.
            var loginUserId = string.IsNullOrWhiteSpace(GetLoginParameter.UserId) ? "system"
                          : GetLoginParameter.UserId;
            foreach (var item in list)
            {
                // Null entries are skipped here but remain in the list passed to BulkInsert.
                if (item == null) continue;

                item.ModifiedBy = string.IsNullOrWhiteSpace(item.ModifiedBy) ? loginUserId
                                  : item.ModifiedBy;

                if (item.ModifiedOn == default(DateTime))
                {
                    item.ModifiedOn = DateTime.Now;
                }

                // A missing SyncId falls back to JobNo as text, so JobNo 58 gives "58".
                item.SyncId = item.SyncId != null ? item.SyncId : item.JobNo.ToString();
                // A blank signature URL is normalised to an empty string, so the image step that
                // follows runs only for a non-blank URL. The stored URL field is then never null.
                if (string.IsNullOrWhiteSpace(item.ClientRepSignatureUrl)) item.ClientRepSignatureUrl = "";
                if (!string.IsNullOrWhiteSpace(item.ClientRepSignatureUrl))
                {
                    // DownloadLogoImage is called once per job and per signature URL, and its
                    // result is stored in the binary field.
                    item.SingImageBinary = CommonMethods.DownloadLogoImage(item.ClientRepSignatureUrl);
                }

                if (string.IsNullOrWhiteSpace(item.ManagerSignatureUrl)) item.ManagerSignatureUrl = "";
                if (!string.IsNullOrWhiteSpace(item.ManagerSignatureUrl))
                {
                    item.SingImageManagerBinary = CommonMethods.DownloadLogoImage(item.ManagerSignatureUrl);
                }

                if (item.CreatedOn == default(DateTime))
                {
                    item.CreatedOn = DateTime.Now;
                }

                item.CreatedBy = string.IsNullOrWhiteSpace(item.CreatedBy) ? loginUserId
                                   : item.CreatedBy;
            }

            result = SQLite.BulkInsert(TABLE_NAME, list);

            return result;

        }

        public int InsertUpdate(JobModel model)
        {
            int result = 0;

            // A JobNo of 0 marks a new local job, and it gets the value GetMaxID returns plus one.
            // For example, 57 gives 58.
            if (model.JobNo == 0)
            {
                model.JobNo = SQLite.GetMaxID(TABLE_NAME) + 1;
            }

            model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
            // Both null and DateTime.MinValue count as unset and are replaced with the current
            // time.
            if ((model.ModifiedOn == null) || (model.ModifiedOn == DateTime.MinValue))
            {
                model.ModifiedOn = DateTime.Now;
            }

            model.SyncId = model.SyncId != null ? model.SyncId : model.JobNo.ToString();

            // The JobNo decides between update and insert, and CreatedOn and CreatedBy are filled
            // only on the insert path.
            bool isAvailable = SQLite.Exists(TABLE_NAME, model.JobNo);
            if (isAvailable)
            {
                var updatedstatus = SQLite.Update(TABLE_NAME, model);
                if (updatedstatus != null) result++;
            }
            else
            {
                if ((model.CreatedOn == null) || (model.CreatedOn == DateTime.MinValue))
                {
                    model.CreatedOn = DateTime.Now;
                }

                model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                // The insert helper's return value is added to result as it stands, rather than
                // being checked for a positive id as in JobInspector.
                result += SQLite.Insert(TABLE_NAME, model, false);
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLite.Delete(new JobModel { JobNo = id });
            return result;
        }

        public List<JobModel> Get(JobModel model)
        {
            try
            {
                List<JobModel> result = new List<JobModel>();
                result = SQLite.GetAll<JobModel>(TABLE_NAME, model);
                return result;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Standard.Get(model)");
                // A failed read returns null, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Sends userId, pagenumber and maxrecords. The empty pre-built Jobs list is returned
        /// unless the response reports Success.
        /// </summary>
        public JobsListResponse Fetch(string userId, int pagenumber = 1, int maxrecords = 10000)
        {
            int currentPageNo = 1;
            JobsListResponse result = new JobsListResponse()
            {
                Jobs = new List<JobModel>()
            };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("userId", userId);
                parameters.Add("pagenumber", pagenumber);
                parameters.Add("maxrecords", maxrecords);
                JobsListResponse response1 = ApiHelper.Execute<JobsListResponse>("api/Jobs/getActiveJobs", RestSharp.Method.GET, parameters: parameters);
                if (response1.Success)
                {
                    result = response1;
                }
            }
            catch (Exception ex) { CommonMethods.LogError(ex.Message, "Jobs.Fetch"); }
            return result;
        }


        public int Sync(List<JobModel> list)
        {
            int result = 0;
            try
            {
                // Each job is reduced to JobNo and its three colour fields and wrapped under the
                // JobInfoList key. The JSON then looks like {"JobInfoList":[{"JobNo":5,...}]}.
                var infoObj = list.Select(x => { return new { x.JobNo, x.CertifiedEquipmentColor, x.QuarantinedEquipmentColor, x.RejectedEquipmentColor }; }).ToList();
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("JobInfoList", infoObj);
                var jsonData = JsonConvert.SerializeObject(parameters);

                var response = ApiHelper.Execute<List<SyncResult>>("api/jobs/updateJobColorCode", RestSharp.Method.POST, jsonData);

                // A null response throws here; the catch logs it and returns 0.
                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                    {
                        CommonMethods.LogError("Sync error for entity " + item.EntityName + ", SyncId " + item.SyncId, "Jobs.Sync");
                        // A failed result is saved as a SyncResult record and adds nothing to the
                        // count.
                        item.Save();
                        continue;
                    }
                    else
                    {
                        result++;
                        // For a success, all stored SyncResults are reloaded, entries with the
                        // same SyncId and EntityName are dropped, and the rest are saved back. The
                        // Job row whose JobNo equals EntityId then gets the sync update.
                        var allSyncResult = new SyncResult().GetAll();
                        allSyncResult = allSyncResult.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(allSyncResult);
                        SQLite.UpdateSyncResult(TABLE_NAME, "JobNo", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Jobs.Sync");
                // Any exception resets the count to 0, even if some items were already processed.
                result = 0;
            }

            return result;
        }
    }
}
