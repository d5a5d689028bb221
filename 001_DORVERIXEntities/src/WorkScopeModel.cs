/*
 * Work-scope row tracking estimated, spent and remaining days for a task and their totals, with a
 * completion percentage worked out from spent and remaining days. Changing any progress field or
 * WorkScope marks IsModified. DaysOnTask and DaysRemaining also raise PropertyChanged for
 * PctCompleted, so listeners re-read the computed value. The local ids and IsModified stay out of
 * JSON, while the ids, counters and the computed PctCompleted are serialized.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class WorkScopeModel : BaseModel
    {
        private int _localWorkScopeId;
        private int _localdailyMeetingId;
        private int _workScopeId;
        private int? _dailyMeetingId;
        private int _jobNo;
        private string _workScope;
        private decimal? _estDaysOnTask;
        private decimal? _totalEstDaysOnTask;
        private decimal? _daysOnTask;
        private decimal? _totalDaysOnTask;
        private decimal? _daysRemaining;
        private decimal? _totalDaysRemaining;
        private decimal? _pctCompleted;
        private decimal? _totalPCTCompleted;
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private int _isUpdated;
        private int _isDeleted;
        private string _syncId;
        private bool _isModified;

        [JsonIgnore]
        public int LocalWorkScopeId { get => _localWorkScopeId; set => SetProperty(ref _localWorkScopeId, value); }
        [JsonIgnore]
        public int LocalDailyMeetingId { get => _localdailyMeetingId; set => SetProperty(ref _localdailyMeetingId, value); }
        /// <summary>
        /// WorkScopeId and the nullable DailyMeetingId are serialized, unlike the two local ids
        /// above.
        /// </summary>
        public int WorkScopeId { get => _workScopeId; set => SetProperty(ref _workScopeId, value); }
        public int? DailyMeetingId { get => _dailyMeetingId; set => SetProperty(ref _dailyMeetingId, value); }
        public int JobNo { get => _jobNo; set => SetProperty(ref _jobNo, value); }
        public string WorkScope
        {
            get => _workScope;
            set
            {
                if (SetProperty(ref _workScope, value))
                    IsModified = true;
            }
        }
        public decimal? EstDaysOnTask
        {
            get => _estDaysOnTask;
            set
            {
                if (SetProperty(ref _estDaysOnTask, value))
                    IsModified = true;
            }
        }
        /// <summary>
        /// Totals are stored as given; nothing here sums the per-task values into them.
        /// </summary>
        public decimal? TotalEstDaysOnTask
        {
            get => _totalEstDaysOnTask;
            set
            {
                if (SetProperty(ref _totalEstDaysOnTask, value))
                    IsModified = true;
            }
        }
        public decimal? DaysOnTask
        {
            get => _daysOnTask;
            set
            {
                if (SetProperty(ref _daysOnTask, value))
                    IsModified = true;
                // PctCompleted is computed from this value, so it is announced here. The call sits
                // outside the if, so it fires even when SetProperty reports no change.
                RaisePropertyChanged("PctCompleted");
            }
        }
        public decimal? TotalDaysOnTask
        {
            get => _totalDaysOnTask;
            set
            {
                if (SetProperty(ref _totalDaysOnTask, value))
                    IsModified = true;
            }
        }
        public decimal? DaysRemaining
        {
            get => _daysRemaining;
            set
            {
                if (SetProperty(ref _daysRemaining, value))
                    IsModified = true;
                RaisePropertyChanged("PctCompleted");
            }
        }
        public decimal? TotalDaysRemaining
        {
            get => _totalDaysRemaining;
            set
            {
                if (SetProperty(ref _totalDaysRemaining, value))
                    IsModified = true;
            }
        }
        /// <summary>
        /// The getter ignores _pctCompleted and computes the result from DaysOnTask and
        /// DaysRemaining. A value assigned through the setter lands in _pctCompleted and can mark
        /// IsModified, but reads never return it.
        /// </summary>
        public decimal? PctCompleted
        {
            // Returns null if either input is null, 0 when they sum to zero, and otherwise
            // DaysOnTask / sum * 100 rounded to two places. For example, 3 spent and 5 remaining
            // gives 37.5, and 1 and 2 gives 33.33.
            get => (DaysOnTask == null || DaysRemaining == null) ? (decimal?)null : (DaysOnTask + DaysRemaining) == 0 ? 0 : Math.Round(DaysOnTask.Value / (DaysOnTask + DaysRemaining).Value * 100, 2);
            set
            {
                if (SetProperty(ref _pctCompleted, value))
                    IsModified = true;
            }
        }
        /// <summary>
        /// Stored as given, unlike PctCompleted; it is not computed from the total day fields.
        /// </summary>
        public decimal? TotalPctCompleted
        {
            get => _totalPCTCompleted;
            set
            {
                if (SetProperty(ref _totalPCTCompleted, value))
                    IsModified = true;
            }
        }
        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public int IsUpdated { get => _isUpdated; set => SetProperty(ref _isUpdated, value); }
        public int IsDeleted { get => _isDeleted; set => SetProperty(ref _isDeleted, value); }
        public string SyncId { get => _syncId; set => SetProperty(ref _syncId, value); }
        /// <summary>
        /// Nothing in this class resets it to false.
        /// </summary>
        [JsonIgnore]
        public bool IsModified { get => _isModified; set => SetProperty(ref _isModified, value); }
    }
}
