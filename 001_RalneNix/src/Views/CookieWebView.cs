/*
 * Hosts service pages in a WebView that keeps a cookie container, an error flag and a script that
 * injects CSS to hide export and print links. Its methods tie the view to the shared HxContext and
 * NavigationController. Request errors hide the view and the HxWebView page's overlay. PushPage
 * routes a target service to a page and then either resets the root, unwinds the stack to a page
 * already showing that service, or pushes a new page. TryLogin rebuilds a session from the sid and
 * skey cookies and checks it with the API before logging in or out.
 */
using System.Net;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Pages;
using Xamarin.Forms;

namespace RalneNix.Views
{
    public class CookieWebView : WebView
    {
        public static readonly BindableProperty CookiesProperty =
            BindableProperty.Create(
                propertyName: "Cookies",
                returnType: typeof(CookieContainer),
                declaringType: typeof(CookieWebView),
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

        public ServiceInfo ServiceInfo;

        public string GlobalCssInjectScript =>
            string.Format(Constants.CssInjectScriptFormat, Constants.WebviewGlobalCss);

        public PublicServices PublicServices => HxContext.Current.PublicServices;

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

        public string AppIndicatorScript = "HX_MOBILE_VERSION = 3.0;";

        public CookieWebView()
        {
            // Starts with an empty container, so Cookies is not null unless it is set to null
            // later.
            Cookies = new CookieContainer();
        }

        /// <summary>
        /// Precondition: the current page must be an HxWebView, because the cast result is used
        /// without a null check. OnLoaded undoes the hiding by restoring full opacity.
        /// </summary>
        public void OnRequestError()
        {
            HasError = true;
            Opacity = 0;
            var currentPage = NavigationController.Current.GetCurrentPage();
            var hxWebViewPage = currentPage as HxWebView;
            hxWebViewPage.HideLoadingOverlay();
            NavigationController.Current.ShowError();
        }

        public void OnLoaded()
        {
            Opacity = 1;
        }

        public ServiceInfo GetServiceInfo(string url)
        {
            return HxContext.Current.ApiManager.Navigation.GetServiceInfo(url);
        }

        public async void PushPage(ServiceInfo pageServiceInfo)
        {
            // Checks the view's own ServiceInfo field rather than pageServiceInfo, so that field
            // must be set. When it holds the login service type, the call logs out and builds no
            // page.
            if (ServiceInfo.ServiceTypeId.ToString() == (Constants.LoginServiceTypeId))
                NavigationController.Current.LogOut();
            else
            {

                var pageRouter = new PageRouter();
                var page = pageRouter.GetPage(pageServiceInfo);

                // A home-type target replaces the whole navigation with the new page instead of
                // stacking it.
                if (pageServiceInfo.ServiceTypeId.ToString() == (Constants.HomeServiceTypeId))
                {
                    await NavigationController.Current.SetRootPageAsync(page);
                    return;
                }
                else
                {
                    // Only HxWebView pages are compared, by the ServiceId of their browser. The
                    // first match from the bottom of the stack leads to unwinding and a return,
                    // and the page just built is discarded. With no match, the new page is pushed
                    // on this view's Navigation.
                    foreach (var item in Navigation.NavigationStack)
                        if (item is HxWebView hxWebView)
                            if (hxWebView.HxWebViewBrowser.ServiceInfo.ServiceId.Equals(pageServiceInfo.ServiceId))
                            {
                                bool stop = item == Navigation.NavigationStack[Navigation.NavigationStack.Count - 1];
                                // Pops until the root is reached, the top is not an HxWebView, or
                                // the top shows the target service. Example: with [root, A, B, C]
                                // and target A, this pops C, then B, and stops on A; with target C
                                // nothing is popped.
                                while (!stop)
                                {
                                    await NavigationController.Current.PopAsync();
                                    var nav = NavigationController.Current.GetCurrentNavigation().NavigationStack;
                                    hxWebView = nav[nav.Count - 1] as HxWebView;
                                    stop = nav.Count == 1 || hxWebView is null || hxWebView.HxWebViewBrowser.ServiceInfo.ServiceId.Equals(pageServiceInfo.ServiceId);
                                }

                                return;
                            }

                    await Navigation.PushAsync(page);
                }
            }
        }
        public async void TryLogin()
        {
            var rootAddress = (string)Application.Current.Resources["Hostname"];
            // Cookies are looked up for the Hostname resource URI. The name indexer returns null
            // for a missing cookie, so if either value is absent the user is logged out.
            var cookies = Cookies.GetCookies(new System.Uri(rootAddress));
            var sessionIdValue = cookies["sid"]?.Value;
            var sessionKeyValue = cookies["skey"]?.Value;

            if (sessionIdValue is null || sessionKeyValue is null)
            {
                await NavigationController.Current.LogOut();
                return;
            }

            // The session is stored in the shared connection info before the check, and Success
            // stays unset until the API accepts it. A sid that is not GUID text makes the Guid
            // constructor throw.
            HxContext.Current.ApiManagerConnectionInfo.LoginResult = new LoginResult
            {
                SessionID = new System.Guid(sessionIdValue),
                SessionKey = sessionKeyValue
            };

            var publicServices = HxContext.Current.PublicServices;
            var result = await HxContext.Current.ApiManager.Navigation.GetSystemServicesAsync(publicServices.Login.ServiceId);

            if (result.IsValid)
            {
                HxContext.Current.ApiManagerConnectionInfo.LoginResult.Success = true;
                await NavigationController.Current.Login(HxContext.Current.ApiManagerConnectionInfo.LoginResult);
            }
            else
                await NavigationController.Current.LogOut();
        }
    }
}
