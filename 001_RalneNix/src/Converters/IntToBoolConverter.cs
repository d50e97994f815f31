using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalneNix.Converters
{
    /// <summary>
    /// A number to a visibility or switch state: anything but 0 is true. Back, true gives 1 and
    /// false 0.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int number && number != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? 1 : 0;
        }
    }
}
