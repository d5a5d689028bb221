/*
 * Gives view models a change-notifying setter that writes a backing field and raises
 * PropertyChanged only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace LiftingGear_Windows.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public Type VMType { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // Default equality decides, so setting null over null or an equal value returns false
            // without notifying.
            if (!EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }
            return false;
        }
    }
}
