/*
 * Android renderer for RedirectWebView. On first attach it installs a custom WebViewClient and a
 * PDF download listener, seeds the cookie store with the host cookies plus custom cookies, and
 * loads the view's frame URL right away. Links back to the configured host that resolve to a
 * service are turned into a root-page change instead of being loaded in the WebView.
 */
using System;
using Xamarin.Forms.Platform.Android;
using Android.Webkit;
using RalneNix.Views;
using RalneNix.Core;

[assembly: Xamarin.Forms.ExportRenderer(typeof(RedirectWebView), typeof(RalneNix.Droid.ViewRenderers.RedirectWebViewRenderer))]
namespace RalneNix.Droid.ViewRenderers
{
    public class RedirectWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        bool initialized;
        /// <summary>
        /// Held for the renderer's lifetime after being passed to the control.
        /// </summary>
        WebViewDownloadListener downloadListener;
        public RedirectWebView RedirectWebView => Element as RedirectWebView;

        public RedirectWebViewRenderer(Android.Content.Context context)
          : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
                Initialize();
        }

        void Initialize()
        {
            if (initialized)
                return;

            Control.SetWebViewClient(new WebClient(this));
            downloadListener = new WebViewDownloadListener(this);
            Control.SetDownloadListener(downloadListener);
            InitCookies();
            // Cookies are flushed in InitCookies before this first request.
            Control.LoadUrl(RedirectWebView.GetFrameUrl());
            initialized = true;
        }

        void InitCookies()
        {
            var HostUri = new Uri((string)Xamarin.Forms.Application.Current.Resources["Hostname"]);
            var cookieManager = CookieManager.Instance;
            cookieManager.SetAcceptThirdPartyCookies(Control, true);
            var cookies = RedirectWebView.Cookies.GetCookies(HostUri);
            // Passed by ref, so the helper may replace the collection as well as add to it.
            CookieHelper.AddCustomCookies(ref cookies);
            foreach (System.Net.Cookie cookie in cookies)
            {
                cookieManager.SetCookie(cookie.Domain, CookieHelper.CookieHeaderString(cookie));
            }
            cookieManager.Flush();
        }

        public void OnRequestError()
        {
            RedirectWebView?.OnRequestError();
        }

        class WebClient : Android.Webkit.WebViewClient
        {
            RedirectWebViewRenderer _renderer;

            public WebClient(RedirectWebViewRenderer renderer)
            {
                if (renderer == null)
                    throw new ArgumentNullException("renderer");

                _renderer = renderer;
            }

            [Obsolete]
            public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, string url)
            {
                // Only URLs under the configured host are checked for a service; all other URLs
                // load normally.
                if (url.StartsWith((string)Xamarin.Forms.Application.Current.Resources["Hostname"]))
                {
                    var serviceInfo = _renderer.RedirectWebView.GetServiceInfo(url);
                    // An empty ServiceId means the URL is not a service page, so the WebView keeps
                    // it.
                    if (!serviceInfo.ServiceId.Equals(Guid.Empty))
                    {
                        // Navigation moves to the native service page, and the WebView does not
                        // load the URL.
                        _renderer.RedirectWebView.SetRootServicePage(serviceInfo);
                        return true;
                    }
                }

                return false;
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
            }

            public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError errorResponse)
            {
                _renderer.OnRequestError();
            }

            public override void OnReceivedSslError(Android.Webkit.WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
            {
                handler.Cancel();
            }
        }
    }
}
