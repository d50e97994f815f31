/*
 * Hosts a CookieWebView for one service. When the user is logged in, it seeds session cookies for
 * the API host. The browser stays hidden until its first navigation completes, and a loading
 * overlay shows during each navigation. A retry after an error discards the browser and builds a
 * fresh one with the same ServiceInfo.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.Models;
using RalneNix.Views;
using System.Net;
using RalneNix.Core;

namespace RalneNix.Pages
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class HxWebView : SessionPageBase
	{
		public volatile bool isNavigating = false;

		public void SetupBrowser(ServiceInfo serviceInfo)
		{
			SetupBrowserCookie ();

			// Made visible in HideLoadingOverlay, so the overlay shows instead of a blank browser.
			HxWebViewBrowser.IsVisible = false;
			HxWebViewBrowser.Navigating += OnNavigating;
			HxWebViewBrowser.Navigated += OnNavigated;
			HxWebViewBrowser.ServiceInfo = serviceInfo;
		}

		public HxWebView (ServiceInfo serviceInfo)
		{
			InitializeComponent ();
			SetupBrowser (serviceInfo);
			Title = serviceInfo.ServiceName;

		}

		public void OnNavigated (object sender, WebNavigatedEventArgs e)
		{
			HideLoadingOverlay ();
		}

		public void OnNavigating (object sender, WebNavigatingEventArgs e)
		{
			ShowLoadingOverlay ();
		}

		public void ShowLoadingOverlay ()
		{
			HxWebViewLoadingIcon.Play ();
			LoadingOverlay.IsVisible = true;
		}

		public void HideLoadingOverlay ()
		{
			HxWebViewBrowser.IsVisible = true;
			LoadingOverlay.IsVisible = false;
			HxWebViewLoadingIcon.Pause ();
		}

		void SetupBrowserCookie()
		{
			// Cookies are added only after a successful login; otherwise the browser starts
			// without them.
			if (ApiManager.ConnectionInfo.LoginResult != null && ApiManager.ConnectionInfo.LoginResult.Success) {
				 // Throws UriFormatException if Hostname is not a valid absolute URI.
				 var url = new Uri (ApiManager.ConnectionInfo.Hostname);
				HxWebViewBrowser.Cookies.Add (url, new Cookie ("sid",
					ApiManager.ConnectionInfo.LoginResult.SessionID.Value.ToString (), "/", url.Host));

				HxWebViewBrowser.Cookies.Add (url, new Cookie ("skey",
					ApiManager.ConnectionInfo.LoginResult.SessionKey, "/", url.Host));

				HxWebViewBrowser.Cookies.Add (url, new Cookie ("HxPageMode", "bare", "/", url.Host));
			}
		}

		public void HideToolbar()
		{
			ToolbarItems.Clear ();
		}

		public override void ErrorTryAgain_Clicked(object sender, EventArgs e)
		{
			base.ErrorTryAgain_Clicked (sender, e);

			// Replaces the browser control. The new one gets its cookies and handlers through
			// SetupBrowser.
			DoRefresh ();

			HideError ();
		}

		public void DoRefresh()
		{
			// Captured before the old browser is removed, so the replacement loads the same
			// service.
			var serviceInfo = this.HxWebViewBrowser.ServiceInfo;
			CookieHxWebView.Children.Remove (this.HxWebViewBrowser);
			var browser = new CookieWebView ();
			browser.WidthRequest = Width;
			browser.HeightRequest = Height;
			browser.VerticalOptions = LayoutOptions.FillAndExpand;
			browser.Layout (new Rectangle (0, 0, 1, 1));
			// Reassigned so later overlay and cookie calls target the new browser.
			HxWebViewBrowser = browser;
			SetupBrowser (serviceInfo);
			// Added to the layout only after SetupBrowser has attached its cookies and handlers.
			CookieHxWebView.Children.Add (browser);
		}
	}
}
