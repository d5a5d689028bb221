using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Represents the response class for the tests list
    /// </summary>
    public class TestsPerformedListResponse : BaseListResponse
    {
        /// <summary>
        /// Tests List
        /// </summary>
        public List<TestsPerformedModel> TestsList { get; set; }
    }
}
