/*
 * Builds, in code, the item template for a list of links on the reply page: each row is a padded,
 * underlined label with bound visibility, text and tap command. Tapping runs OpenWebLinkCommand on
 * the nearest ancestor ReplySendViewModel, passing the item's Value. Colours, padding and the
 * converter come from GetStaticResource, which checks page resources before application resources.
 */
using RalneNix.AppShell.ViewModels.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplySendPage : BaseShellPage
    {
        private DataTemplate CreateLinkItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var row = new StackLayout
                {
                    Padding = (Thickness)GetStaticResource("RowPadding")
                };
                // The IntToBool converter turns the item's ViewVisible value into IsVisible, so
                // single rows can be hidden.
                row.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("ViewVisible", converter: (IValueConverter)GetStaticResource("IntToBool")));

                var linkLabel = new Label
                {
                    TextDecorations = TextDecorations.Underline,
                    TextColor = (Color)GetStaticResource("linkText"),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                linkLabel.SetBinding(Label.TextProperty, "Label");

                var tapGesture = new TapGestureRecognizer();
                // The relative source climbs to the page's view model, because each row's own
                // binding context is the link item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("OpenWebLinkCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ReplySendViewModel))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Value");
                linkLabel.GestureRecognizers.Add(tapGesture);

                row.Children.Add(linkLabel);
                return row;
            });
        }

        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Page entries win over application entries with the same key.
            return Application.Current.Resources[key];
        }
    }
}
