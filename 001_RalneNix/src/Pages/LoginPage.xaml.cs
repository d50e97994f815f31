/*
 * Runs a sign-in screen that switches between a credential form, a list of two-factor methods, a
 * code-entry form and an automatic sign-in view, and the single CurrentView value decides which of
 * them is visible. A login attempt starts from the login button or a biometric success and passes
 * through TryLogin and DoLogin, which keep the request and result in fields. The later two-factor
 * steps read the username, password and SavedDataId back from those fields. On success,
 * FinishLogin stores the username in secure storage, may offer biometric sign-in, and hands the
 * result to the navigation controller. A value converter at the end turns each two-factor entry
 * into a list label.
 */
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Windows.Input;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Properties;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : PageBase
    {
        /// <summary>
        /// Request of the latest attempt; the submit, resend and biometric enrolment steps read its
        /// username and password, so DoLogin must have run before any of them.
        /// </summary>
        LoginRequest LoginRequest;
        /// <summary>
        /// Result of the latest attempt, never null once DoLogin has run; its configuration list
        /// and SavedDataId drive the two-factor views.
        /// </summary>
        LoginResult LoginResult;
        const string PreviousUsernameStorageKey = "PreviousUsername";
        /// <summary>
        /// Unmasked username read from secure storage; the entry shows only a masked copy, so the
        /// login button sends this value instead.
        /// </summary>
        string PreviousUsername;
        /// <summary>
        /// Set by every text change of the username entry; OnAppearing resets it after writing the
        /// masked text, because that programmatic write also raises TextChanged.
        /// </summary>
        bool UsernameChanged;
        readonly IdCardHelper idCardHelper = new IdCardHelper();

        /// <summary>
        /// The biometric icon needs all five flags, so an imitated login or a pending setting
        /// removal hides it even while biometrics are enabled.
        /// </summary>
        public bool DisplayBiometricsIcon => HxContext.Current.BiometricAuthEnabled 
                                            && !HxContext.Current.IsImitatedLogin
                                            && !HxContext.Current.RemoveBiometricSetting
                                            && HxContext.Current.BiometricUserSettingsEnabled
                                            && HxContext.Current.FirstLogoutCompleted;
        
        LoginPageViewType _currentView;
        /// <summary>
        /// One enum value stands behind all four visibility properties, so exactly one of them is
        /// true at any time.
        /// </summary>
        LoginPageViewType CurrentView
        {
            get => _currentView;
            set
            {
                // Repeated assignment of the same view stops here, so InitCurrentView, which may
                // send a code, runs only on a real change.
                if (_currentView == value) return;
                _currentView = value;
                OnPropertyChanged(nameof(CurrentView));
                // The view is prepared (selection cleared or code sent) before the visibility
                // notices make it appear.
                InitCurrentView();
                OnPropertyChanged(nameof(LoginViewIsVisible));
                OnPropertyChanged(nameof(SelectTwoFactorViewIsVisible));
                OnPropertyChanged(nameof(SubmitTwoFactorViewIsVisible));
                OnPropertyChanged(nameof(AutologinViewIsVisible));
            }
        }

        public bool LoginViewIsVisible => CurrentView == LoginPageViewType.Login;
        public bool SelectTwoFactorViewIsVisible => CurrentView == LoginPageViewType.SelectTwoFactor;
        public bool SubmitTwoFactorViewIsVisible => CurrentView == LoginPageViewType.SubmitTwoFactor;
        public bool AutologinViewIsVisible => CurrentView == LoginPageViewType.AutoLogin;
        /// <summary>
        /// The offline ID card button needs both a saved card and the feature flag.
        /// </summary>
        public bool ViewIdCardIsVisible => idCardHelper.IsIdCardSaved() 
                                           && HxContext.Current.MobileXEnabled;

        public ObservableCollection<TwoFactorConfiguration> _twoFactorConfigurations = new ObservableCollection<TwoFactorConfiguration>();
        public ObservableCollection<TwoFactorConfiguration> TwoFactorConfigurations
        {
            get => _twoFactorConfigurations;
            set
            {
                // ObservableCollection compares by reference here, so assigning any new collection
                // raises the change notice.
                if (Equals(_twoFactorConfigurations, value)) return;
                _twoFactorConfigurations = value;
                OnPropertyChanged(nameof(TwoFactorConfigurations));
            }
        }

        /// <summary>
        /// Read straight from the list control, so it is null while nothing is selected.
        /// </summary>
        public TwoFactorConfiguration SelectedTwoFactorConfiguration => SelectTwoFactor_ListView.SelectedItem as TwoFactorConfiguration;

        public ServiceInfo ServiceInfo { get; }
                
        public LoginPage() : this(HxContext.Current.DefaultPublicService)
        {
        }

        public LoginPage(ServiceInfo serviceInfo)
        {
            ServiceInfo = serviceInfo;
            // The binding context is set before InitializeComponent so XAML bindings resolve
            // against this page.
            BindingContext = this;
            InitializeComponent();

            DependencyService.Get<ICookieService>().ClearAll();

            UsernameEntry.Keyboard = Keyboard.Create(KeyboardFlags.None);
            NavigationPage.SetHasNavigationBar(this, false);
            // The field already defaults to Login, the first enum member, so this assignment
            // returns at the equality check and InitCurrentView is not called.
            CurrentView = LoginPageViewType.Login;

            // The service type id is compared as text with the autologin constant; a match
            // switches to the AutoLogin view.
            if (ServiceInfo.ServiceTypeId.ToString().Equals(Constants.AutologinServiceTypeId))
            {
                CurrentView = LoginPageViewType.AutoLogin;
            }
            // The shared username stays null until FinishLogin sets it.
            HxContext.Current.Username = null;
        }

        protected override async void OnAppearing()
        {
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                // A null result leaves the entry empty and skips the biometric prompt.
                PreviousUsername = await SecureStorage.GetAsync(PreviousUsernameStorageKey);
                if (PreviousUsername != null)
                {
                    UsernameEntry.Text = MaskUserName(PreviousUsername);
                    UsernameChanged = false;
                    // Automatic prompting happens only while FirstLogoutCompleted is false, which
                    // is exactly when DisplayBiometricsIcon is false;
                    // OnRetryBiometricButton_Clicked runs the same check on demand.
                    if (!HxContext.Current.FirstLogoutCompleted)
                    {
                        await MaybeRequestBiometricAuthentication();
                    }
                }
            });
        }

        /// <summary>
        /// Keeps two characters and stars the rest: "alice" becomes "al***", while names of two
        /// characters or fewer are shown unchanged.
        /// </summary>
        private string MaskUserName(string originalValue)
        {
            string maskedValue = originalValue;
            if (originalValue.Length > 2)
            {
                maskedValue = originalValue.Substring(0,2) + new string('*', originalValue.Length - 2);
            }
            return maskedValue;
        }

        async Task MaybeRequestBiometricAuthentication()
        {
            // Uses the same gate as FinishLogin: biometrics must be on and the login not imitated.
            if (!HxContext.Current.BiometricAuthEnabled || HxContext.Current.IsImitatedLogin) return;

            IBiometricAuthentication bioAuth = DependencyService.Get<IBiometricAuthentication>();
            BiometricUserSettings bioUserSettings = new BiometricUserSettings(this.PreviousUsername);
            await bioUserSettings.ReadFromStorage();
            // Prompts only if the user opted in and the device reports both hardware and a
            // configured biometric; the outcome arrives later through the callbacks.
            if (bioUserSettings.Enabled && bioAuth.IsHardwareDetected && bioAuth.IsConfigured)
            {
                bioAuth.RequestAuthentication(
                    () => BiometricAuthenticationSuccess(),
                    (code, message) => BiometricAuthenticationFailure(code, message));
            }
        }

        /// <summary>
        /// The stored credentials are read again and go through the normal TryLogin path, so
        /// two-factor may still follow; the success event is tracked after TryLogin returns,
        /// whatever its outcome.
        /// </summary>
        async void BiometricAuthenticationSuccess()
        {
            BiometricUserSettings bioUserSettings = new BiometricUserSettings(this.PreviousUsername);
            await bioUserSettings.ReadFromStorage();
            await this.TryLogin(bioUserSettings.Username, bioUserSettings.Password);
            Analytics.TrackEvent("Login.Biometric.Success");
        }

        async void BiometricAuthenticationFailure(int code, string message)
        {
            // The cancel code ends without an alert or analytics event.
            if (code == (int)BiometricAuthenticationErrors.Canceled) return;

            await DisplayAlert(HxResources.LoginFailedAlertTextTitle, message, HxResources.OkText);
            Analytics.TrackEvent("Login.Biometric.Failure");
        }

        #region Login

        /// <summary>
        /// A null twoFactorType marks the first step. Success finishes the login, a first-step
        /// reply that asks for two-factor fills the method list, and anything else shows an alert.
        /// </summary>
        async Task TryLogin(string username, string password, TwoFactorType? twoFactorType = null, string twoFactorCode = null)
        {
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                await DoLogin(username, password, twoFactorType, twoFactorCode);

                if (LoginResult.Success)
                {
                    await FinishLogin();
                }
                else if (!twoFactorType.HasValue && LoginResult.TwoFactorNeeded)
                {
                    TwoFactorConfigurations = new ObservableCollection<TwoFactorConfiguration>(LoginResult.TwoFactorConfigurations);
                    // A single method is preselected before the view switch, because
                    // InitCurrentView for SubmitTwoFactor reads SelectedTwoFactorConfiguration to
                    // send the code.
                    if (LoginResult.TwoFactorConfigurations.Count.Equals(1))
                    {
                        SelectTwoFactor_ListView.SetValue(ListView.SelectedItemProperty, LoginResult.TwoFactorConfigurations[0]);
                        CurrentView = LoginPageViewType.SubmitTwoFactor;
                    }
                    else
                    {
                        CurrentView = LoginPageViewType.SelectTwoFactor;
                    }
                    
                }
                else
                {
                    // A failed first step shows the login failure text, and a failed code
                    // submission shows the two-factor failure text.
                    var message = !twoFactorType.HasValue ? HxResources.LoginFailedAlertText : HxResources.TwoFactorSubmitFailure;
                    await DisplayAlert(HxResources.LoginFailedAlertTextTitle, message, HxResources.OkText);
                }
            });
        }

        async Task DoLogin(string username, string password, TwoFactorType? twoFactorType, string twoFactorCode)
        {
            LoginRequest = new LoginRequest
            {
                Username = username,
                Password = password,
                TwoFactorType = twoFactorType.ToString(),
                TwoFactorCode = twoFactorCode
            };
            // A null reply from the API counts as a failed result, so callers can read LoginResult
            // without a null check.
            LoginResult = await ApiManager.Authentication.LoginAsync(LoginRequest) ?? new LoginResult { Success = false };
        }

        async Task FinishLogin()
        {
            // Saving the username comes before the biometric offer and navigation, so the next
            // load of this page shows it masked.
            UsernameChanged = false;
            HxContext.Current.Username = LoginRequest.Username;
            await SecureStorage.SetAsync(PreviousUsernameStorageKey, LoginRequest.Username);
            if (HxContext.Current.BiometricAuthEnabled && !HxContext.Current.IsImitatedLogin)
            {
                await MaybeRequestEnableBiometricAuthentication();
            }
            await NavigationController.Current.Login(LoginResult);
        }

        /// <summary>
        /// Enrolment is offered at most once per user after the offer is shown: later logins only
        /// copy Enabled into the context. Without hardware or configuration, Requested stays false
        /// and the offer returns on a later login.
        /// </summary>
        async Task MaybeRequestEnableBiometricAuthentication()
        {
            BiometricUserSettings bioUserSettings = new BiometricUserSettings(LoginRequest.Username);
            await bioUserSettings.ReadFromStorage();
            HxContext.Current.BiometricUserSettingsEnabled = bioUserSettings.Enabled;

            if (!bioUserSettings.Requested)
            {
                IBiometricAuthentication bioAuth = DependencyService.Get<IBiometricAuthentication>();
                if (bioAuth.IsHardwareDetected && bioAuth.IsConfigured)
                {
                    // A Yes answer enables biometric sign-in and a No disables it; either way the
                    // question is marked as asked.
                    bioUserSettings.Enabled = await DisplayAlert("", bioAuth.RequestUseText, HxResources.YesText, HxResources.NoText);
                    bioUserSettings.Requested = true;
                    HxContext.Current.BiometricUserSettingsEnabled = bioUserSettings.Enabled;
                    HxContext.Current.RemoveBiometricSetting = false;
                }

                // The username and password are written whenever the offer has not been marked as
                // asked, including after a No answer or when no hardware is found.
                bioUserSettings.Username = LoginRequest.Username;
                bioUserSettings.Password = LoginRequest.Password;
                await bioUserSettings.WriteToStorage();
            }
        }

        #endregion

        #region Events
        async void LoginButton_Clicked(object sender, EventArgs e)
        {
            // The entry holds masked text, so the stored full username is sent unless the user has
            // typed in the field.
            string usernameToTryLogin = UsernameEntry.Text;
            if (!UsernameChanged)
            {
                // With a null PreviousUsername the lifted comparison is false, so the entry text
                // is used.
                if (PreviousUsername?.Length > 0)
                {
                    usernameToTryLogin = PreviousUsername;
                }
            }

            await TryLogin(usernameToTryLogin, PasswordEntry.Text);
        }

        async void OnRetryBiometricButton_Clicked(object sender, EventArgs e)
        {
            await MaybeRequestBiometricAuthentication();
        }

        async void ForgotLink_Tapped(object sender, EventArgs e)
        {
            var pageRouter = new PageRouter();
            // The forgot-password page comes from the page router rather than being constructed
            // here.
            await Navigation.PushAsync(pageRouter.GetPage(PublicServices.Forgot));
        }

        async void SignupButton_Clicked(object sender, EventArgs e)
        {
            var pageRouter = new PageRouter();
            await Navigation.PushAsync(pageRouter.GetPage(PublicServices.Signup));
        }

        async void ViewIdCardButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new OfflineIDPage());
        }

        void UsernameEntry_TextChanged(object sender, EventArgs e)
        {
            UsernameChanged = true;
        }

        public async void AutologinButton_Clicked(object sender, EventArgs e)
        {
            var loginServiceInfo = HxContext.Current.PublicServices.Login;
            // An error is shown for other service types, and the web sign-in page is not pushed.
            if (!loginServiceInfo.ServiceTypeId.ToString().Equals(Constants.AutologinServiceTypeId))
            {
                // The login service must be the autologin type; otherwise an error is shown and no
                // page is pushed.
                ShowError();
                return;
            }

            var loginWebView = new LoginWebViewPage(loginServiceInfo);

            await NavigationController.Current.GetCurrentNavigation().PushAsync(loginWebView);
        }

        /// <summary>
        /// Enables Next and refreshes the two computed properties, which raise no change notices of
        /// their own.
        /// </summary>
        void ListView_ItemSelected(object sender, EventArgs e)
        {
            SelectTwoFactor_NextButton.IsEnabled = true;
            OnPropertyChanged(nameof(SelectedTwoFactorConfiguration));
            OnPropertyChanged(nameof(SubmitTwoFactor_DescriptionText));
        }

        protected void SelectTwoFactor_Cancel(object sender, EventArgs e)
        {
            CurrentView = LoginPageViewType.Login;
        }

        void SelectTwoFactor_Next(object sender, EventArgs e)
        {
            CurrentView = LoginPageViewType.SubmitTwoFactor;
        }

        async void SubmitTwoFactor_Next(object sender, EventArgs e)
        {
            // The code is submitted with the previous credentials and the selected type; a failure
            // shows the submit failure alert and stays on this view.
            await TryLogin(LoginRequest.Username, LoginRequest.Password, SelectedTwoFactorConfiguration.Type, TwoFactorCodeEntry.Text);
        }

        void SubmitTwoFactor_Cancel(object sender, EventArgs e)
        {
            // With one method the selection view was skipped, so cancelling goes back to the
            // credential form.
            if (LoginResult.TwoFactorConfigurations.Count.Equals(1))
            {
                CurrentView = LoginPageViewType.Login;
            }
            else
            {
                CurrentView = LoginPageViewType.SelectTwoFactor;
            }
        }

        void SubmitTwoFactor_Resend(object sender, EventArgs e)
        {
            // Resending uses the same path as entering the view, so methods that need no sent code
            // do nothing.
            SendCode(SelectedTwoFactorConfiguration);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Send-code methods show the masked channel in bold, followed by a note about the code;
        /// TOTP shows the authenticator text; any other type gives null.
        /// </summary>
        public FormattedString SubmitTwoFactor_DescriptionText
        {
            get
            {
                if (SelectedTwoFactorConfiguration == null)
                {
                    return null;
                }

                FormattedString descriptionText = null;
                if (SelectedTwoFactorConfiguration.SendCodeRequired)
                {
                    descriptionText = new FormattedString
                    {
                        Spans =
                    {
                        new Span {Text = HxResources.TwoFactorSubmitDescription_MaskedChannelPrefix},
                        new Span {Text = " "},
                        new Span {Text = SelectedTwoFactorConfiguration.MaskedChannel, FontAttributes = FontAttributes.Bold},
                        new Span {Text = Environment.NewLine},
                        new Span {Text = Environment.NewLine},
                        new Span {Text = HxResources.TwoFactorSubmitDescription_RequiresCode}
                    }
                    };
                }
                else if (SelectedTwoFactorConfiguration.Type == TwoFactorType.TOTP)
                {
                    descriptionText = new FormattedString
                    {
                        Spans =
                    {
                        new Span {Text = HxResources.TwoFactorSubmitDescription_Authenticator}
                    }
                    };
                }
                return descriptionText;
            }
        }
        #endregion

        public void InitCurrentView()
        {
            switch (CurrentView)
            {
                case LoginPageViewType.Login:
                    UsernameEntry.Focus();
                    return;
                case LoginPageViewType.SelectTwoFactor:
                    // Clearing the selection forces a fresh choice, and ListView_ItemSelected
                    // re-enables Next once an item is picked.
                    SelectTwoFactor_ListView.SetValue(ListView.SelectedItemProperty, null);
                    SelectTwoFactor_NextButton.IsEnabled = false;
                    return;
                case LoginPageViewType.SubmitTwoFactor:
                    // Entering the submit view sends the code right away; the resend controls
                    // appear only for methods that send one.
                    SendCode(SelectedTwoFactorConfiguration);
                    SubmitTwoFactor_ResendView.IsVisible = SelectedTwoFactorConfiguration.SendCodeRequired;
                    return;
                case LoginPageViewType.AutoLogin:
                    return;
            }
        }

        public void SendCode(TwoFactorConfiguration config)
        {
            // Methods that need no sent code, such as an authenticator, return before any request
            // is made.
            if (!config.SendCodeRequired) return;

            // The request pairs the username of the last LoginRequest with the SavedDataId of the
            // last LoginResult.
            var request = new SendCodeRequest
            {
                Username = LoginRequest.Username,
                TwoFactorType = config.Type,
                SavedDataId = LoginResult.SavedDataId
            };
            ApiManager.Authentication.SendCode(request);
        }

        private enum LoginPageViewType
        {
            Login,
            SelectTwoFactor,
            SubmitTwoFactor,
            AutoLogin
        }

        // Item layout of the two-factor selection list.
        private DataTemplate CreateTwoFactorItemTemplate()
        {
            // Each cell is a single left-aligned label bound to the whole item through
            // TwoFactorConfigurationLabelConverter.
            return new DataTemplate(() =>
            {
                Label label = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                label.SetBinding(Label.TextProperty,
                    new Binding(".", converter: new TwoFactorConfigurationLabelConverter()));

                StackLayout layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 5, 0, 0)
                };
                layout.Children.Add(label);

                return new ViewCell { View = layout };
            });
        }
    }

    /// <summary>
    /// Builds a list label: null gives an empty string, TOTP gives the authenticator text, and
    /// other types join TypeName and MaskedChannel, so "SMS" and "***12" become "SMS ***12".
    /// </summary>
    public class TwoFactorConfigurationLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null) return "";

            TwoFactorConfiguration tfc = value as TwoFactorConfiguration;
            switch (tfc.Type)
            {
                case TwoFactorType.TOTP:
                    return HxResources.TwoFactorSelectAuthenticatorDescription;
                default:
                    return tfc.TypeName + " " + tfc.MaskedChannel;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // The binding is one-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
