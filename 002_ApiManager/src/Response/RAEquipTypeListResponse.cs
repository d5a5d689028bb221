using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the rescue equip type
    /// </summary>
    public class RAEquipTypeListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the rescue access equip type list
        /// </summary>
        public List<RAEquipTypeModel> RAEquipTypes { get; set; }
    }
}
