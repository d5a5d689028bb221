using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the standard types lists
    /// </summary>
    public class StandardTypesListResponse : BaseListResponse
    {
        /// <summary>
        /// List of standard types
        /// </summary>
        public List<StandardTypeModel> StandardTypes { get; set; }

        /// <summary>
        /// List of deleted records Ids.
        /// </summary>
        public List<int> DeletedRecordsId { get; set; }
    }
}
