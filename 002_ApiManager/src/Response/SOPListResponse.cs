using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the SOP list
    /// </summary>
    public class SOPListResponse : BaseListResponse
    {
        /// <summary>
        /// list of SOP
        /// </summary>
        public List<SOPModel> sopList { get; set; }
    }
}
