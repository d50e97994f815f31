using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels.Settings;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.Settings
{
    /// <summary>
    /// The settings landing page (Routes.SettingsFullPath): the member's profile header, the links
    /// to the settings pages and logout, and the express request forms of the profile service.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsLandingPage : BaseShellPage
    {
        private readonly SettingsLandingViewModel _viewModel;

        public SettingsLandingPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new SettingsLandingViewModel();
        }

        protected override Task LoadDataAsync()
        {
            _viewModel.LoadProfileExr();
            return Task.CompletedTask;
        }
    }
}
