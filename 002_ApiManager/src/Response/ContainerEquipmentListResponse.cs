using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for container equipment list
    /// </summary>
    public class ContainerEquipmentListResponse : BaseListResponse
    {
        /// <summary>
        /// Container Equipment List
        /// </summary>
        public List<ContainerEquipmentModel> ContainerEquipmentList { get; set; }
    }
}
