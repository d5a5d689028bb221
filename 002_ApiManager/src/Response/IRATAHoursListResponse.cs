using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for IRATA Hours list
    /// </summary>
    public class IRATAHoursListResponse : BaseListResponse
    {
        /// <summary>
        /// IRATA Hours List
        /// </summary>
        public List<IRATAHoursModel> InspIRATAExpList { get; set; }
    }
}
