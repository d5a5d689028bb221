using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the sub category list
    /// </summary>
    public class SubCategoryListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the sub category list
        /// </summary>
        public List<SubCategoryModel> SubCategoryList { get; set; }
    }
}
