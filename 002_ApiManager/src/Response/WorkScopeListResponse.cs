using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the work scope list
    /// </summary>
    public class WorkScopeListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the daily work scope list
        /// </summary>
        public List<WorkScopeModel> DailyWorkScopeList { get; set; }
    }
}
