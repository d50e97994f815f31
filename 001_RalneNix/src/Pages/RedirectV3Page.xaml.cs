/*
 * Shows one service's page in a custom web view titled with the service name, and pre-loads it
 * with cookies for the connection host when a login has succeeded. The page can then display
 * without a new login. Retrying after an error discards the browser control and builds a fresh
 * one, re-running the same setup before it is shown again.
 */
using RalneNix.Core;
using RalneNix.Models;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RedirectV3Page : SessionPageBase
    {
        public ServiceInfo ServiceInfo { get; }

        public RedirectV3Page(ServiceInfo serviceInfo)
        {
            // InitializeComponent must come first because it creates RedirectV3Browser, which
            // SetupBrowser writes to.
            InitializeComponent();
            ServiceInfo = serviceInfo;
            // ServiceInfo is assigned just before, so the browser receives the non-null property
            // rather than an unset one.
            SetupBrowser();
            Title = serviceInfo.ServiceName;
        }

        private void SetupBrowser()
        {
            RedirectV3Browser.ServiceInfo = ServiceInfo;

            SetupBrowserCookie();
        }

        private void SetupBrowserCookie()
        {
            // Setup cookie to display page without login
            if (ApiManager.ConnectionInfo.LoginResult != null
                && ApiManager.ConnectionInfo.LoginResult.Success == true)
            {
                // Hostname must parse as an absolute URI or this constructor throws; each cookie
                // below is limited to its host part with path "/".
                Uri hostUri = new Uri(ApiManager.ConnectionInfo.Hostname);

                RedirectV3Browser.Cookies.Add(hostUri, new Cookie(
                    "sid",
                    ApiManager.ConnectionInfo.LoginResult.SessionID.Value.ToString(),
                    "/",
                    hostUri.Host
                    ));

                RedirectV3Browser.Cookies.Add(hostUri, new Cookie(
                    "skey",
                    ApiManager.ConnectionInfo.LoginResult.SessionKey,
                    "/",
                    hostUri.Host
                    ));

                // Sent together with the session cookies under the same host and path.
                RedirectV3Browser.Cookies.Add(hostUri, new Cookie(
                    "HxPageMode",
                    "bare",
                    "/",
                    hostUri.Host
                    ));
            }
        }

        public override void ErrorTryAgain_Clicked(object sender, EventArgs e)
        {
            base.ErrorTryAgain_Clicked(sender, e);
            // The browser is rebuilt before the error is hidden, so the fresh control is already
            // in the layout when the error view goes away.
            DoRefresh();
            HideError();
        }

        // We Need to remove and readd the control to
        // overcome some resources discrepancy between platforms
        public void DoRefresh()
        {
            // The old control is detached first, so the layout never holds two browsers.
            CookieWebViewLayout.Children.Remove(RedirectV3Browser);

            RedirectV3Browser = new Views.RedirectWebView();
            RedirectV3Browser.WidthRequest = Width;
            RedirectV3Browser.HeightRequest = Height;
            RedirectV3Browser.VerticalOptions = LayoutOptions.FillAndExpand;
            // Gives the new control an initial bounds rectangle before it is attached.
            RedirectV3Browser.Layout(new Rectangle(0, 0, 1, 1));

            // Setup runs before the control is added, so cookies and service info are in place
            // when it joins the layout.
            SetupBrowser();
            CookieWebViewLayout.Children.Add(RedirectV3Browser);
        }
    }
}
