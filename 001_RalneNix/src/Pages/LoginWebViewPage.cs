/*
 * Hosts a web view for single sign-on, opening at the login URL from the service settings, with
 * stored cookies cleared when the page is built. Each navigation start hides the browser behind an
 * animated loading overlay. After each navigation, the page reads the "sid" and "skey" cookies for
 * the host named in the app's "Hostname" resource. Once both are present, they are handed to
 * LoginWebView.DoLogin; otherwise the overlay is removed so the user can continue. Retrying after
 * an error swaps in a new LoginWebView and wires it up again through SetupBrowser.
 */
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.Models;
using RalneNix.Core;
using RalneNix.Views;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginWebViewPage : PageBase
    {
        ServiceInfo ServiceInfo { get; }
        public LoginWebViewPage(ServiceInfo serviceInfo)
        {
            ServiceInfo = serviceInfo;
            InitializeComponent();
            BindingContext = this;
            SetupBrowser();
            SetupToolbar();
            ShowLoadingOverlay();
            // Clearing cookies here means a sid/skey pair left from an earlier session cannot
            // complete a login on the first navigation.
            DependencyService.Get<ICookieService>().ClearAll();
        }

        public void SetupBrowser()
        {
            // OnNavigated also compares this URL against CurrentUrl to decide whether the
            // navigation bar is shown.
            Browser.SSOUrl = ServiceInfo.Settings["Mobile3LoginUrl"] ?? "";
            Browser.Navigating += OnNavigating;
            Browser.Navigated += OnNavigated;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void SetupToolbar()
        {
            var toolbarItem = new ToolbarItem
            {
                Icon = "ic_arrow_back",
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            toolbarItem.Clicked += BackButton_Clicked;
            ToolbarItems.Add(toolbarItem);
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            Browser.GoBack();     
            // With no history left, the bar and its back item are hidden because there is nowhere
            // further back to go.
            if (!Browser.CanGoBack)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
        }

        public override void ShowError()
        {
            base.ShowError();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        public void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // The work is marshalled to the main thread because it changes the navigation bar and
            // the overlay.
            Device.BeginInvokeOnMainThread(() =>
            {
                var host = (string)Application.Current.Resources["Hostname"];
                CookieCollection cookies = Browser.Cookies.GetCookies(new Uri(host));

                string sid = cookies["sid"]?.Value;
                string skey = cookies["skey"]?.Value;

                // Until both cookies exist, the login is unfinished. For example, on a page
                // reached from the SSO URL, CanGoBack is true and the URL differs, so the back bar
                // appears.
                if (sid == null || skey == null)
                {
                    if (Browser.CanGoBack && Browser.CurrentUrl != Browser.SSOUrl)
                    {
                        NavigationPage.SetHasNavigationBar(this, true);
                    }
                    else
                    {
                        NavigationPage.SetHasNavigationBar(this, false);
                    }
                    HideLoadingOverlay();
                    return;
                }
                
                // On this path the overlay stays showing, because HideLoadingOverlay is not
                // called.
                LoginWebView.DoLogin(sid, skey);
            });
        }

        public void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            ShowLoadingOverlay();
        }

        public void ShowLoadingOverlay()
        {
            Browser.IsVisible = false;
            LoadingIcon.Play();
            LoadingOverlay.IsVisible = true;
        }

        public void HideLoadingOverlay()
        {
            Browser.IsVisible = true;
            LoadingOverlay.IsVisible = false;
            LoadingIcon.Pause();
        }

        public override void ErrorTryAgain_Clicked(object sender, EventArgs e)
        {
            base.ErrorTryAgain_Clicked(sender, e);
            DoRefresh();
            HideError();
        }

        public void DoRefresh()
        {
            WebviewLoginLayout.Children.Remove(Browser);
            var browser = new LoginWebView
            {
                WidthRequest = Width,
                HeightRequest = Height,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            browser.Layout(new Rectangle(0, 0, 1, 1));
            // SetupBrowser must run on the new instance so its SSOUrl and its Navigating/Navigated
            // handlers are set before it is added back to the layout.
            Browser = browser;
            SetupBrowser();
            WebviewLoginLayout.Children.Add(browser);
        }
    }
}
