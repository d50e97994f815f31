/*
 * Builds a row template that shows a title and value pair side by side, with a bold title on the
 * left and the value on the right, bound by property name to each Fields item.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using RalneNix.Helpers;
using RalneNix.Models.Benefits;
using RalneNix.Models.Eligibility;
using RalneNix.Models.Faceplate;
using RalneNix.Services.Faceplate;
using RalneNix.ViewModels.Eligibility;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using RalneNix.AppShell.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Benefits
{
    public partial class BenefitsDetailPage : BaseMemberShellPage
    {
        /// <summary>
        /// Returns a DataTemplate whose factory runs once per displayed item, so each row gets its
        /// own grid and labels rather than sharing instances.
        /// </summary>
        private static DataTemplate CreateFieldRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 10,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // Star widths split the leftover width 40:60; for a 300-unit row, minus 10
                // spacing, that gives 116 and 174.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });

                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                // The binding uses only the property name, so it resolves against each row's
                // BindingContext.
                titleLabel.SetBinding(Label.TextProperty, nameof(Fields.Title));
                Grid.SetColumn(titleLabel, 0);
                grid.Children.Add(titleLabel);

                var valueLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                // Both labels center vertically, so a wrapped value stays aligned with its title.
                valueLabel.SetBinding(Label.TextProperty, nameof(Fields.Value));
                Grid.SetColumn(valueLabel, 1);
                grid.Children.Add(valueLabel);

                return grid;
            });
        }
    }
}
