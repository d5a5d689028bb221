using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for item types lists
    /// </summary>
    public class ItemTypesListResponse : BaseListResponse
    {
        /// <summary>
        /// List of item types
        /// </summary>
        public List<ItemTypeModel> ItemTypes { get; set; }

        /// <summary>
        /// List of deleted records Ids.
        /// </summary>
        public List<int> DeletedRecordsId { get; set; }
    }
}
