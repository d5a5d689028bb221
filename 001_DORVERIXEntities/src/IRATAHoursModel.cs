/*
 * Holds one inspector hours record for binding and JSON exchange. Hours are split into rope, other
 * and training hours, alongside permit, date, audit and sync fields. Each property stores through
 * the inherited SetProperty. The hour, working-hours, permit, details and IH_Date setters also set
 * IsModified when SetProperty returns true; the key, audit and sync setters do not. The hour
 * setters then raise notices for the totals, which are recomputed on every read rather than
 * stored.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class IRATAHoursModel : BaseModel
    {
        private int _localIrataExpId;
        private int _irataExpId;
        private int _inspectorId;
        private string _inspectorName;
        /// <summary>
        /// Hour fields may be null. The totals count null as 0, so an unset field adds nothing
        /// instead of making a total null.
        /// </summary>
        private decimal? _osRopeHrs;
        private decimal? _osOtherHrs;
        private decimal? _ofRopeHrs;
        private decimal? _ofOtherHrs;
        private decimal? _trainingHrs;
        /// <summary>
        /// Working hours are free text and take no part in any total.
        /// </summary>
        private string _workingHrs;
        private string _permitNo;
        private string _details;
        private DateTime? _ih_Date;
        private DateTime _createdOn;
        private DateTime? _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private int _isUpdated;
        private int _isDeleted;
        private string _syncId;

        [JsonIgnore] // Internal local identifiers should not be serialized to JSON
        public int LocalIRATAExpId
        {
            get => _localIrataExpId;
            set => SetProperty(ref _localIrataExpId, value);
        }

        public int IRATAExpId
        {
            get => _irataExpId;
            set => SetProperty(ref _irataExpId, value);
        }

        public int InspectorId
        {
            get => _inspectorId;
            set => SetProperty(ref _inspectorId, value);
        }

        public string InspectorName
        {
            get => _inspectorName;
            set => SetProperty(ref _inspectorName, value);
        }

        /// <summary>
        /// Marks the record modified only on a real change, but raises the total notices on every
        /// assignment, even when the same value is written again.
        /// </summary>
        public decimal? OS_RopeHrs
        {
            get => _osRopeHrs;
            set
            {
                if (SetProperty(ref _osRopeHrs, value))
                    IsModified = true;
                // Two notices are needed because this field feeds both TotalHrs and TotalRopeHrs;
                // dropping either would leave a bound total showing a stale sum.
                RaisePropertyChanged(nameof(TotalHrs));
                RaisePropertyChanged(nameof(TotalRopeHrs));
            }
        }

        public decimal? OS_OtherHrs
        {
            get => _osOtherHrs;
            set
            {
                if (SetProperty(ref _osOtherHrs, value))
                    IsModified = true;
                RaisePropertyChanged(nameof(TotalHrs));
                RaisePropertyChanged(nameof(TotalOtherHrs));
            }
        }

        public decimal? OF_RopeHrs
        {
            get => _ofRopeHrs;
            set
            {
                if (SetProperty(ref _ofRopeHrs, value))
                    IsModified = true;
                RaisePropertyChanged(nameof(TotalHrs));
                RaisePropertyChanged(nameof(TotalRopeHrs));
            }
        }

        public decimal? OF_OtherHrs
        {
            get => _ofOtherHrs;
            set
            {
                if (SetProperty(ref _ofOtherHrs, value))
                    IsModified = true;
                RaisePropertyChanged(nameof(TotalHrs));
                RaisePropertyChanged(nameof(TotalOtherHrs));
            }
        }

        public decimal? TrainingHrs
        {
            get => _trainingHrs;
            set
            {
                if (SetProperty(ref _trainingHrs, value))
                    IsModified = true;
                // Training hours count only toward TotalHrs, so no subtotal is notified.
                RaisePropertyChanged(nameof(TotalHrs));
            }
        }

        public string WorkingHrs
        {
            get => _workingHrs;
            set
            {
                if (SetProperty(ref _workingHrs, value))
                    IsModified = true;
            }
        }

        public string PermitNo
        {
            get => _permitNo;
            set
            {
                if (SetProperty(ref _permitNo, value))
                    IsModified = true;
            }
        }

        public string Details
        {
            get => _details;
            set
            {
                if (SetProperty(ref _details, value))
                    IsModified = true;
            }
        }

        public DateTime? IH_Date
        {
            get => _ih_Date;
            set
            {
                if (SetProperty(ref _ih_Date, value))
                    IsModified = true;
            }
        }

        /// <summary>
        /// Setters from here on store without touching IsModified, so assigning audit, flag or sync
        /// values does not make the record count as modified.
        /// </summary>
        public DateTime CreatedOn
        {
            get => _createdOn;
            set => SetProperty(ref _createdOn, value);
        }

        public DateTime? ModifiedOn
        {
            get => _modifiedOn;
            set => SetProperty(ref _modifiedOn, value);
        }

        public string CreatedBy
        {
            get => _createdBy;
            set => SetProperty(ref _createdBy, value);
        }

        public string ModifiedBy
        {
            get => _modifiedBy;
            set => SetProperty(ref _modifiedBy, value);
        }

        public int IsUpdated
        {
            get => _isUpdated;
            set => SetProperty(ref _isUpdated, value);
        }

        public int IsDeleted
        {
            get => _isDeleted;
            set => SetProperty(ref _isDeleted, value);
        }

        public string SyncId
        {
            get => _syncId;
            set => SetProperty(ref _syncId, value);
        }

        // --- Computed Properties ---
        // Aggregates individual hour bounds natively into Entity object

        public decimal TotalRopeHrs => (OS_RopeHrs ?? 0) + (OF_RopeHrs ?? 0);

        /// <summary>
        /// Null parts count as 0: OS_OtherHrs 1.5 with OF_OtherHrs null gives 1.5. These
        /// getter-only totals are not ignored, so Newtonsoft writes them to JSON but has nothing to
        /// set when reading.
        /// </summary>
        public decimal TotalOtherHrs => (OS_OtherHrs ?? 0) + (OF_OtherHrs ?? 0);

        /// <summary>
        /// Equals TotalRopeHrs + TotalOtherHrs + TrainingHrs. For example, rope 2 and 0.5, other 1
        /// and null, and training 3 give 6.5.
        /// </summary>
        public decimal TotalHrs => (OS_RopeHrs ?? 0)
                                 + (OF_RopeHrs ?? 0)
                                 + (OS_OtherHrs ?? 0)
                                 + (OF_OtherHrs ?? 0)
                                 + (TrainingHrs ?? 0);

        /// <summary>
        /// Kept out of JSON, yet deserializing still calls the tracked setters, so an object read
        /// from JSON may come out already marked modified. Nothing in this class sets it back to
        /// false.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get => _isModified;
            set => SetProperty(ref _isModified, value);
        }
        private bool _isModified;
    }
}
