using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the suspect area list
    /// </summary>
    public class SuspectAreaListResponse : BaseListResponse
    {
        /// <summary>
        /// list of suspect area
        /// </summary>
        public List<SuspectAreaModel> suspectAreaList { get; set; }
    }
}
