using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the jobs list
    /// </summary>
    public class JobsListResponse : BaseListResponse
    {
        /// <summary>
        /// Gets or sets the jobs list
        /// </summary>
        public List<JobModel> Jobs { get; set; }
    }
}
