using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the rescue access categories
    /// </summary>
    public class RACategoryListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the rescue access category list
        /// </summary>
        public List<RACategoryModel> RACategories { get; set; }
    }
}
