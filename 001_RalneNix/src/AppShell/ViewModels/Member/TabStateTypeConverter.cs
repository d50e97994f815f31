/*
 * Binding converter that yields true when the bound TabStateType equals the converter parameter,
 * letting each tab show its selected state. Conversion back always throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalneNix.AppShell.ViewModels.Member
{
    public class TabStateTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (TabStateType)value == (TabStateType)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
