/*
 * Android renderer for LoginStepsWebView. When the first element is attached, it installs a custom
 * WebViewClient, copies the view's cookies for the configured host into the WebView cookie store,
 * and subscribes to the view's load event so that the shared view can trigger loading of the
 * login-steps URL. The nested client watches navigations: URLs that resolve to a non-login service
 * end the login, unresolved URLs are blocked, and page-finished and error callbacks are forwarded
 * to the view.
 */
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Webkit;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Views;
using RalneNix.Droid.ViewRenderers;

[assembly: ExportRenderer(typeof(LoginStepsWebView), typeof(LoginStepsWebViewRenderer))]
namespace RalneNix.Droid.ViewRenderers
{
    public class LoginStepsWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {

        /// <summary>
        /// Never reset, so setup and the event subscription happen once per renderer instance.
        /// </summary>
        bool initialized;
        public IWebViewController ElementController => Element;

        public LoginStepsWebView LoginStepsWebView => Element as LoginStepsWebView;

        public LoginStepsWebViewRenderer(Android.Content.Context context)
          : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                Initialize();
            }
        }

        void Initialize()
        {
            if (initialized)
                return;

            Control.SetWebViewClient(new WebClient(this));
            InitCookies();
            // Loading is deferred until the view raises this event, not started here.
            LoginStepsWebView.ImplementationLoadMethod += DoLoad;
            initialized = true;
        }

        void DoLoad()
        {
            Control.LoadUrl(LoginStepsWebView.GetLoginStepsUrl());
        }

        void InitCookies()
        {
            var HostUri = new Uri((string)Xamarin.Forms.Application.Current.Resources["Hostname"]);
            var cookieManager = CookieManager.Instance;
            // Third-party cookies are enabled on this specific WebView control.
            cookieManager.SetAcceptThirdPartyCookies(Control, true);

            // Add existing cookies to the Cookie Monster
            CookieCollection cookies = LoginStepsWebView.Cookies.GetCookies(HostUri);
            foreach (Cookie cookie in cookies)
                cookieManager.SetCookie(cookie.Domain, CookieHelper.CookieHeaderString(cookie));
            // Flush persists the cookies before the first page request.
            cookieManager.Flush();
        }

        public void OnRequestError()
        {
            LoginStepsWebView?.OnRequestError();
        }

        public void OnLoaded()
        {
            LoginStepsWebView?.OnLoaded();
        }

        class WebClient : Android.Webkit.WebViewClient
        {
            enum States
            {
                InitialPageLoading,
                PageLoaded,
                LoggingIn,
                Error
            }

            /// <summary>
            /// Starts at InitialPageLoading; the handlers below move it to PageLoaded or Error.
            /// </summary>
            States state = States.InitialPageLoading;

            PublicServices PublicServices => _renderer.LoginStepsWebView.PublicServices;

            public WebClient(LoginStepsWebViewRenderer renderer)
            {
                if (renderer == null)
                    throw new ArgumentNullException("renderer");

                _renderer = renderer;
            }
            [Obsolete]
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                // Returning false lets the WebView load the URL itself; true cancels the load.
                if (_renderer.Element == null)
                    return false;

                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                _renderer.ElementController.SendNavigating(args);

                var serviceInfo = _renderer.LoginStepsWebView.GetServiceInfo(url);
                // URLs that map to no service are blocked.
                if (serviceInfo == null)
                    return true;

                if (serviceInfo.ServiceTypeId.ToString() != Constants.LoginServiceTypeId)
                {
                    // Reaching any service other than the login service ends the login flow, and
                    // the WebView does not follow that URL.
                    _renderer.LoginStepsWebView.FinishLogin();
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
            {
                if (_renderer.ElementController != null)
                {
                    var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    _renderer.ElementController.SendNavigating(args);
                }
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                // While logging in, finish events are not reported to the view.
                if (state == States.LoggingIn)
                    return;

                state = States.PageLoaded;
                _renderer.OnLoaded();
            }

            public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError errorResponse)
            {
                // Any resource error, including one for a sub-resource, marks the client as failed
                // and notifies the view.
                state = States.Error;
                _renderer.OnRequestError();
            }

            public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                // Any certificate error cancels the request instead of proceeding.
                handler.Cancel();
            }

            LoginStepsWebViewRenderer _renderer;
        }
    }
}
