using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for Pipe Details List
    /// </summary>
    public class PipeDetailListResponse : BaseListResponse
    {
        /// <summary>
        /// Pipe Details List
        /// </summary>
        public List<PipeDetailModel> PipeDetailsList { get; set; }
    }
}
