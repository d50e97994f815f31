/*
 * Hosts a CookieWebView on Android. On the first non-null element it enables geolocation, installs
 * a page client, a chrome client and a download listener, copies the element's cookies for the
 * configured hostname into the Android cookie store, and then loads the element's service URL. The
 * nested page client keeps a small state (initial load, loaded, logging in, error). For each link
 * the page follows, that state decides whether the native view loads it, the element pushes a page
 * for another service, the system browser opens it, or a login starts. Navigation events reach the
 * element through its controller, and each finished page gets the element's scripts injected
 * before the element is told it has loaded.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Views;
using Xamarin.Essentials;
using System.Net;
using RalneNix.Droid.ViewRenderers;
using Java.Interop;

[assembly: ExportRenderer(typeof(CookieWebView), typeof(CookieWebViewRenderer))]
namespace RalneNix.Droid.ViewRenderers
{
    public class CookieWebViewRenderer : WebViewRenderer
    {
        public bool _ignoreSourceChanges;
        /// <summary>
        /// Set at the end of Initialize, so a later element change does not reinstall the clients,
        /// copy the cookies again or reload the page.
        /// </summary>
        bool initialized;
        private WebViewDownloadListener downloadListener;

        /// <summary>
        /// The element seen through the controller interface, used to send Navigating and Navigated
        /// events to the Forms side.
        /// </summary>
        public IWebViewController ElementController => Element;

        /// <summary>
        /// Null when there is no element or the element is of another type.
        /// </summary>
        public CookieWebView CookieWebView => Element as CookieWebView;

        public CookieWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            // Only a new element triggers setup; when NewElement is null nothing is torn down.
            if (e.NewElement != null)
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            if (initialized) { return; }

            Control.Settings.SetGeolocationEnabled(true); // Enable location

            Control.SetWebViewClient(new WebClient(this));
            Control.SetWebChromeClient(new ChromeClient());
            downloadListener = new WebViewDownloadListener(this);
            Control.SetDownloadListener(downloadListener);

            // Cookies are written and flushed before LoadUrl, so the first request for the service
            // URL already carries them.
            InitCookies();
            Control.LoadUrl(CookieWebView.ServiceInfo.Url);
            initialized = true;
        }

        private void InitCookies()
        {
            // The hostname is read as a string from the app resources; a missing key or a string
            // that is not an absolute URI throws here.
            var hostname = new Uri((string)App.Current.Resources["Hostname"]);
            var cookieManager = Android.Webkit.CookieManager.Instance;
            cookieManager.SetAcceptThirdPartyCookies(Control, true);
            var cookies = CookieWebView.Cookies.GetCookies(hostname);
            // Passed by ref, so AddCustomCookies can extend or replace the collection before the
            // copy loop.
            CookieHelper.AddCustomCookies(ref cookies);
            foreach (Cookie cookie in cookies)
            {
                // Each cookie is stored under its own Domain, in the header form that CookieHelper
                // builds.
                cookieManager.SetCookie(cookie.Domain, CookieHelper.CookieHeaderString(cookie));
            }
            cookieManager.Flush();
        }

        public void OnRequestError()
        {
            CookieWebView?.OnRequestError();
        }

        public void OnLoaded()
        {
            CookieWebView?.OnLoaded();
        }

        internal class ChromeClient : WebChromeClient
        {
            public async override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                // Requests when-in-use location permission and passes the outcome to the page;
                // retain is false, so the WebView does not remember the decision.
                var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                callback?.Invoke(origin, status == PermissionStatus.Granted, false);
            }

        }

        class WebClient : WebViewClient
        {
            /// <summary>
            /// The default value is InitialPageLoading. OnPageFinished moves to PageLoaded unless
            /// the state is LoggingIn, the signup-to-login branch sets LoggingIn, and
            /// OnReceivedError sets Error.
            /// </summary>
            enum States
            {
                InitialPageLoading,
                PageLoaded,
                LoggingIn,
                Error,
            }

            PublicServices PublicServices => _renderer.CookieWebView.PublicServices;
            readonly CookieWebViewRenderer _renderer;
            States state;
            public WebClient(CookieWebViewRenderer renderer)
            {
                _renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
            }

            [Obsolete]
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                // With no element there is nothing to route through, so the view loads the URL
                // itself.
                if (_renderer.Element == null)
                {
                    return false;
                }

                var navArgs = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                _renderer.ElementController.SendNavigating(navArgs);
                // The branches below compare this ServiceId and ServiceTypeId with the element's
                // current ServiceInfo.
                ServiceInfo serviceInfo = _renderer.CookieWebView.GetServiceInfo(url);
                if (serviceInfo == null)
                {   // Non-standard url (e.g. a pdf). No service info.
                    return true;
                }

                // The type id is compared as text against the constant. A logout link is pushed as
                // a page by the element and is not loaded here.
                if (serviceInfo.ServiceTypeId.ToString() == Constants.LogoutServiceTypeId)
                {
                    _renderer.CookieWebView.PushPage(serviceInfo);
                    return true;
                }

                // During the first load every redirect loads in place. The element's ServiceInfo
                // follows a redirect onto another service, so later comparisons use the service
                // actually shown.
                if (state == States.InitialPageLoading)
                {
                    if (_renderer.CookieWebView.ServiceInfo.ServiceId != serviceInfo.ServiceId)
                    {
                        _renderer.CookieWebView.ServiceInfo = serviceInfo;
                    }
                    return false;
                }
                else if (state == States.PageLoaded)
                {
                    if (serviceInfo.ServiceId == _renderer.CookieWebView.ServiceInfo.ServiceId)
                    {
                        return false;
                    }

                    // Forms file downloads
                    if (url.Contains("/Utils/SFile.ashx"))
                    {
                        return false;
                    }

                    // Non-standard url (e.g. an external link).
                    // We open in the default browser.
                    if (serviceInfo.ServiceId == Guid.Empty)
                    {
                        Android.Net.Uri uri = Android.Net.Uri.Parse(url);
                        var intent = new Intent(Intent.ActionView, uri);
                        (Forms.Context as MainActivity).StartActivity(intent);

                        // Navigated is sent here because this view loads no page that would raise
                        // it.
                        var navigatedArgs = new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success);
                        _renderer.ElementController.SendNavigated(navigatedArgs);
                        return true;
                    }

                    // Is the URL using the same services as the current one?
                    if (serviceInfo.ServiceId != _renderer.CookieWebView.ServiceInfo.ServiceId)
                    {
                        // Going from mpd to mhms introduces a session state change. 
                        // For that, extra work is needed. We need to force mhms to log in.
                        if (_renderer.CookieWebView.ServiceInfo.ServiceTypeId == PublicServices.Signup.ServiceTypeId
                            && serviceInfo.ServiceTypeId == PublicServices.Login.ServiceTypeId)
                        {
                            // While LoggingIn, OnPageFinished returns early and sends no events.
                            state = States.LoggingIn;
                            var hostname = (string)App.Current.Resources["Hostname"];
                            // The WebView's cookie header is copied back into the element's
                            // CookieContainer; semicolons become commas because SetCookies expects
                            // a comma-separated list.
                            string cookieHeader = Android.Webkit.CookieManager.Instance.GetCookie(hostname).Replace(';', ',');
                            _renderer.CookieWebView.Cookies.SetCookies(new Uri(hostname), cookieHeader);
                            _renderer.CookieWebView.TryLogin();
                            return true;
                        }

                        // For another service, the element pushes a page for it, this view stays
                        // where it is, and the navigation is reported as complete.
                        _renderer.CookieWebView.PushPage(serviceInfo);
                        var navigatedArgs = new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success);
                        _renderer.ElementController.SendNavigated(navigatedArgs);
                        return true;
                    }

                }

                // Reached for links seen in the LoggingIn or Error state, and for a same-service
                // link while PageLoaded that gets past the first service id check. The view does
                // not load them, and the state is left as it is.
                return true;
            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
            {
                // A link that passes through ShouldOverrideUrlLoading and is then loaded raises
                // Navigating twice, once there and once here.
                if (_renderer.ElementController != null)
                {
                    WebNavigatingEventArgs e = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    _renderer.ElementController.SendNavigating(e);
                }
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                if (state == States.LoggingIn)
                {
                    return;
                }

                // While the element reports an error, no events are sent and no scripts run, but
                // the state below still becomes PageLoaded.
                if (_renderer.CookieWebView != null && !_renderer.CookieWebView.HasError)
                {
                    var navArgs = new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success);
                    _renderer.ElementController.SendNavigated(navArgs);

                    // Runs after every finished page: the CSS script first, then the indicator
                    // script, and only then the element's OnLoaded.
                    view.EvaluateJavascript(_renderer?.CookieWebView.GlobalCssInjectScript, null);
                    view.EvaluateJavascript(_renderer?.CookieWebView.AppIndicatorScript, null);
                    _renderer.OnLoaded();
                }
                state = States.PageLoaded;
            }

            public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError errorResponse)
            {
                // Once in Error, every later link reaches the end of ShouldOverrideUrlLoading and
                // is not loaded.
                state = States.Error;
                _renderer.OnRequestError();
            }

            public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, SslError error)
            {
                // Cancels the request on every SSL error, so a page with a certificate problem
                // does not load.
                handler.Cancel();
            }
        }
    }
}
