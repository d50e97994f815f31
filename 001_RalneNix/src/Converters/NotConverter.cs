/*
 * Negates a bool binding, using the same rule in both directions: only a true value becomes false,
 * and anything else becomes true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalneNix.Converters
{
    /// <summary>
    /// Turns a bool binding around, both ways.
    /// </summary>
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value counts as false, so it converts to true.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
