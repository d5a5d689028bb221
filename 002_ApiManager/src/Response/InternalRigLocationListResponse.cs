using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for internal rig locations list
    /// </summary>
    public class InternalRigLocationListResponse : BaseListResponse
    {
        /// <summary>
        /// Internal Rig Locations List
        /// </summary>
        public List<InternalRigLocationModel> InternalRigLocationList { get; set; }
    }
}
