/*
 * Holds one UTI item name with an IsActive bool, which defaults to false when unset, along with
 * audit and sync fields.
 */
using System;

namespace ApiManager.Requests
{
    public class UTIItemsRequestModel
    {
        public int UTIItemId { get; set; }
        public string ItemName { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
