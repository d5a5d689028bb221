using System;

namespace ApiManager.Response
{
    /// <summary>
    /// This class defines the client response
    /// </summary>
    public class ClientResponse : BaseListResponse
    {
        /// <summary>
        /// Represents the client id
        /// </summary>
        public int ClientID { get; set; }

        /// <summary>
        /// Represents the client name
        /// </summary>
        public string ClientName { get; set; }

        /// <summary>
        /// Represents the client address
        /// </summary>
        public string ClientAddress { get; set; }

        /// <summary>
        /// Represents the client location
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Represents the created on
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Represents the modified on
        /// </summary>
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Represents the created by
        /// </summary>
        public string CreatedById { get; set; }

        /// <summary>
        /// Represents the modified by
        /// </summary>
        public string ModifiedById { get; set; }

        /// <summary>
        /// Represents the created by
        /// </summary>
        public string CreatedByName { get; set; }

        /// <summary>
        /// Represents the modified by
        /// </summary>
        public string ModifiedByName { get; set; }
    }
}
