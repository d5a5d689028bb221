using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the rig list
    /// </summary>
    public class RigsListResponse : BaseListResponse
    {
        /// <summary>
        /// Rig List
        /// </summary>
        public List<RigModel> Rigs { get; set; }
    }
}
