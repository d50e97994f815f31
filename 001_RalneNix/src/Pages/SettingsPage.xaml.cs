/*
 * Shows a biometric sign-in switch only when biometric auth is enabled and the login is not
 * imitated; otherwise it removes that table section. On appearing, under a loader, it reads the
 * user's stored biometric preference and copies it onto the switch. Toggling checks hardware and
 * configuration before saving the new value. A failed check flips the switch back and shows an
 * alert. Logout uses shell navigation when MobileXEnabled is set; otherwise it replaces the main
 * page.
 */
using System;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : PageBase
    {
        /// <summary>
        /// These two fields are assigned only in the biometric branch of OnAppearing and stay null
        /// when the switch section is removed.
        /// </summary>
        private BiometricUserSettings BiometricUserSettings;
        private IBiometricAuthentication BiometricAuthentication;

        private readonly IShellNavigationService _navigationService;

        public SettingsPage()
        {
            _navigationService = DependencyService.Get<IShellNavigationService>();
            Title = "Settings";
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            await ShowLoaderAsync(async () =>
            {
                if (HxContext.Current.BiometricAuthEnabled && !HxContext.Current.IsImitatedLogin)
                {
                    BiometricAuthentication = DependencyService.Get<IBiometricAuthentication>();
                    BiometricUserSettings = new BiometricUserSettings(HxContext.Current.Username);
                    await BiometricUserSettings.ReadFromStorage();

                    BiometricSwitch.Text = BiometricAuthentication.SettingsText;
                    // Enabled already equals this value, so the guard in BiometricSwitch_Changed
                    // finds nothing to persist.
                    BiometricSwitch.On = BiometricUserSettings.Enabled;
                }
                else
                {
                    SettingsTableView.Root.Remove(BiometricSwitchSection);
                }
            });
        }

        private async void BiometricSwitch_Changed(object sender, ToggledEventArgs e)
        {
            // Code-driven resets to false match the stored false value, so they pass through
            // without a second alert or write.
            if (BiometricUserSettings.Enabled != e.Value)
            {
                if (e.Value && !BiometricAuthentication.IsHardwareDetected)
                {
                    BiometricSwitch.On = false; // Reset the value back before showing the error
                    await DisplayAlert("Error", "This feature is not supported on your device.", "Ok");
                }
                else if (e.Value && !BiometricAuthentication.IsConfigured)
                {
                    BiometricSwitch.On = false; // Reset the value back before showing the error
                    await DisplayAlert("Error", BiometricAuthentication.ConfigureErrorText, "Ok");
                }
                else
                {
                    // If nothing wrong lets enable the feature
                    BiometricUserSettings.Enabled = e.Value;
                    // Only this branch saves, so a failed check leaves the stored preference
                    // unchanged.
                    await BiometricUserSettings.WriteToStorage();
                }
            }
        }

        private async void OnLogoutClick(object sender, EventArgs eventArgs)
        {
            if (HxContext.Current.MobileXEnabled)
            {
                await _navigationService.GoToPageAsync(Routes.LogoutFullPath);
            }
            else
            {
                var router = new Core.PageRouter();
                var page = router.GetPage(HxContext.Current.SystemServices.Logout);
                // Replacing MainPage drops the current navigation stack, so back navigation cannot
                // return to this page.
                Application.Current.MainPage = new NavigationPage(page);
            }

        }
    }
}
