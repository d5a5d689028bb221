/*
 * A corrective-action status lookup record. It has no JSON attributes, so every property,
 * including CreatedBy and ModifiedBy, is serialised under its own name.
 */
using System;

namespace DORVERIX.Entities
{
    public class CorrectiveActionStatusModel : BaseModel
    {
        private int _id;
        private string _name;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        /// <summary>
        /// Non-nullable timestamps, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get => _createdon; set => SetProperty(ref _createdon, value); }
        public DateTime ModifiedOn { get => _modifiedon; set => SetProperty(ref _modifiedon, value); }
        public string CreatedBy { get => _createdby; set => SetProperty(ref _createdby, value); }
        public string ModifiedBy { get => _modifiedby; set => SetProperty(ref _modifiedby, value); }
    }
}
