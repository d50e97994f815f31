using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell;
using RalneNix.AppShell.Services;
using RalneNix.Models;
using RalneNix.Pages;
using Xamarin.Forms;

namespace RalneNix.Core
{
    /// <summary>
    /// Sets the app's root page: the public pages before sign-in, then the Shell (MobileX on) or
    /// the side-menu pages (MobileX off) after it.
    /// </summary>
    public class NavigationController
    {
        public static NavigationController Current { get; } = new NavigationController();

        private static Application App => Application.Current;

        private readonly PageRouter pageRouter = new PageRouter();

        /// <summary>
        /// Keeps the session, loads what the private pages read, then goes to the step the login
        /// result asks for, or to the main page.
        /// </summary>
        public async Task Login(LoginResult loginResult)
        {
            var context = HxContext.Current;
            context.ApiManagerConnectionInfo.LoginResult = loginResult;

            var api = context.ApiManager;
            context.SystemServices = await api.Navigation.GetSystemServicesAsync(context.PublicServices.Login.ServiceId);
            if (context.SystemServices == null || !context.SystemServices.IsValid)
            {
                await LogOut();
                return;
            }

            context.MobileServices = await api.Navigation.GetAppServicesAsync(context.SystemServices.Home.ServiceId)
                ?? new List<MobileService>();
            // The setup page reads the Logout service (Cancel) and the profile service (e-mail).
            if (loginResult.PromptForSetup)
            {
                App.MainPage = new NavigationPage(new TwoFactorSetupPage(loginResult));
                return;
            }
            context.UserEligibilityRecords = await api.Eligibility.GetFamilyAsync(context.SystemServices.Home.ServiceId)
                ?? new List<EligibilityRecord>();
            context.ApplicationState = ApplicationState.Private;

            // Back from the profile choice, the chosen profile stays the current one.
            if (!context.ProfileSelectionMode)
            {
                context.ProfileManager = new ProfileManager(api.User);
            }

            if (context.ProfileManager.UseProfileSelector && !context.ProfileSelectionMode)
            {
                await context.ProfileManager.LoadAsync();
                App.MainPage = new NavigationPage(new ChangeProfilePage(loginResult));
            }
            else if (context.MobileXEnabled)
            {
                // A new sign-in starts the back history afresh.
                await DependencyService.Get<IShellNavigationService>().Reset();
                App.MainPage = new MainShell();
            }
            else
            {
                // The portal's sign-in steps first; LoginStepsWebView.FinishLogin then opens the private pages.
                App.MainPage = new NavigationPage(new LoginStepsPage());
            }
        }

        /// <summary>
        /// Ends the session on the server, then shows the public pages again.
        /// </summary>
        public async Task LogOut()
        {
            var context = HxContext.Current;
            if (context.ApiManager != null)
            {
                await context.ApiManager.Authentication.LogoutAsync(context.DefaultPublicService.ServiceId);
            }
            context.SystemServices = null;
            context.MobileServices = new List<MobileService>();
            context.UserEligibilityRecords = new List<EligibilityRecord>();
            context.ProfileSelectionMode = false;
            context.ApplicationState = ApplicationState.Public;

            if (context.MobileXEnabled)
            {
                App.MainPage = new NavigationPage(new LoginPage());
            }
            else
            {
                SetPublicMasterPage();
            }
        }

        public void SetPublicMasterPage()
        {
            HxContext.Current.ApplicationState = ApplicationState.Public;
            App.MainPage = new PublicMasterPage(pageRouter.GetPage(HxContext.Current.DefaultPublicService));
        }

        public void SetPrivateMasterPage()
        {
            App.MainPage = new PrivateMasterPage(pageRouter.GetPage(HxContext.Current.DefaultPrivateService));
        }

        /// <summary>
        /// Makes the page the root of the side-menu pages' navigation.
        /// </summary>
        public async Task SetRootPageAsync(Page page)
        {
            if (App.MainPage is MasterDetailPage masterPage)
            {
                masterPage.IsPresented = false;
                await DependencyService.Get<INavigationService>().SetRootNavigationPageAsync(masterPage, page);
            }
            else
            {
                App.MainPage = new NavigationPage(page);
            }
        }

        public Task SetRootService(ServiceInfo serviceInfo)
        {
            return SetRootPageAsync(pageRouter.GetPage(serviceInfo));
        }

        public Task PopAsync()
        {
            return GetCurrentNavigation().PopAsync();
        }

        /// <summary>
        /// The navigation of the page on screen: the detail of the side menu, or the main page's.
        /// </summary>
        public INavigation GetCurrentNavigation()
        {
            var mainPage = App.MainPage;
            if (mainPage is MasterDetailPage masterPage)
            {
                return masterPage.Detail.Navigation;
            }
            if (mainPage is Shell shell)
            {
                return shell.Navigation;
            }
            return mainPage.Navigation;
        }

        /// <summary>
        /// The page on screen, past the navigation and Shell containers.
        /// </summary>
        public Page GetCurrentPage()
        {
            var page = App.MainPage;
            while (true)
            {
                switch (page)
                {
                    case MasterDetailPage masterPage:
                        page = masterPage.Detail;
                        break;
                    case NavigationPage navigationPage:
                        page = navigationPage.CurrentPage;
                        break;
                    case Shell shell:
                        page = shell.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        public void ShowError()
        {
            (GetCurrentPage() as ErrorHandlingPage)?.ShowError();
        }
    }
}
