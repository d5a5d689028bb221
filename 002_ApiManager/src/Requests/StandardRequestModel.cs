/*
 * Describes an inspection standard, its standard type and its item type, with names carried next
 * to the ids, plus audit data.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class StandardRequestModel
    {

        public int StandardID { get; set; }
        public int Standardtypeid { get; set; }
        public string StandardTypeName { get; set; }
        public string Name { get; set; }
        public int ItemtypeID { get; set; }
        public string ItemTypeName { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SyncId { get; set; }
        /// <summary>
        /// The user fields travel under "CreatedById" and "ModifiedById", even though the
        /// properties are named CreatedBy and ModifiedBy.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy { get; set; }
        /// <summary>
        /// IsNew is ignored by JSON and stays local.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get; set; }
    }
}
