using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the standards list
    /// </summary>
    public class StandardsListResponse : BaseListResponse
    {
        /// <summary>
        /// List of Standards
        /// </summary>
        public List<StandardModel> Standards { get; set; }

        /// <summary>
        /// List of deleted records Ids
        /// </summary>
        public List<int> DeletedRecordsId { get; set; }
    }
}
