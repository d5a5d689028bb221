/*
 * Holds one RA category record as settable properties with no logic. ModifiedOn may be null, but
 * CreatedOn defaults to DateTime.MinValue and IsUpdated and IsDeleted default to 0 when unset.
 */
using System;

namespace ApiManager.Requests
{
   public class RACategoryRequestModel
    {
        public int RACategoryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string UserId { get; set; }       
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
