using Xamarin.Forms;

namespace RalneNix.AppShell.Settings
{
    /// <summary>
    /// The frame of a settings page: the page's fields and its save button, placed by the
    /// SettingsViewTemplate control template (fields scrolling, the button floating below them).
    /// Both views take the page's binding context.
    /// </summary>
    public class SettingsView : ContentView
    {
        public static readonly BindableProperty SettingsPageContentProperty = BindableProperty.Create(
            nameof(SettingsPageContent), typeof(View), typeof(SettingsView));

        public static readonly BindableProperty SaveButtonProperty = BindableProperty.Create(
            nameof(SaveButton), typeof(View), typeof(SettingsView));

        public View SettingsPageContent
        {
            get => (View)GetValue(SettingsPageContentProperty);
            set => SetValue(SettingsPageContentProperty, value);
        }

        public View SaveButton
        {
            get => (View)GetValue(SaveButtonProperty);
            set => SetValue(SaveButtonProperty, value);
        }
    }
}
