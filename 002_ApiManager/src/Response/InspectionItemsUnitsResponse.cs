using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response of an inspection item units
    /// </summary>
    public class InspectionItemsUnitsResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the inspection item unit list
        /// </summary>
        public List<DORVERIX.Entities.InspectionItemsUnitsModel> InspItemUnitsList { get; set; }
    }
}
