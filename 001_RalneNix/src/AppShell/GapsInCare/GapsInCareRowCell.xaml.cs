/*
 * Supplies a FlexLayout row for gaps in care, built from compiled XAML, and a one-way converter
 * that maps a gap status to a hex color string: red for overdue, green for complete, gray
 * otherwise.
 */
using System;
using System.Globalization;
using RalneNix.Properties;
using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.GapsInCare
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GapsInCareRowCell : FlexLayout
    {
        public GapsInCareRowCell()
        {
            InitializeComponent();
        }
    }
    
    public class  StatusCodeIconConverter:  IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var statusValue = value?.ToString();
            // Null, empty or whitespace-only input gets gray without reaching the switch.
            if (string.IsNullOrWhiteSpace(statusValue))
                return WarningColor;

            // Matches the original value rather than its string form, so a value of another type
            // than the status constants falls to the gray default.
            switch (value)
            {
                case GapInCare.GapStatuses.DueSoon:
                case GapInCare.GapStatuses.Needed:
                    return WarningColor;
                case GapInCare.GapStatuses.Overdue:
                    return ErrorColor;
                case GapInCare.GapStatuses.Complete:
                case GapInCare.GapStatuses.Completed:
                    return SuccessColor;
                default:
                    return WarningColor;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings work; a two-way binding throws here.
            throw new NotImplementedException("This is not an expected conversion");
        }

        private const string ErrorColor = "#E10B30";
        private const string WarningColor = "#666666";
        private const string SuccessColor = "#138568";
    }
}
