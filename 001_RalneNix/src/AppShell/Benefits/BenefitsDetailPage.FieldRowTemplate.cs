/*
 * Builds the two-column title/value row used for personal and plan info fields; both factories
 * create the same row from a fresh DataTemplate. Each row's labels get their text from the Title
 * and Value of the object assigned as the row's BindingContext.
 */
namespace RalneNix.AppShell.Benefits
{
    using Xamarin.Forms;

    public partial class BenefitsDetailPage : BaseMemberShellPage
    {
        /// <summary>
        /// One personal info field (Title and Value) as a row.
        /// </summary>
        private static object CreatePersonalInfoFieldView() => CreateFieldRowTemplate().CreateContent();

        /// <summary>
        /// One plan info field (Title and Value) as a row.
        /// </summary>
        private static object CreatePlanInfoFieldView() => CreateFieldRowTemplate().CreateContent();

        private static DataTemplate CreateFieldRowTemplate()
        {
            // The lambda runs only when CreateContent is called, so each call yields its own grid
            // and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 10d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                // Star widths split the space left after spacing in a 40:60 ratio. For example, a
                // 300-wide row minus 10 spacing gives 290, split as 116 and 174.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });

                var titleLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                // The path is resolved against the row's BindingContext, so that object needs
                // Title and Value properties.
                titleLabel.SetBinding(Label.TextProperty, "Title");
                Grid.SetColumn(titleLabel, 0);
                grid.Children.Add(titleLabel);

                var valueLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                valueLabel.SetBinding(Label.TextProperty, "Value");
                Grid.SetColumn(valueLabel, 1);
                grid.Children.Add(valueLabel);

                return grid;
            });
        }
    }
}
