using RalneNix.AppShell.Claims;
using RalneNix.AppShell.Flex;
using RalneNix.AppShell.Messaging;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.ProviderDirectory;
using RalneNix.AppShell.Services;
using RalneNix.AppShell.Settings;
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
            Routing.RegisterRoute(Routes.ClaimsDetailFullPath, typeof(ClaimsDetailPage));
            Routing.RegisterRoute(Routes.ClaimsLinesFullPath, typeof(ClaimsLinesPage));
            Routing.RegisterRoute(Routes.FlexDetailFullPath, typeof(FlexDetailPage));
            Routing.RegisterRoute(Routes.FlexTransactionsFullPath, typeof(FlexTransactionListPage));
            Routing.RegisterRoute(Routes.MessageDetailFullPath, typeof(MessagingDetailPage));
            Routing.RegisterRoute(Routes.MessageSendFullPath, typeof(MessagingSendPage));
            Routing.RegisterRoute(Routes.ExpressRequestFullPath, typeof(ExrListingPage));
            Routing.RegisterRoute(Routes.ExpressReplyFullPath, typeof(ReplySendPage));
            Routing.RegisterRoute(Routes.SettingsFullPath, typeof(SettingsLandingPage));
            Routing.RegisterRoute(Routes.AccountInfoFullPath, typeof(AccountInfoPage));
            Routing.RegisterRoute(Routes.ContactOptionsFullPath, typeof(ContactOptionsPage));
            Routing.RegisterRoute(Routes.SecurityFullPath, typeof(SecurityPage));

            // The Find Care, Coverage and Messaging tabs follow the services of the signed-in user.
            var tabManager = DependencyService.Get<ITabManager>();
            tabManager.TabReset(MainTabBar);
            tabManager.ConfigureFindCareTab(MainTabBar);
            tabManager.ConfigureCoverageTab(MainTabBar);
            tabManager.ConfigureMessagingTab(MainTabBar);
            tabManager.UpdateMessagingTabInboxCount();
            Routing.RegisterRoute(Routes.LogoutFullPath, typeof(LogoutPage));
            Routing.RegisterRoute(Routes.PractitionerResultsFullPath, typeof(PractitionerResultsPage));
            Routing.RegisterRoute(Routes.PractitionerDetailFullPath, typeof(PractitionerDetailPage));
            Routing.RegisterRoute(Routes.FacilityResultsFullPath, typeof(FacilityResultsPage));
            Routing.RegisterRoute(Routes.FacilityDetailFullPath, typeof(FacilityDetailPage));
        }

        /// <summary>
        /// The device's back button goes back through the app's history, across tabs, and to the
        /// phone's home screen once the history is empty.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            DependencyService.Get<IShellNavigationService>().GoBackOrHome();
            return true;
        }

        protected override async void OnNavigated(ShellNavigatedEventArgs args)
        {
            base.OnNavigated(args);
            await DependencyService.Get<IShellNavigationService>().HandleShellNavigatedEvent(args);
        }
    }
}
