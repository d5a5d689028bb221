using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the the response of an uti items list
    /// </summary>
    public class UTIItemsListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the uti items list
        /// </summary>
        public List<UTIItemsModel> ItemsList { get; set; }
    }
}
