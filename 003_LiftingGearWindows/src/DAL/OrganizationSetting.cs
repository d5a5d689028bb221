/*
 * Stores the organization settings received from the web service in the local OrganizationSetting
 * table and reads them back. Fetch calls the settings endpoint, and BulkInsertUpdate prepares each
 * row, including downloading its logo image, before one bulk write. The remaining methods edit,
 * clear or query the table locally, logging errors instead of throwing them.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.CodeBlocks.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class OrganizationSetting
    {
        const string TABLE_NAME = "OrganizationSetting";

        #region Syncing...

        /// <summary>
        /// Update organization settings table
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public int BulkInsertUpdate(List<OrganizationSettingModel> list)
        {
            int cnt = 0;
            try
            {
                // Blank organization names are stored as "". Each row with a logo URL has its
                // image fetched through CommonMethods.DownloadLogoImage before the insert, so this
                // loop makes one download per such row, and all downloads finish before any row is
                // written.
                foreach (OrganizationSettingModel obj in list)
                {
                    if (string.IsNullOrWhiteSpace(obj.Organization))
                        obj.Organization = "";
                    if (!string.IsNullOrWhiteSpace(obj.OrganiztionLogo1URL))
                    {
                        obj.OrgLogoImageBinary = CommonMethods.DownloadLogoImage(obj.OrganiztionLogo1URL);

                    }
                }

                cnt = SQLite.BulkInsert<OrganizationSettingModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "OrganizationSetting.BulkInsertUpdate()");
            }
            return cnt;
        }

        public int InsertUpdate(OrganizationSettingModel model)
        {
            int cnt = 0;
            try
            {

                bool dataExists = SQLite.Exists(TABLE_NAME, model.OrganizationId);

                // The local Id alone chooses between update and insert. A new row's Id comes back
                // from the insert and is written onto the model; the method returns 1 on success
                // and 0 otherwise or on an exception.
                if (model.Id > 0)
                {
                    object result = SQLite.Update<OrganizationSettingModel>(TABLE_NAME, model);
                    if (result != null) cnt++;
                }
                else
                {
                    model.Id = SQLite.Insert<OrganizationSettingModel>(TABLE_NAME, model, true);
                    cnt = model.Id > 0 ? cnt + 1 : cnt;
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "OrganizationSetting.InsertUpdate()");
            }
            return cnt;
        }
        #endregion
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// The argument is placed in OrganizationId, not in the local Id.
        /// </summary>
        public int Delete(int id)
        {
            var model = new OrganizationSettingModel() { OrganizationId = id };
            int cnt = SQLite.Delete(model);
            return cnt;
        }

        public List<OrganizationSettingModel> Get(OrganizationSettingModel model = null)
        {
            try
            {
                List<OrganizationSettingModel> list = new List<OrganizationSettingModel>();
                // Returns null rather than an empty list when the read throws.
                list = SQLite.GetAll<OrganizationSettingModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, "OrganizationSetting.Get()");
                return null;
            }
        }

        public ApiManager.Response.OrganizationSettingsResponse Fetch()
        {
            // The empty settings list is returned when the call fails, the reply is unsuccessful
            // or an exception is thrown; the GET request carries no parameters.
            ApiManager.Response.OrganizationSettingsResponse orgRes = new ApiManager.Response.OrganizationSettingsResponse() { OrganizationSettings = new List<DORVERIX.Entities.OrganizationSettingModel>() };
            try
            {
                var result = ApiHelper.Execute<ApiManager.Response.OrganizationSettingsResponse>("api/OrganizationSettings/GetOrganizationSetting", Method.GET, "");
                if (result.Success)
                {
                    orgRes = result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "OrganizationSetting.Fetch()");
            }
            return orgRes;
        }
    }
}
