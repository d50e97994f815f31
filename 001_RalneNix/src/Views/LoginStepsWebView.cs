/*
 * A WebView for the login-steps page. Load or Initialize must run first: each fetches the user for
 * the home system service and stores that user's status in OriginalUserStatus, which
 * GetLoginStepsUrl appends as the us query value. Load then invokes ImplementationLoadMethod, so
 * that delegate must be assigned before Load or the call throws. FinishLogin ends the flow on the
 * private master page, and ReturnToLogin ends it by logging out.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.Core;
using RalneNix.Models;
using Xamarin.Forms;

namespace RalneNix.Views
{
    public class LoginStepsWebView : WebView
    {

        public static readonly BindableProperty CookiesProperty =
            BindableProperty.Create(
                propertyName: nameof(Cookies),
                returnType: typeof(CookieContainer),
                declaringType: typeof(LoginStepsWebView),
                defaultValue: null
            );

        bool _hasError;

        public string AppIndicatorScript = "HX_MOBILE_VERSION = 3.0;";

        string BaseUrl = "publicservice/loginv1/loginsteps.aspx";
        public Action ImplementationLoadMethod;
        public async Task Load(ApiManager apiManager)
        {
            this.OriginalUserStatus = ((await apiManager.User.GetUserAsync(HxContext.Current.SystemServices.Home.ServiceId)).Status);
            ImplementationLoadMethod();
        }
        public async Task Initialize(ApiManager apiManager)
        {
            this.OriginalUserStatus = ((await apiManager.User.GetUserAsync(HxContext.Current.SystemServices.Home.ServiceId)).Status);
        }

        public bool HasError
        {
            get => _hasError;
            set
            {
                if (_hasError == value)
                    return;

                _hasError = value;
                OnPropertyChanged(nameof(HasError));
            }
        }

        public string GlobalCssInjectScript =>
            string.Format(Constants.CssInjectScriptFormat, Constants.WebviewGlobalCss);

        public PublicServices PublicServices => HxContext.Current.PublicServices;

        uint originalUserStatus;

        public uint OriginalUserStatus
        {
            get => originalUserStatus;
            private set
            {
                if (originalUserStatus == value)
                    return;

                originalUserStatus = value;
                OnPropertyChanged(nameof(OriginalUserStatus));
            }
        }


        /// <summary>
        /// Computed rather than stored, so every read creates a new container. It stays empty
        /// unless the shared login result reports Success. In that case it carries sid, skey and an
        /// HxPageMode cookie set to bare, all with path / and the hostname's host as domain.
        /// </summary>
        public CookieContainer Cookies
        {
            get
            {
                var cookieContainer = new CookieContainer();
                var loginResult = HxContext.Current.ApiManagerConnectionInfo?.LoginResult;
                var hostname = HxContext.Current.ApiManagerConnectionInfo?.Hostname;

                if (loginResult?.Success == true)
                {
                    // Hostname must be an absolute URI string or the Uri constructor throws.
                    // SessionID is read through .Value, so a successful result without a session
                    // id throws too.
                    var uri = new System.Uri(hostname);

                    cookieContainer.Add(uri, new Cookie("sid", loginResult.SessionID.Value.ToString(), "/", uri.Host));
                    cookieContainer.Add(uri, new Cookie("skey", loginResult.SessionKey, "/", uri.Host));
                    cookieContainer.Add(uri, new Cookie("HxPageMode", "bare", "/", uri.Host));
                }

                return cookieContainer;
            }
        }
        public LoginStepsWebView()
        {
            Opacity = 1;
        }

        public void OnRequestError()
        {
            HasError = true;
            Opacity = 0;
            NavigationController.Current.ShowError();
        }

        public void OnLoaded()
        {
            Opacity = 1;
        }

        /// <summary>
        /// Example: with OriginalUserStatus 2, the URL that HxURL.UrlBuilder returns for BaseUrl
        /// and the Login service gets &amp;us=2 appended. The uint is cast to int, so a status
        /// above int.MaxValue would print negative.
        /// </summary>
        public string GetLoginStepsUrl()
        {
            return $"{HxURL.UrlBuilder(BaseUrl, PublicServices.Login)}&us={(int)OriginalUserStatus}";
        }

        /// <summary>
        /// A case-insensitive substring test, so BaseUrl counts as a match anywhere in the URL.
        /// </summary>
        public bool IsLoginStepsUrl(string url)
        {
            return url.ToLower().Contains(BaseUrl.ToLower());
        }

        public ServiceInfo GetServiceInfo(string url)
        {
            return HxContext.Current.ApiManager.Navigation.GetServiceInfo(url);
        }


        public void FinishLogin()
        {
            NavigationController.Current.SetPrivateMasterPage();
        }

        public async void ReturnToLogin()
        {
            NavigationController.Current.LogOut();
        }
    }
}
