using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.ProviderDirectory;
using RalneNix.AppShell.Services;
using RalneNix.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell
{
    /// <summary>
    /// The main screen after sign-in when MobileX is on.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainShell : Shell
    {
        public MainShell()
        {
            InitializeComponent();

            // Global routes of Routes whose pages are in the app; the tab routes are Shell elements.
            Routing.RegisterRoute(Routes.ProfileFullPath, typeof(ChangeProfilePage));
            Routing.RegisterRoute(Routes.PractitionerResultsFullPath, typeof(PractitionerResultsPage));
            Routing.RegisterRoute(Routes.PractitionerDetailFullPath, typeof(PractitionerDetailPage));
            Routing.RegisterRoute(Routes.FacilityResultsFullPath, typeof(FacilityResultsPage));
            Routing.RegisterRoute(Routes.FacilityDetailFullPath, typeof(FacilityDetailPage));
        }

        protected override async void OnNavigated(ShellNavigatedEventArgs args)
        {
            base.OnNavigated(args);
            await DependencyService.Get<IShellNavigationService>().HandleShellNavigatedEvent(args);
        }
    }
}
