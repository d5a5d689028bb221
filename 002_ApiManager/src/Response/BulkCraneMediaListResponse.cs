using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for bulk crane lifting media
    /// </summary>
    public class BulkCraneMediaListResponse : BaseListResponse
    {       
        /// <summary>
        /// Crane lifting media list
        /// </summary>
        public List<CraneLiftingMediaModel> CraneLiftingMediaList { get; set; }
    }
}
