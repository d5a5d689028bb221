using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the manufacturer list
    /// </summary>
    public class ManufacturerListResponse : BaseListResponse
    {
        /// <summary>
        /// Manufacturer List
        /// </summary>
        public List<ManufacturerModel> ManufactureList { get; set; }
    }
}
