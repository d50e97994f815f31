/*
 * A WebView for redirect services. GetFrameUrl builds the redirect frame URL from the ServiceInfo
 * field, which must be set first. SetRootServicePage routes a service to its page and makes that
 * page the navigation root. On errors the view is only hidden and the navigation error shown, with
 * no error flag.
 */
using System.Net;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Pages;
using Xamarin.Forms;

namespace RalneNix.Views
{
    public class RedirectWebView : WebView
    {
        public ServiceInfo ServiceInfo;
        public CookieContainer Cookies;

        public RedirectWebView()
        {
            Cookies = new CookieContainer();
        }

        public string GetFrameUrl()
        {
            return HxURL.UrlBuilder("SubscriptionService/RedirectV3/Frame.aspx", ServiceInfo);
        }

        public ServiceInfo GetServiceInfo(string url)
        {
            return HxContext.Current.ApiManager.Navigation.GetServiceInfo(url);
        }

        public async void SetRootServicePage(ServiceInfo pageServiceInfo)
        {
            var pageRouter = new PageRouter();
            var page = pageRouter.GetPage(pageServiceInfo);
            await NavigationController.Current.SetRootPageAsync(page);
        }

        public void OnRequestError()
        {
            Opacity = 0;

            NavigationController.Current.ShowError();
        }
    }
}
