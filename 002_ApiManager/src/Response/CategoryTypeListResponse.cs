using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// This class defines the category type list
    /// </summary>
    public class CategoryTypeListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the category type list
        /// </summary>
        public List<CategoryTypeModel> CategoryTypMobileList { get; set; }
    }
}
