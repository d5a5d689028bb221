using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the job inspector
    /// </summary>
    public class JobInspectorListResponse : BaseListResponse
    {
        /// <summary>
        /// Gets or sets the job inspector model
        /// </summary>
        public List<JobInspectorModel> JobInspectorList { get; set; }
    }
}
