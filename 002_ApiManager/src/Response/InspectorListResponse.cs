using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the inspector list
    /// </summary>
    public class InspectorListResponse : BaseListResponse
    {
        /// <summary>
        /// List of inspectors
        /// </summary>
        public List<InspectorModel> inspectorList { get; set; }
   }
}
