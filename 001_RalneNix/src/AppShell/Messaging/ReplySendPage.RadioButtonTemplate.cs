/*
 * Builds the row template for a list of radio-button options: each item's ViewVisible, Label and
 * Checked values drive a padded layout holding one material radio button. Colours, padding and the
 * converter are looked up by key, page resources first and then application resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RalneNix.AppShell.ViewModels.Messaging;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Essentials;
using RalneNix.Properties;

namespace RalneNix.AppShell.Messaging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplySendPage : BaseShellPage
    {
        private DataTemplate CreateRadioButtonTemplate()
        {
            // The factory runs once for each generated row, so every row gets its own button, its
            // own bindings to that row's item, and its own selection-changed subscription.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Padding = (Thickness)FindStaticResource("RadioButtonPadding")
                };
                layout.SetBinding(StackLayout.IsVisibleProperty,
                    new Binding("ViewVisible", converter: (IValueConverter)FindStaticResource("IntToBool")));

                var radioButton = new MaterialRadioButton
                {
                    SelectedColor = (Color)FindStaticResource("radioButtonColor"),
                    UnselectedColor = (Color)FindStaticResource("radioButtonColor")
                };
                radioButton.SetBinding(MaterialRadioButton.TextProperty, "Label");
                // Two-way mode writes a user's tap back into the item's Checked value.
                radioButton.SetBinding(MaterialRadioButton.IsSelectedProperty, "Checked", BindingMode.TwoWay);
                radioButton.SelectedChanged += MaterialRadioButtonSelectedChanged;

                layout.Children.Add(radioButton);
                return layout;
            });
        }

        private object FindStaticResource(string key)
        {
            // Page-level keys take precedence over application-wide ones.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
