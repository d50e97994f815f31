/*
 * A WebView for the sign-in page. It holds a cookie container, an error flag, and the current and
 * SSO URLs as change-notifying properties that skip ordinal-equal values. Errors hide the view and
 * the LoginWebViewPage overlay before the navigation error is shown. DoLogin turns a session id
 * and key into a successful LoginResult and hands it to NavigationController.Login.
 */
using System.Net;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Pages;
using Xamarin.Forms;

namespace RalneNix.Views
{
    public class LoginWebView : WebView
    {
        public static readonly BindableProperty CookiesProperty =
            BindableProperty.Create(
                propertyName: "Cookies",
                returnType: typeof(CookieContainer),
                declaringType: typeof(LoginWebView),
                defaultValue: null
            );

        bool _hasError;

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

        public CookieContainer Cookies
        {
            get => (CookieContainer)GetValue(CookiesProperty);
            set
            {
                if (Equals(Cookies, value))
                    return;

                SetValue(CookiesProperty, value);
                OnPropertyChanged(nameof(Cookies));
            }
        }

        private string _currentUrl;

        public string CurrentUrl {
            get => _currentUrl;
            set {
                if (string.Equals(_currentUrl, value, System.StringComparison.Ordinal))
                    return;

                _currentUrl = value;
                OnPropertyChanged(nameof(CurrentUrl));
            }
        }

        public LoginWebView()
        {
            Cookies = new CookieContainer();
        }

        private string _ssoUrl;

        public string SSOUrl
        {
            get => _ssoUrl;
            set
            {
                if (string.Equals(_ssoUrl, value, System.StringComparison.Ordinal))
                    return;

                _ssoUrl = value;
                OnPropertyChanged(nameof(SSOUrl));
            }
        }


        /// <summary>
        /// Precondition: the current page must be a LoginWebViewPage, because the cast result is
        /// used without a null check.
        /// </summary>
        public void OnRequestError()
        {
            HasError = true;
            Opacity = 0;
            var currentPage = NavigationController.Current.GetCurrentPage();
            var loginPage = currentPage as LoginWebViewPage;
            loginPage.HideLoadingOverlay();
            NavigationController.Current.ShowError();
        }

        /// <summary>
        /// Static, so it needs no view instance. sid must be GUID text or the Guid constructor
        /// throws. As an async void method, it gives the caller no task to await or catch from.
        /// </summary>
        public static async void DoLogin(string sid, string skey)
        {
            var loginResult = new LoginResult
            {
                SessionID = new System.Guid(sid),
                SessionKey = skey,
                Success = true,
            };


            await NavigationController.Current.Login(loginResult);
        }
    }
}
