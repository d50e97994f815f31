/*
 * Supplies the item template for the list of two-factor types, showing each
 * TwoFactorConfiguration's TypeName in a padded horizontal row, plus a converter that turns a
 * configuration state into a true or false flag.
 */
using System;

using RalneNix.Models;
using RalneNix.Properties;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    public partial class TwoFactorSetupPage : PageBase
    {
        private static DataTemplate CreateTwoFactorTypeTemplate()
        {
            // The factory runs once per displayed item, so each row gets its own label and layout.
            return new DataTemplate(() =>
            {
                var typeNameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5, 0)
                };
                typeNameLabel.SetBinding(Label.TextProperty, nameof(TwoFactorConfiguration.TypeName));

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10)
                };
                layout.Children.Add(typeNameLabel);
                return layout;
            });
        }
    }

    public class TwoFactorConfigurationStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both value and parameter must be boxed ConfigurationStateType values or the casts
            // throw; the result is true only when they match.
            return (ConfigurationStateType)value == (ConfigurationStateType)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
