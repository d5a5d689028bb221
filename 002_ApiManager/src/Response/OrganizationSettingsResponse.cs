/*
 * Carries organization settings in a public field pre-set to an empty list.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class OrganizationSettingsResponse : BaseListResponse
    {
        public List<OrganizationSettingModel> OrganizationSettings = new List<OrganizationSettingModel>();

    }
}
