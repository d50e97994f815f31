/*
 * Hosts a LoginWebView on Android for a single-sign-on page. On the first non-null element it
 * installs a page client, lets the view accept third-party cookies, loads the SSO URL and reports
 * Navigating to the element. Each finished page updates the back and forward flags, marks the
 * renderer Loaded, copies the sid and skey cookies for the configured hostname into the element's
 * cookie container, and injects a script that calls back after a short delay. That callback
 * arrives through a JavaScript interface object and runs LoadComplete only while the state is
 * still Loaded, so a navigation that starts in the meantime suppresses it.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Webkit;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using RalneNix.Droid.ViewRenderers;
using RalneNix.Views;

[assembly: ExportRenderer(typeof(LoginWebView), typeof(LoginWebViewRenderer))]
namespace RalneNix.Droid.ViewRenderers
{
    public class LoginWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// InitialPageLoading is the default; the page client sets Loading when a link is followed
        /// and Loaded when a page finishes.
        /// </summary>
        public enum States
        {
            InitialPageLoading,
            Loading,
            Loaded,
            Error,
        }
        /// <summary>
        /// Volatile because PageLoadComplete reads it on the JavaScript bridge thread, while the
        /// page client writes it on the UI thread.
        /// </summary>
        public volatile States State;
        DelayedLoadingScreenInterface loadingScreenInterface;

        public LoginWebView LoginWebView => Element as LoginWebView;

        bool initialized;

        public LoginWebViewRenderer(Context context) : base(context)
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

        private void Initialize()
        {
            if (initialized) { return; }

            Control.SetWebViewClient(new WebClient(this));

            // Created before the first LoadUrl, because an object added with
            // AddJavascriptInterface only becomes visible to pages loaded after it is added.
            loadingScreenInterface = new DelayedLoadingScreenInterface(this) { Callback = LoadComplete };

            InitCookies();

            Control.LoadUrl(LoginWebView.SSOUrl);

            // Navigating is sent here by hand because LoadUrl does not go through
            // ShouldOverrideUrlLoading.
            var navArgs = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = LoginWebView.SSOUrl }, LoginWebView.SSOUrl);
            Element.SendNavigating(navArgs);

            initialized = true;
        }

        private void InitCookies()
        {
            var cookieManager = Android.Webkit.CookieManager.Instance;
            cookieManager.SetAcceptThirdPartyCookies(Control, true);
            cookieManager.Flush();
        }

        public void OnRequestError()
        {
            LoginWebView?.OnRequestError();
        }

        public void LoadComplete()
        {
            // The event carries an empty URL; OnPageFinished stores the real page URL separately
            // in LoginWebView.CurrentUrl.
            var url = "";
            var navArgs = new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success);
            Element.SendNavigated(navArgs);
        }

        class WebClient : WebViewClient
        {
            readonly LoginWebViewRenderer _renderer;
            protected internal IWebViewController ElementController => _renderer.Element;
            public WebClient(LoginWebViewRenderer renderer)
            {
                _renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
            }

            [Obsolete]
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                if (_renderer.Element == null)
                {
                    return false;
                }

                // tel: links go to the system through a view intent and are not loaded. State and
                // events are left unchanged.
                if (url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse(url);
                    var intent = new Intent(Intent.ActionView, uri);
                    (Forms.Context as MainActivity).StartActivity(intent);
                    return true;
                }

                // Setting Loading here makes a delayed callback still pending from the previous
                // page do nothing.
                _renderer.State = LoginWebViewRenderer.States.Loading;
                var navArgs = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                _renderer.Element.SendNavigating(navArgs);
                return false;
            }

            public void ExtractSessionCookies()
            {
                var hostname = (string)App.Current.Resources["Hostname"];
                var uri = new Uri(hostname);

                // Both values must be found. For example, the header "sid=a; skey=b" adds sid=a
                // and skey=b, while a header holding only sid adds nothing.
                var sid = GetCookieValue("sid");
                var skey = GetCookieValue("skey");

                if (sid != null && skey != null)
                {
                    _renderer.LoginWebView.Cookies.Add(uri, new Cookie("sid", sid));
                    _renderer.LoginWebView.Cookies.Add(uri, new Cookie("skey", skey));
                }
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                if (_renderer.LoginWebView != null && !_renderer.LoginWebView.HasError)
                {
                    ElementController.CanGoBack = _renderer.Control.CanGoBack();
                    ElementController.CanGoForward = _renderer.Control.CanGoForward();

                    _renderer.State = States.Loaded;
                    ExtractSessionCookies();
                    // Injected on every finished page, so a redirect chain schedules several
                    // callbacks; only those arriving while State is Loaded have any effect.
                    _renderer.loadingScreenInterface.AttachCompletionHandler();
                    _renderer.LoginWebView.CurrentUrl = url;
                }
            }

            private string GetCookieValue(string key)
            {
                var cookieManager = Android.Webkit.CookieManager.Instance;
                var hostname = (string)App.Current.Resources["Hostname"];
                var cookies = cookieManager.GetCookie(hostname);

                if (cookies == null) { return null; }

                // The value is everything after "key=" up to the next semicolon. The key goes into
                // the pattern as it is, and the first match in the header wins.
                Match match = Regex.Match(cookies, key + "=([^;]*)");
                if (!match.Success) { return null; }

                return match.Groups[1].Value;
            }

            public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError errorResponse)
            {
                // Only these two codes are ignored; any other error is passed to the element.
                if ((int)errorResponse.ErrorCode == -15 // ERROR_TOO_MANY_REQUESTS
                    || (int)errorResponse.ErrorCode == -10) // ERROR_UNSUPPORTED_SCHEME
                {
                    return;
                }
                _renderer.OnRequestError();
            }

            public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, SslError error)
            {
                // Cancels the request on every SSL error, so a page with a certificate problem
                // does not load.
                handler.Cancel();
            }

        }

        class DelayedLoadingScreenInterface : Java.Lang.Object
        {
            /// <summary>
            /// The page reaches this object under this name, which InjectScript also uses.
            /// </summary>
            const string JavascriptInterfaceName = "HxLoadingScreenInterface";
            readonly LoginWebViewRenderer _renderer;
            public Action Callback { private get; set; }
            /// <summary>
            /// Delay in milliseconds before the page calls back; the default 250 yields
            /// window.setTimeout(..., 250).
            /// </summary>
            public int LoadScreenDelayMilliseconds = 250;
            string InjectScript => $@"
                        window.setTimeout(function(){{
                            {JavascriptInterfaceName}.PageLoadComplete();
                        }},{LoadScreenDelayMilliseconds});
                    ";

            public DelayedLoadingScreenInterface(LoginWebViewRenderer renderer)
            {
                _renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
                // The object is exposed to the page under JavascriptInterfaceName, which the
                // injected script calls by that name.
                renderer.Control.AddJavascriptInterface(this, JavascriptInterfaceName);
            }

            [Export]
            [JavascriptInterface]
            public void PageLoadComplete()
            {
                // A callback scheduled before a newer navigation finds the state at Loading and is
                // dropped.
                if (_renderer.State == LoginWebViewRenderer.States.Loaded)
                {
                    Callback?.Invoke();
                }
            }

            public void AttachCompletionHandler()
            {
                // Runs through the Forms element rather than the native view, and the returned
                // task is not awaited.
                _renderer.Element.EvaluateJavaScriptAsync(InjectScript);
            }

        }

    }

}
