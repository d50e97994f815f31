using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Benefits
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BenefitsDetailPage : BaseMemberShellPage
	{
		/// <summary>
		/// Builds one coverage entry as a two-column grid: bold captions in column 0, bound values
		/// in column 1. Rows are sized Auto, so a row whose caption and value are both hidden
		/// collapses and the rows below close the gap. Each caption binds its visibility to the
		/// same property as its value, so the two always show or hide together.
		/// </summary>
		private object LoadDataTemplate() =>
			new Grid
			{
				ColumnSpacing = 10,
				RowSpacing = 10,
				Padding = (Thickness)Application.Current.Resources["PagePadding"],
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

					},
				Children =
						{
							new StackLayout
							{
								// The heading row spans both columns so the name and the rule
								// under it run the full width. It has no visibility binding and
								// stays shown even when the name is empty.
								Children =
								{
									new Label
									{
										// The top padding of 15 separates this entry from the one
										// above it when entries are listed one after another.
										FontAttributes = FontAttributes.Bold,
										FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
										HorizontalOptions = LayoutOptions.Start,
										Padding = new Thickness(0,15,0,0)

									}.Bind(Label.TextProperty,nameof(Coverage.CoverageName)),
									new BoxView
									{
										HeightRequest=1,
										BackgroundColor=Color.Black,
										HorizontalOptions = LayoutOptions.Fill
									}
								},
								Orientation = StackOrientation.Vertical
							}.Row(0).ColumnSpan(2),

							new Label
							{
								Text = Properties.HxResources.MdsCoveragePlanLabel,
								FontAttributes = FontAttributes.Bold,
								VerticalOptions = LayoutOptions.Center
							}.Row(1).Column(0)
							 .Bind(IsVisibleProperty,nameof(Coverage.CovPlan),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label{VerticalOptions = LayoutOptions.Center}.Row(1).Column(1).Bind(Label.TextProperty,nameof(Coverage.CovPlan))
							 .Bind(IsVisibleProperty,nameof(Coverage.CovPlan),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label
							{
								Text = Properties.HxResources.MdsCoverageStatusLabel,
								FontAttributes = FontAttributes.Bold,
								VerticalOptions = LayoutOptions.Center
							}.Row(2).Column(0)
							 .Bind(IsVisibleProperty,nameof(Coverage.Status),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label{VerticalOptions = LayoutOptions.Center}.Row(2).Column(1).Bind(Label.TextProperty,nameof(Coverage.Status))
							 .Bind(IsVisibleProperty,nameof(Coverage.Status),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label
							{
								Text = Properties.HxResources.MdsCoverageLevelLabel,
								FontAttributes = FontAttributes.Bold,
								VerticalOptions = LayoutOptions.Center
							}.Row(3).Column(0)
							 .Bind(IsVisibleProperty,nameof(Coverage.CovClass),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label{VerticalOptions = LayoutOptions.Center}.Row(3).Column(1).Bind(Label.TextProperty,nameof(Coverage.CovClass))
							 .Bind(IsVisibleProperty,nameof(Coverage.CovClass),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label
							{
								Text = Properties.HxResources.MdsCoverageEffectiveDateLabel,
								FontAttributes = FontAttributes.Bold,
								VerticalOptions = LayoutOptions.Center
							}.Row(4).Column(0)
							 .Bind(IsVisibleProperty,nameof(Coverage.EffectiveDate),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label{VerticalOptions = LayoutOptions.Center}.Row(4).Column(1).Bind(Label.TextProperty,nameof(Coverage.EffectiveDate),stringFormat:"{0:M/d/yyyy}")
							 .Bind(IsVisibleProperty,nameof(Coverage.EffectiveDate),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label
							{
								Text = Properties.HxResources.MdsCoverageTermDateLabel,
								FontAttributes = FontAttributes.Bold,
								VerticalOptions = LayoutOptions.Center
							}.Row(5).Column(0)
							 .Bind(IsVisibleProperty,nameof(Coverage.TermDate),converter:(Resources["IsNotEmpty"] as IValueConverter)),

							new Label{VerticalOptions = LayoutOptions.Center}.Row(5).Column(1).Bind(Label.TextProperty,nameof(Coverage.TermDate),stringFormat:"{0:M/d/yyyy}")
							 .Bind(IsVisibleProperty,nameof(Coverage.TermDate),converter:(Resources["IsNotEmpty"] as IValueConverter)),

						}
			};

	}
}
