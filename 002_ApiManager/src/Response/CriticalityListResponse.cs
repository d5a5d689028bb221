using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for criticality list
    /// </summary>
    public class CriticalityListResponse : BaseListResponse
    {
        /// <summary>
        /// Criticality List
        /// </summary>
        public List<CriticalityModel> CriticalityList { get; set; }
    }
}
