using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for inspection result option list
    /// </summary>
    public class InspectionResultOptionListResponse : BaseListResponse
    {
        /// <summary>
        /// Inspection Result Option List
        /// </summary>
        public List<InspectionResultOptionModel> InspectionPromptResultOptForMobileList { get; set; }
    }
}
