/*
 * Runs app start-up behind a loader. It clears the shared context, builds the API manager from app
 * resources, then loads site settings, public services and runtime settings in that order,
 * stopping at the first step that fails. The results are stored on the shared context, where other
 * pages read them. On success it picks the main page, checking the store version when the mobile
 * flag is set. On failure it shows the error view, whose retry button reruns the whole sequence.
 */
using System;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.LatestVersion;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppInitPage : ErrorHandlingPage
    {
        private App App => (App) Application.Current;

        private ApiManager ApiManager => HxContext.Current.ApiManager;

        public AppInitPage()
        {
            InitializeComponent();
            // Start-up runs from the Appearing event, so it begins once the page is shown rather
            // than during construction.
            Appearing += Initialize;
        }

        private async void Initialize(object sender, EventArgs e)
        {
            await Initialize();
        }

        private async Task Initialize()
        {
            // Set inside the loader callback and read after the loader finishes, so the page
            // switch or error view happens outside the loader.
            var success = false;

            await ShowLoaderAsync(async () => {

                // Resetting first means a retry does not keep values left by an earlier failed
                // attempt.
                HxContext.Current.Reset();
                HxContext.Current.ApplicationState = ApplicationState.Uninitialized;

                // Must come before the fetches, which all go through the manager this stores on
                // the context.
                InitializeApiManager();
                var initializationSuccess = await GetSiteSettings();
                if (initializationSuccess)
                {
                    initializationSuccess = await GetPublicServices();
                }

                if (initializationSuccess)
                {
                    initializationSuccess = await GetAppSettings();
                }

                success = initializationSuccess;

            });

            if (success)
            {
                SetAppMainPage();
            }
            else
            {
                ShowError();
            }
        }

        public override async void ErrorTryAgain_Clicked(object sender, EventArgs e)
        {
            base.ErrorTryAgain_Clicked(sender, e);
            // The whole sequence reruns from the reset, not just the step that failed.
            await Initialize();
        }

        private async void SetAppMainPage()
        {
            if (HxContext.Current.MobileXEnabled)
            {
                if (await IsCurrentAppVersion())
                {
                    App.MainPage = new NavigationPage(new LoginPage());
                }
                else
                {
                    Analytics.TrackEvent("App.Version.Upgrade");
                    await DisplayAlert(HxResources.VersionUpgradeDialogTitle, HxResources.VersionUpgradeDialogText,
                        HxResources.OkText);
                    // After sending the user to the store, the error view stays up, so login is
                    // reached only by a retry that passes the version check.
                    await CrossLatestVersion.Current.OpenAppInStore();
                    ShowError();
                }
            }
            else
            {
                // Without the mobile flag, no version check runs and the public pages open
                // instead.
                NavigationController.Current.SetPublicMasterPage();
            }
        }



        private void InitializeApiManager()
        {
            var hostname = "https://secure.portal.example";
            // Any resource value other than this alternate host falls back to the default host.
            if ((string)App.Resources["Hostname"] == "https://qa.portal.example")
            {
                hostname = "https://qa.portal.example";
            }

            HxContext.Current.ApiManagerConnectionInfo = new ApiManagerConnectionInfo
            {
                Hostname = hostname,
                SiteId = new Guid((string)App.Resources["SiteId"]),
                AppConfigId = (long)App.Resources["AppConfigId"],

            };
            HxContext.Current.ApiManager = new ApiManager(HxContext.Current.ApiManagerConnectionInfo,
                DefaultHttpErrorHandler);
        }

        private async Task<bool> GetSiteSettings()
        {
            var settings = await ApiManager.AppSettings.GetSettingsAsync();
            // A null response leaves SiteSettings null, which makes this step report failure and
            // stops the sequence.
            HxContext.Current.SiteSettings = (settings != null) ? new SiteSettings(settings) : null;
            return HxContext.Current.SiteSettings != null;
        }

        private async Task<bool> GetPublicServices()
        {
            HxContext.Current.PublicServices = await ApiManager.Navigation.GetPublicServicesAsync();
            return HxContext.Current.PublicServices != null;
        }

        private async Task<bool> GetAppSettings()
        {
            var result = await ApiManager.MobileConfig.GetAppRuntimeSettings();
            // A null result becomes an empty list, so this step never fails start-up.
            HxContext.Current.AppSettings = result ?? new System.Collections.Generic.List<MobileConfigSetting>();
            return true;
        }

        private async Task<bool> IsCurrentAppVersion()
        {
            var installedVersionStr = CrossLatestVersion.Current.InstalledVersionNumber;
            string latestVersionStr;

            try
            {
                latestVersionStr = await CrossLatestVersion.Current.GetLatestVersionNumber();
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
                // When the store lookup throws, the app counts as current, so login still opens.
                return true;
            }

            Version latestVersion;
            Version installedVersion;
            try
            {
                latestVersion = new Version(latestVersionStr);
                installedVersion = new Version(installedVersionStr);
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
                return true;
            }

            // Only major numbers are compared. For example, installed 2.1 against store 2.9
            // passes, while installed 1.9 against store 2.0 triggers the upgrade prompt.
            return installedVersion.Major >= latestVersion.Major;
        }
    }
}
