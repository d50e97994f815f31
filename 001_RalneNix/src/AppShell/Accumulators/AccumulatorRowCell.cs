/*
 * Builds, in code, a vertical row showing an accumulator's name and four sections (InNetwork,
 * OutOfNetwork, OutOfArea, NoNetwork), each bound to the same-named property of the binding
 * context. InitializeComponent registers the "validLimit" converter locally before building
 * sections, because CreateAccumulatorSection fetches it through FindResource, which searches local
 * resources first and then the application's. Each section shows two bold amounts and a progress
 * bar, and data triggers swap in count values and limit-based progress when the CountRequired
 * converter result equals "True".
 */
using FFImageLoading.Forms;
using RalneNix.Converters;
using RalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Accumulators
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccumulatorRowCell : FlexLayout
	{
		/// <summary>
		/// Defaults to the platform's Default label size; the name label binds its FontSize to this
		/// property with the row as source.
		/// </summary>
		public static readonly BindableProperty TitleHeightProperty =
			BindableProperty.Create(nameof(TitleHeight), typeof(double), typeof(AccumulatorRowCell), Device.GetNamedSize(NamedSize.Default, typeof(Label)));

		/// <summary>
		/// Font size of the accumulator name.
		/// </summary>
		public double TitleHeight
		{
			get => (double)GetValue(TitleHeightProperty);
			set => SetValue(TitleHeightProperty, value);
		}

		private AccumulatorRowCell AccumulatorRow;

		public AccumulatorRowCell()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AccumulatorRow = this;
			if (StyleId == null)
				StyleId = "AccumulatorRow";

			Resources = new ResourceDictionary();
			Resources.Add("validLimit", new LimitConverter());

			Direction = FlexDirection.Column;
			JustifyContent = FlexJustify.Start;

			var nameLabel = new Label { LineBreakMode = LineBreakMode.WordWrap };
			nameLabel.SetBinding(Label.FontSizeProperty, new Binding("TitleHeight", source: AccumulatorRow));
			nameLabel.SetBinding(Label.TextProperty, "Name");
			Children.Add(nameLabel);

			Children.Add(CreateAccumulatorSection("InNetwork", new Thickness(0, 0, 0, 10)));
			Children.Add(CreateAccumulatorSection("OutOfNetwork", default(Thickness)));
			Children.Add(CreateAccumulatorSection("OutOfArea", default(Thickness)));
			Children.Add(CreateAccumulatorSection("NoNetwork", default(Thickness)));
		}

		private StackLayout CreateAccumulatorSection(string accumulator, Thickness progressBarMargin)
		{
			var validLimit = FindResource<IValueConverter>("validLimit");

			var section = new StackLayout();
			// "IsNotEmpty" is not registered locally, so it only resolves from the application
			// resources.
			section.SetBinding(VisualElement.IsVisibleProperty, new Binding(accumulator, converter: FindResource<IValueConverter>("IsNotEmpty")));

			// If "AccumTopMargin" is found nowhere, FindResource returns a zero Thickness.
			var titleLabel = new Label { Margin = FindResource<Thickness>("AccumTopMargin") };
			titleLabel.SetBinding(Label.TextProperty, accumulator + ".InNetworkDisplay");
			section.Children.Add(titleLabel);

			var amounts = new StackLayout { Orientation = StackOrientation.Horizontal };
			amounts.Children.Add(CreateAmountLabel(accumulator, "CurrentAmount", "CountMet", LayoutOptions.StartAndExpand, validLimit));
			amounts.Children.Add(CreateAmountLabel(accumulator, "MaximumAmount", "CountRequired", LayoutOptions.End, validLimit));
			section.Children.Add(amounts);

			var progressBar = new ProgressBar { Margin = progressBarMargin };
			progressBar.SetBinding(ProgressBar.ProgressProperty, accumulator + ".ProgressBarDisplay");
			progressBar.ScaleY = 2;
			progressBar.Triggers.Add(new DataTrigger(typeof(ProgressBar))
			{
				Binding = new Binding(accumulator + ".CountRequired", converter: validLimit),
				Value = "True",
				Setters =
				{
					new Setter { Property = ProgressBar.ProgressProperty, Value = new Binding(accumulator + ".ProgressBarLimitsDisplay") }
				}
			});
			section.Children.Add(progressBar);

			return section;
		}

		private Label CreateAmountLabel(string accumulator, string amountProperty, string countProperty, LayoutOptions horizontalOptions, IValueConverter validLimit)
		{
			var label = new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				HorizontalOptions = horizontalOptions
			};
			// "{0:C2}" uses the current culture, e.g. 1234.5 shows as "$1,234.50" under en-US; the
			// trigger's "{0:0.##}" shows 2.5 as "2.5" and 3 as "3".
			label.SetBinding(Label.TextProperty, new Binding(accumulator + "." + amountProperty, stringFormat: "{0:C2}"));
			label.Triggers.Add(new DataTrigger(typeof(Label))
			{
				Binding = new Binding(accumulator + ".CountRequired", converter: validLimit),
				Value = "True",
				Setters =
				{
					new Setter { Property = Label.TextProperty, Value = new Binding(accumulator + "." + countProperty, stringFormat: "{0:0.##}") }
				}
			});
			return label;
		}

		private T FindResource<T>(string key)
		{
			object value;
			// The cast throws InvalidCastException if the stored value is of another type; a
			// missing key yields default(T).
			if (Resources.TryGetValue(key, out value))
				return (T)value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return (T)value;
			return default(T);
		}
	}
}
