using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalneNix.Converters
{
    /// <summary>
    /// True when a count limit (an accumulator's CountRequired) is set and above zero, so the row
    /// shows counts instead of amounts.
    /// </summary>
    public class LimitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && System.Convert.ToDecimal(value, CultureInfo.InvariantCulture) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
