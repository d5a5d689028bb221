using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for corrective action status list
    /// </summary>
    public class CorrectiveActionStatusListResponse : BaseListResponse
    {
        /// <summary>
        /// Corrective Action Status List
        /// </summary>
        public List<CorrectiveActionStatusModel> CorrectiveActionStatuses { get; set; }
    }
}
