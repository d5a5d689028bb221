/*
 * Holds one helicopter type record. Its size, weight and capacity values are strings, and the
 * creator and modifier fields carry Json.NET names ending in Id.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class HelicopterTypeRequestModel
    {
        public int HelicopterId { get; set; }
        public string TypeName { get; set; }
        public string HDValue { get; set; }
        public string HD33 { get; set; }
        public string HD12 { get; set; }
        public string HD05 { get; set; }
        public string MinimumTValue { get; set; }
        public string RotorDiam { get; set; }
        public string MaxWeight { get; set; }
        public string PaxCapacity { get; set; }
        public string SyncId { get; set; }

        /// <summary>
        /// This is serialized as CreatedById, and ModifiedBy as ModifiedById, so JSON that uses the
        /// bare property names would not fill them.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
