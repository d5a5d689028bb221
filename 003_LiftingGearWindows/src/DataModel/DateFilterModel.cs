/*
 * Holds an optional from/to date range and tests date strings against it. Each change to a bound
 * also raises IsFilterActive, which is true when either bound is set.
 */
using LiftingGear_Windows.DataModel;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LiftingGear_Windows.DataModel
{
    public class DateFilterModel : INotifyPropertyChanged
    {
        private DateTime? _dateFrom;
        private DateTime? _dateTo;
        private bool _isFilterActive;

        public DateTime? DateFrom
        {
            get => _dateFrom;
            set
            {
                if (_dateFrom != value)
                {
                    _dateFrom = value;
                    OnPropertyChanged(nameof(DateFrom));
                    OnPropertyChanged(nameof(IsFilterActive));
                }
            }
        }

        public DateTime? DateTo
        {
            get => _dateTo;
            set
            {
                if (_dateTo != value)
                {
                    _dateTo = value;
                    OnPropertyChanged(nameof(DateTo));
                    OnPropertyChanged(nameof(IsFilterActive));
                }
            }
        }

        public bool IsFilterActive => _dateFrom.HasValue || _dateTo.HasValue;

        public void Clear()
        {
            DateFrom = null;
            DateTo = null;
        }

        /// <summary>
        /// Bounds are inclusive and compare calendar dates only. With From on day 5 and To on day
        /// 10, a value at 17:30 on day 10 passes and one on day 11 fails. A From later than To
        /// matches nothing.
        /// </summary>
        public bool Matches(string inspectDateString)
        {
            if (!IsFilterActive)
                return true; // No filter, show all

            // The literal text null counts as missing. Parsing follows the current culture, and an
            // unparseable string returns false instead of throwing.
            if (string.IsNullOrWhiteSpace(inspectDateString) || inspectDateString == "null")
                return false;

            if (!DateTime.TryParse(inspectDateString, out DateTime inspectDate))
                return false;

            DateTime datePart = inspectDate.Date;
            if (_dateFrom.HasValue && datePart < _dateFrom.Value.Date) return false;
            if (_dateTo.HasValue && datePart > _dateTo.Value.Date) return false;

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
