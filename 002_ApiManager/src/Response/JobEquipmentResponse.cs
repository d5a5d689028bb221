using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the job equipment
    /// </summary>
    public class JobEquipmentResponse : BaseListResponse
    {
        /// <summary>
        /// Gets or sets the job equipment Model
        /// </summary>
        public List<JobEquipementModel> JobEquipmentsList { get; set; }
    }
}
