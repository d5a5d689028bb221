/*
 * Holds one RA equipment type record that points at its category through the non-nullable
 * RACategoryId, which is 0 when unset. Otherwise it has the same fields as RACategoryRequestModel.
 */
using System;

namespace ApiManager.Requests
{
    public class RAEquipTypeRequestModel
    {
        public int RAEquipTypeId { get; set; }
        public string Name { get; set; }
        public int RACategoryId { get; set; }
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
