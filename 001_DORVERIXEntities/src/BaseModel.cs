/*
 * The shared base for the entity models. It supplies INotifyPropertyChanged and four sync
 * bookkeeping properties. Subclasses route their setters through SetProperty, which compares the
 * old and new values, stores the new one, raises PropertyChanged and reports whether anything
 * changed. Synced, IsUpdated and IsDeleted are left out of JSON, while SyncId is serialised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DORVERIX.Entities
{
    public class BaseModel : INotifyPropertyChanged
    {
        private bool _synced;
        private string _syncId;
        /// <summary>
        /// IsUpdated and IsDeleted are held as int values rather than bool.
        /// </summary>
        private int _isUpdated;
        private int _isDeleted;

        [Newtonsoft.Json.JsonIgnore]
        public bool Synced { get => _synced; set => SetProperty(ref _synced, value); }

        public string SyncId { get => _syncId; set => SetProperty(ref _syncId, value); }

        [Newtonsoft.Json.JsonIgnore]
        public int IsUpdated { get => _isUpdated; set => SetProperty(ref _isUpdated, value); }

        [Newtonsoft.Json.JsonIgnore]
        public int IsDeleted { get => _isDeleted; set => SetProperty(ref _isDeleted, value); }

        // Implement INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        // Combined SetProperty returns true if the value actually changed
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Uses the default equality comparer for T, so strings compare by content but arrays
            // compare by reference. For example, setting "A" over "A" returns false and raises
            // nothing.
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                // The event is raised after the field is written, so handlers that read the
                // property see the new value.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises PropertyChanged for any given name without touching a field, for values that
        /// SetProperty does not cover.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
