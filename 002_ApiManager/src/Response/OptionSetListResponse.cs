using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the option set list response
    /// </summary>
    public class OptionSetListResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the option set list
        /// </summary>
        public List<DORVERIX.Entities.OptionSet> OptionSetList { get; set; }
    }
}
