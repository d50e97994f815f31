using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace RalneNix.Converters
{
    /// <summary>
    /// True when the bound value holds something: not null, not a blank string, not an empty list.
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
                case IEnumerable items:
                    return items.GetEnumerator().MoveNext();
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
