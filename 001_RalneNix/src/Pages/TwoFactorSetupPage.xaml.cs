/*
 * Walks a signed-in user through choosing and enabling a two-factor method before login completes.
 * The user picks a type from the LoginResult's configurations, moving CurrentState from SELECT to
 * a per-type state; Configure2fa asks the server for a key, QR image or message, and
 * TwoFactorEnable_Clicked verifies the entered code against that key. On success PromptForSetup is
 * cleared and the same LoginResult goes to NavigationController to finish login, while cancelling
 * from SELECT leads to the logout page.
 */
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwoFactorSetupPage : PageBase
    {
        #region Fields

        /// <summary>
        /// Kept from the constructor, later changed and reused for the final login call.
        /// </summary>
        private LoginResult LoginResult;

        public ObservableCollection<TwoFactorConfiguration> _twoFactorConfigurations = new ObservableCollection<TwoFactorConfiguration>();

        private ConfigurationStateType _currentState;

        private ICommand _sendCodeCommand;

        private string _twoFactorVerificationCode = string.Empty;
        #endregion

        #region Properties

        public ObservableCollection<TwoFactorConfiguration> TwoFactorConfigurations
        {
            get
            {
                return _twoFactorConfigurations;
            }
            set
            {
                if (Equals(_twoFactorConfigurations, value))
                {
                    return;
                }
                _twoFactorConfigurations = value;

                OnPropertyChanged(nameof(TwoFactorConfigurations));
            }
        }

        /// <summary>
        /// Read straight from the list's SelectedItem with no backing field, so SelectionChanged
        /// must raise PropertyChanged by hand for bindings to refresh.
        /// </summary>
        public TwoFactorConfiguration SelectedTwoFactorConfiguration
        {
            get
            {
                return SelectTwoFactor.SelectedItem as TwoFactorConfiguration;
            }
        }

        public ConfigurationStateType CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                if (_currentState == value)
                {
                    return;
                }
                _currentState = value;

                OnPropertyChanged(nameof(CurrentState));
            }
        }

        /// <summary>
        /// Compared ordinally, so a change of case still counts as new input.
        /// </summary>
        public string TwoFactorVerificationCode
        {
            get
            {
                return _twoFactorVerificationCode;
            }
            set
            {
                if (string.Equals(_twoFactorVerificationCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                _twoFactorVerificationCode = value;

                OnPropertyChanged(nameof(TwoFactorVerificationCode));
            }
        }

        public ICommand SendCodeCommand
        {
            get
            {
                return _sendCodeCommand;
            }
            private set
            {
                if (Equals(_sendCodeCommand, value))
                {
                    return;
                }
                _sendCodeCommand = value;
                OnPropertyChanged(nameof(SendCodeCommand));
            }
        }
        #endregion

        #region Constructors

        public TwoFactorSetupPage(LoginResult loginResult)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            LoginResult = loginResult;
            // The command takes no parameter and always calls Configure2fa, which sends the
            // current type and mobile number.
            SendCodeCommand = new Command(() =>
            {
                Configure2fa();
            });
            // loginResult and its TwoFactorConfigurations must be non-null, since the
            // ObservableCollection constructor throws on a null sequence.
            TwoFactorConfigurations = new ObservableCollection<TwoFactorConfiguration>(loginResult?.TwoFactorConfigurations);
            // Set last, so bindings read the command and configurations already in place.
            BindingContext = this;
        }
        #endregion

        #region Events

        private void SelectTwoFactor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Next stays disabled until a selection exists, which lets the Next handler assume a
            // selected configuration.
            SelectTwoFactor_NextButton.IsEnabled = true;
            OnPropertyChanged(nameof(SelectedTwoFactorConfiguration));
        }

        private async void SelectTwoFactor_NextButton_Clicked(object sender, EventArgs e)
        {
            switch (SelectedTwoFactorConfiguration.Type)
            {
                // TOTP needs the key and QR image at once, so the request starts here;
                // Configure2fa is async void, so the state changes before the reply arrives.
                case TwoFactorType.TOTP:
                    Configure2fa();
                    CurrentState = ConfigurationStateType.TOTP;
                    break;
                // SMS waits for a phone number; the request is made later through SendCodeCommand.
                case TwoFactorType.SMS:
                    CurrentState = ConfigurationStateType.SMS;
                    break;
                case TwoFactorType.EMAIL:
                    await ErrorHandlingPage.ShowLoaderAsync(async () =>
                    {
                        // The email address is fetched from the profile service first, and the
                        // state changes only after that call returns inside the loader.
                        var mobileService = AppShell.Helpers.ServiceHelper.GetService(MobileServiceType.ProfileV2);
                        var profile = await ApiManager.Profile.GetProfileBasic(mobileService.Service.ServiceID);
                        twoFactorEmail.Text = profile?.EmailAddress;
                        CurrentState = ConfigurationStateType.EMAIL;
                    });
                    break;
                case TwoFactorType.FIXED:
                    CurrentState = ConfigurationStateType.FIXED;
                    break;
                case TwoFactorType.NONE:
                default:
                    CurrentState = ConfigurationStateType.SELECT;
                    break;
            }
        }

        private void TwoFactorCancel_Clicked(object sender, EventArgs e)
        {
            // Cancel from the first step replaces the whole navigation stack with the logout page;
            // from any later step it only returns to the type list.
            if (CurrentState == ConfigurationStateType.SELECT)
            {
                PageRouter pageRouter = new PageRouter();
                PageBase logoutPage = pageRouter.GetPage(HxContext.Current.SystemServices.Logout);
                Application.Current.MainPage = new NavigationPage(logoutPage);
                return;
            }

            CurrentState = ConfigurationStateType.SELECT;
        }

        private async void Configure2fa()
        {
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                // The type goes as its enum name, and the phone number box is sent for every type,
                // holding whatever it contains.
                var result = await ApiManager.Authentication.SetTwoFactorConfigAsync(HxContext.Current.PublicServices.Login.ServiceId, new Authenticate2FAConfigureRequest
                {
                    Type = SelectedTwoFactorConfiguration.Type.ToString(),
                    PhoneNumber = TwoFactorMobileNumber.Text
                });
                if (result?.Success == true)
                {
                    // The returned key is kept in the twoFactorKey label, which
                    // TwoFactorEnable_Clicked reads back as VerifyKey, so this call must succeed
                    // before enabling.
                    twoFactorKey.Text = result.TwoFactorKey;
                    qrCodeImage.Source = result.ImageUrl;

                    // For SMS and EMAIL the server's message is shown on success; other types only
                    // get the key and image.
                    if (SelectedTwoFactorConfiguration.Type == TwoFactorType.SMS ||
                        SelectedTwoFactorConfiguration.Type == TwoFactorType.EMAIL)
                    {
                        await DisplayAlert("Alert", result?.Message, HxResources.OkText);
                    }
                }
                else
                {
                    // A null result also lands here, showing an alert with no message.
                    await DisplayAlert("Error", result?.Message, HxResources.OkText);
                }
            });
        }

        private async void TwoFactorEnable_Clicked(object sender, EventArgs e)
        {
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                var result = await ApiManager.Authentication.VerifyTwoFactorAsync(HxContext.Current.PublicServices.Login.ServiceId, new Authenticate2FAConfigureVerifyRequest
                {
                    Type = SelectedTwoFactorConfiguration.Type.ToString(),
                    PhoneNumber = TwoFactorMobileNumber.Text,
                    VerifyKey = twoFactorKey.Text,
                    VerifyCode = TwoFactorVerificationCode
                });
                if (result?.Success == true)
                {
                    await DisplayAlert("Alert", result?.Message, HxResources.OkText);
                    // Marked done on the shared LoginResult before it is handed back to login.
                    LoginResult.PromptForSetup = false;
                    await NavigationController.Current.Login(LoginResult);
                }
                else
                {
                    await DisplayAlert("Error", result?.Message, HxResources.OkText);
                }
            });
        }
        #endregion
    }
}
