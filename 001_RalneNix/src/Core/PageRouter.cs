using System;
using System.Threading.Tasks;
using RalneNix.Models;
using RalneNix.Pages;

namespace RalneNix.Core
{
    /// <summary>
    /// Picks the page that shows a service, by its service type.
    /// </summary>
    public class PageRouter
    {
        public PageBase GetPage(ServiceInfo serviceInfo)
        {
            switch (serviceInfo.ServiceTypeId.ToString())
            {
                case Constants.LoginServiceTypeId:
                case Constants.AutologinServiceTypeId:
                    return new LoginPage(serviceInfo);
                case Constants.LogoutServiceTypeId:
                    return new LogoutPage();
                case Constants.RedirectServiceTypeId:
                    return new RedirectV3Page(serviceInfo);
                default:
                    return new HxWebView(serviceInfo);
            }
        }

        /// <summary>
        /// Null when the service of the URL cannot be found.
        /// </summary>
        public async Task<PageBase> GetPageAsync(string url)
        {
            var serviceInfo = await HxContext.Current.ApiManager.Navigation.GetServiceInfoAsync(url);
            return serviceInfo == null ? null : GetPage(serviceInfo);
        }
    }
}
