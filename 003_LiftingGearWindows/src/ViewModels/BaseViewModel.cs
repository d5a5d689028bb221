/*
 * Base for the view models: raises PropertyChanged so bindings refresh when a property gets a
 * different value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LiftingGear_Windows.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares the values with the type's default equality comparer. On a change it stores the
        /// new value, raises PropertyChanged with the name that CallerMemberName supplies, and
        /// returns true. Otherwise it returns false and raises no event.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the event without storing a value, for properties computed from other state.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void ExecuteSetCultureCommand(object obj)
        {
        }

      
    }
}
