/*
 * Holds one test-performed record as bindable properties, each setter routed through BaseModel's
 * SetProperty.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Test performed on an item; same member set as TestsPerformedRequestModel.
    /// </summary>
    public class TestsPerformedModel : BaseModel
    {
        private int _testId;
        private string _testName;
        private string _createdBy;
        /// <summary>
        /// The audit dates are non-nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        private DateTime _createdOn;
        private string _modifiedBy;
        private DateTime _modifiedOn;

        public int TestId { get => _testId; set => SetProperty(ref _testId, value); }
        public string TestName { get => _testName; set => SetProperty(ref _testName, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
    }
}
