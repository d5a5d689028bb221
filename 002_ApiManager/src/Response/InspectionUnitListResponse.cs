using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response of an inspection unit list
    /// </summary>
    public class InspectionUnitListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the inspection unit list
        /// </summary>
        public List<InspectionUnitModel> InspectionUnitList { get; set; }
    }
}
