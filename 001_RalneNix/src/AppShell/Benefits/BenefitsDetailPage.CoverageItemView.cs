/*
 * Builds, in code, a view that displays one Coverage record: a bold name heading with a thin black
 * rule beneath it, then five caption/value rows for plan, status, level, effective date and term
 * date. CreateCoverageItemView lays out the grid and heading, then calls AddCoverageRow once per
 * field with a shared "IsNotEmpty" converter. Every binding uses a relative path, so the values
 * come from whatever BindingContext the returned grid receives.
 */
using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Benefits
{
	public partial class BenefitsDetailPage : BaseMemberShellPage
	{
		private object CreateCoverageItemView()
		{
			// Looked up once and passed to every row, so each caption and value can hide itself
			// when its bound field is empty.
			var isNotEmpty = (IValueConverter)FindResource("IsNotEmpty");
			// Six Auto rows: row 0 holds the heading and rows 1 to 5 hold the fields. The two Star
			// columns split the width evenly between caption and value.
			var grid = new Grid
			{
				ColumnSpacing = 10,
				RowSpacing = 10,
				Padding = (Thickness)FindResource("PagePadding"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
							{
							new RowDefinition { Height = GridLength.Auto },
							new RowDefinition { Height = GridLength.Auto },
							new RowDefinition { Height = GridLength.Auto },
							new RowDefinition { Height = GridLength.Auto },
							new RowDefinition { Height = GridLength.Auto },
							new RowDefinition { Height = GridLength.Auto },
						},
				ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Star },

					}
			};

			var nameLabel = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				HorizontalOptions = LayoutOptions.Start,
				Padding = new Thickness(0,15,0,0)
			};
			nameLabel.SetBinding(Label.TextProperty, nameof(Coverage.CoverageName));
			var heading = new StackLayout
			{
				Children =
				{
					nameLabel,
					new BoxView
					{
						HeightRequest=1,
						BackgroundColor=Color.Black,
						HorizontalOptions = LayoutOptions.Fill
					}
				},
				Orientation = StackOrientation.Vertical
			};
			Grid.SetRow(heading, 0);
			// Spanning both columns lets the heading and its one-unit rule run across the full
			// width.
			Grid.SetColumnSpan(heading, 2);
			grid.Children.Add(heading);

			AddCoverageRow(grid, 1, Properties.HxResources.MdsCoveragePlanLabel, nameof(Coverage.CovPlan), null, isNotEmpty);
			AddCoverageRow(grid, 2, Properties.HxResources.MdsCoverageStatusLabel, nameof(Coverage.Status), null, isNotEmpty);
			AddCoverageRow(grid, 3, Properties.HxResources.MdsCoverageLevelLabel, nameof(Coverage.CovClass), null, isNotEmpty);
			// The binding applies this format, so a date shows as month/day/four-digit year
			// without leading zeros.
			AddCoverageRow(grid, 4, Properties.HxResources.MdsCoverageEffectiveDateLabel, nameof(Coverage.EffectiveDate), "{0:M/d/yyyy}", isNotEmpty);
			AddCoverageRow(grid, 5, Properties.HxResources.MdsCoverageTermDateLabel, nameof(Coverage.TermDate), "{0:M/d/yyyy}", isNotEmpty);

			return grid;
		}

		/// <summary>
		/// The row must lie between 1 and 5 to use a defined row. When stringFormat is null, the
		/// value uses the binding's default text conversion.
		/// </summary>
		private static void AddCoverageRow(Grid grid, int row, string caption, string path, string stringFormat, IValueConverter isNotEmpty)
		{
			var captionLabel = new Label
			{
				Text = caption,
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center
			};
			// The caption binds its visibility to the same path as the value, so an empty field
			// hides the caption and the value together.
			captionLabel.SetBinding(IsVisibleProperty, new Binding(path, converter: isNotEmpty));
			Grid.SetRow(captionLabel, row);
			Grid.SetColumn(captionLabel, 0);
			grid.Children.Add(captionLabel);

			var valueLabel = new Label { VerticalOptions = LayoutOptions.Center };
			valueLabel.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
			valueLabel.SetBinding(IsVisibleProperty, new Binding(path, converter: isNotEmpty));
			Grid.SetRow(valueLabel, row);
			Grid.SetColumn(valueLabel, 1);
			grid.Children.Add(valueLabel);
		}

	}
}
