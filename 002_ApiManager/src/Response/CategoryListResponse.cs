using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// This class defines the category response which contains list of categories
    /// </summary>
    public class CategoryListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the category list
        /// </summary>
        public List<CategoryModel> CategoryList { get; set; }
    }
}
