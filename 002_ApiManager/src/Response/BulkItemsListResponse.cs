using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for bulk items list
    /// </summary>
    public class BulkItemsListResponse : BaseListResponse
    {
        /// <summary>
        /// Inspection Items List
        /// </summary>
        public List<BulkItemResponse> InspectionItems { get; set; }
    }
}
