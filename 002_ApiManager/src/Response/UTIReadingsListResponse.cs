using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the the response of an uti readings list
    /// </summary>
    public class UTIReadingsListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the uti readings list
        /// </summary>
        public List<UTIReadingsModel> UTIReadingList { get; set; }
    }
}
