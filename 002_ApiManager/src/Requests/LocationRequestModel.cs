/*
 * Wraps a list of internal rig location entities so they can be sent together in one request.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    public class LocationRequestModel
    {
        public List<InternalRigLocationModel> InternalRigLocationList { get; set; }
    }
}
