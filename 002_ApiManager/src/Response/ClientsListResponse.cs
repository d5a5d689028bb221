using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Response class for the the client list
    /// </summary>
    public class ClientsListResponse : BaseListResponse
    {
        /// <summary>
        /// Client List
        /// </summary>
        public List<ClientModel> Clients = new List<ClientModel>();
    }
}
