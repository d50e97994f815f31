using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace RalneNix.Converters
{
    /// <summary>
    /// True when a value has something to show: not null, a string with visible text, a
    /// collection with items. Dates, amounts and other values count when they are set.
    /// </summary>
    public class IsNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    return !string.IsNullOrWhiteSpace(text);
                case ICollection collection:
                    return collection.Count > 0;
                default:
                    return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
