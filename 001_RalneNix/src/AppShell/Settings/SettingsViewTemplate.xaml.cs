using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Settings
{
    /// <summary>
    /// The SettingsViewTemplate resource of App.xaml: lays out a SettingsView.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsViewTemplate : ControlTemplate
    {
        public SettingsViewTemplate()
        {
            InitializeComponent();
        }
    }
}
