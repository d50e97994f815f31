/*
 * Builds a horizontal checkbox-field row in code and binds it to its binding context: visibility,
 * checked state, required marker, caption text and an error colour. A tap on the row is wired to
 * CheckBoxTapped. The constructor loads the XAML before InitFields runs. Resources are looked up
 * through FindStaticResource, and PlatformMargin chooses margins for each platform.
 */
using RalneNix.AppShell.ViewModels.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplySendPage : BaseShellPage
    {
        public ReplySendPage()
        {
            // Runs first so that resources declared in XAML are loaded before InitFields runs.
            InitializeComponent();
            InitFields();
        }

        private View CreateCheckboxFieldView()
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = (Thickness)FindStaticResource("RowPadding")
            };
            // ViewVisible is converted through the IntToBool resource before it sets visibility.
            row.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ViewVisible", converter: (IValueConverter)FindStaticResource("IntToBool")));

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += CheckBoxTapped;
            row.GestureRecognizers.Add(tap);

            var checkbox = new MaterialCheckbox
            {
                SelectedColor = (Color)FindStaticResource("radioButtonColor"),
                UnselectedColor = (Color)FindStaticResource("radioButtonColor")
            };
            // TwoWay, so toggling the checkbox writes back to Checked as well as reading from it.
            checkbox.SetBinding(MaterialCheckbox.IsSelectedProperty, "Checked", BindingMode.TwoWay);
            row.Children.Add(checkbox);

            var labels = new StackLayout { Orientation = StackOrientation.Horizontal };

            var requiredMark = new Label
            {
                Text = "*",
                TextColor = Color.Red,
                Margin = PlatformMargin(new Thickness(-15, 12, 0, 0), new Thickness(0, 12, 0, 0))
            };
            requiredMark.SetBinding(VisualElement.IsVisibleProperty, "Required");
            labels.Children.Add(requiredMark);

            var caption = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = PlatformMargin(new Thickness(-5, 12, 0, 0), new Thickness(0, 12, 0, 0))
            };
            caption.SetBinding(Label.TextProperty, "Label");

            // While IsValid is false the caption turns red. When IsValid changes back, the trigger
            // removes its setter and the earlier colour returns.
            var invalidTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsValid"),
                Value = false
            };
            invalidTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
            caption.Triggers.Add(invalidTrigger);
            labels.Children.Add(caption);

            row.Children.Add(labels);
            return row;
        }

        private static Thickness PlatformMargin(Thickness iOS, Thickness android)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    // Platforms other than iOS and Android get an all-zero margin.
                    return default(Thickness);
            }
        }

        private object FindStaticResource(string key)
        {
            // Page resources win over application resources for the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
