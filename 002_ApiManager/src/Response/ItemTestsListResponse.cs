using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response of an item tests
    /// </summary>
    public class ItemTestsListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the item tests list
        /// </summary>
        public List<ItemTestsModel> ItemTestsList { get; set; }
    }
}
