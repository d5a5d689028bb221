using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for pipe inspection tool list
    /// </summary>
    public class PipeInspectionToolListResponse : BaseListResponse
    {
        /// <summary>
        /// Gets or sets the collection of tool inspection
        /// </summary>
        public List<PipeInspectionToolModel> PipeInspectionToolList { get; set; }
    }
}
