using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the section
    /// </summary>
    public class SectionListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the section list
        /// </summary>
        public List<SectionModel> SectionDatalist { get; set; }
    }
}
