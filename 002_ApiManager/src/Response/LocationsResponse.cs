using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// This class defines the location response
    /// </summary>
    public class LocationsResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the location list
        /// </summary>
        public List<LocationModel> LocationList { get; set; }
    }
}
