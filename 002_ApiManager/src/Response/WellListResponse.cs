using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    /// <summary>
    /// This class defines the well list response
    /// </summary>
    public class WellListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the well list
        /// </summary>
        public List<WellModel> WellList { get; set; }
    }
}
