/*
 * Converts a bound value into visibility: null shows the element, and any other value hides it
 * with Hidden, so it still keeps its layout space; converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LiftingGear_Windows.UserControls.CustomControls
{
    public class InverseNullVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
