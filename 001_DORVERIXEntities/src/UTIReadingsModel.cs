/*
 * Holds up to four thickness readings for one item and derives from them the lowest gauged
 * thickness, the diminution against the minimum allowed thickness, and an Accepted or Wasted
 * remark. Changing any of the four readings or MinAllowedThickness marks IsModified and calls
 * Recalculate. Recalculate writes the derived values back through their own setters, so those mark
 * IsModified too but do not recalculate again. The local ids and IsModified are excluded from
 * JSON; the other ids and values are serialized.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace DORVERIX.Entities
{
    public class UTIReadingsModel : BaseModel
    {
        private int _localUTIReadingId;
        private int _localItemId;
        private int? _localUTIItemId;
        private int _utiReadingId;
        private int? _itemId;
        private int? _utiItemId;
        private decimal? _thicknessA;
        private decimal? _thicknessB;
        private decimal? _thicknessC;
        private decimal? _thicknessD;
        private decimal? _minAllowedThickness;
        private decimal? _minGaugedThickness;
        private decimal? _diminutionValue;
        private decimal? _diminutionPercent;
        private string _remarks;
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private string _syncId;
        private int _isUpdated;
        private int _isDeleted;
        private bool _isModified;

        [JsonIgnore]
        public int LocalUTIReadingId { get => _localUTIReadingId; set => SetProperty(ref _localUTIReadingId, value); }
        [JsonIgnore]
        public int LocalItemId { get => _localItemId; set => SetProperty(ref _localItemId, value); }
        [JsonIgnore]
        public int? LocalUTIItemId { get => _localUTIItemId; set => SetProperty(ref _localUTIItemId, value); }
        public int UTIReadingId { get => _utiReadingId; set => SetProperty(ref _utiReadingId, value); }
        public int? ItemId { get => _itemId; set => SetProperty(ref _itemId, value); }
        public int? UTIItemId { get => _utiItemId; set => SetProperty(ref _utiItemId, value); }

        /// <summary>
        /// Recalculate runs only when the value actually changes, so reassigning the same reading
        /// neither marks the row nor overwrites Remarks.
        /// </summary>
        public decimal? ThicknessA
        {
            get => _thicknessA;
            set
            {
                if (SetProperty(ref _thicknessA, value))
                {
                    IsModified = true;
                    Recalculate();
                }
            }
        }
        public decimal? ThicknessB
        {
            get => _thicknessB;
            set
            {
                if (SetProperty(ref _thicknessB, value))
                {
                    IsModified = true;
                    Recalculate();
                }
            }
        }
        public decimal? ThicknessC
        {
            get => _thicknessC;
            set
            {
                if (SetProperty(ref _thicknessC, value))
                {
                    IsModified = true;
                    Recalculate();
                }
            }
        }
        public decimal? ThicknessD
        {
            get => _thicknessD;
            set
            {
                if (SetProperty(ref _thicknessD, value))
                {
                    IsModified = true;
                    Recalculate();
                }
            }
        }
        public decimal? MinAllowedThickness
        {
            get => _minAllowedThickness;
            set
            {
                if (SetProperty(ref _minAllowedThickness, value))
                {
                    IsModified = true;
                    Recalculate();
                }
            }
        }

        /// <summary>
        /// Derived by Recalculate; a value set here directly holds only until the next reading or
        /// MinAllowedThickness change recalculates it.
        /// </summary>
        public decimal? MinGaugedThickness
        {
            get => _minGaugedThickness;
            set
            {
                if (SetProperty(ref _minGaugedThickness, value))
                    IsModified = true;
            }
        }
        public decimal? DiminutionValue
        {
            get => _diminutionValue;
            set
            {
                if (SetProperty(ref _diminutionValue, value))
                    IsModified = true;
            }
        }
        public decimal? DiminutionPercent
        {
            get => _diminutionPercent;
            set
            {
                if (SetProperty(ref _diminutionPercent, value))
                    IsModified = true;
            }
        }
        public string Remarks
        {
            get => _remarks;
            set
            {
                if (SetProperty(ref _remarks, value))
                    IsModified = true;
            }
        }

        /// <summary>
        /// Reads the backing fields rather than the properties. Passing false keeps Remarks
        /// untouched while still updating the numbers; the setters always use the default of true.
        /// </summary>
        public void Recalculate(bool updateRemarks = true)
        {
            // Null readings are dropped, so A = 10.5, B = null, C = 9.8, D = 10.1 gives [10.5,
            // 9.8, 10.1] and a minimum of 9.8.
            var thickness = new[] { _thicknessA, _thicknessB, _thicknessC, _thicknessD }
            .Where(v => v.HasValue)
            .Select(v => v.Value)
            .ToList();

            MinGaugedThickness = thickness.Any() ? thickness.Min() : (decimal?)null;

            // Diminution needs both a gauged minimum and an allowed minimum; if either is missing,
            // both results are cleared while Remarks keeps its last value.
            if (MinGaugedThickness.HasValue && _minAllowedThickness.HasValue)
            {
                DiminutionValue = MinGaugedThickness.Value - _minAllowedThickness.Value;
                // A zero allowed thickness yields a null percentage instead of dividing by zero.
                // With 9.8 gauged and 9.0 allowed, the value is 0.8 and the percentage is 0.8 /
                // 9.0 * 100 = 8.888..., rounded to 8.89 (decimal Math.Round rounds midpoints to
                // even).
                DiminutionPercent = _minAllowedThickness.Value == 0
                    ? (decimal?)null
                    : Math.Round((DiminutionValue.Value / _minAllowedThickness.Value) * 100, 2);

                // A remark of exactly NA is never replaced. Any other remark, including null,
                // becomes Accepted for a positive diminution and Wasted for zero or below, so 9.0
                // gauged against 9.0 allowed gives Wasted.
                if (updateRemarks && Remarks != "NA")
                    Remarks = DiminutionValue.Value > 0 ? "Accepted" : "Wasted";
            }
            else
            {
                DiminutionValue = null;
                DiminutionPercent = null;
            }
        }

        public DateTime CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value); }
        public DateTime ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value); }
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value); }
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value); }
        public string SyncId { get => _syncId; set => SetProperty(ref _syncId, value); }
        public int IsUpdated { get => _isUpdated; set => SetProperty(ref _isUpdated, value); }
        public int IsDeleted { get => _isDeleted; set => SetProperty(ref _isDeleted, value); }

        [JsonIgnore]
        public bool IsModified { get => _isModified; set => SetProperty(ref _isModified, value); }
    }
}
