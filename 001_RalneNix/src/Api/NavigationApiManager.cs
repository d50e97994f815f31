/*
 * Looks up services, service info and user navigation. Public calls send only the site id, while
 * per-service calls use AuthQueryParams built with the service id and HxContext.Current. Each call
 * awaits one client method and returns null after passing a failure to HandleApiException.
 * GetServiceInfoAsync differs: when the error body says the URL is not a valid service, it returns
 * a placeholder instead of null. GetServiceInfo blocks on that same lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using RalneNix.Models;
using RalneNix.Core;
using System.Globalization;

namespace RalneNix.Api
{
    public class NavigationApiManager : ApiManagerBase
    {
        public NavigationApiManager(Action<HttpRequestException> exceptionCallback = null) 
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        { }
         
        public NavigationApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null) 
            : base(connectionInfo, exceptionCallback)
        { }

        public async Task<PublicServices> GetPublicServicesAsync()
        {
            try
            {
                var queryParams = new PublicQueryParams(ConnectionInfo);
                // The site id is sent both as an argument and inside the query parameters, and
                // both come from the same connection info.
                return await GetPublicApiClient().GetPublicServices(queryParams.SiteId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<SystemServices> GetSystemServicesAsync(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetSystemServices(queryParams.SiteId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<IList<MobileService>> GetAppServicesAsync(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Two-letter code of the current UI culture, for example "en" for en-US, so the
                // service list follows the UI language.
                string languageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return await GetPrivateApiClient().GetAppServices(languageCode, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public ServiceInfo GetServiceInfo(string url)
        {
            // Runs the async lookup on a thread-pool thread and blocks the caller until it
            // finishes.
            return Task.Run(async() => { return await GetServiceInfoAsync(url); }).Result;
        }

        public async Task<ServiceInfo> GetServiceInfoAsync(string url)
        {
            try
            {
                var queryParams = new PublicQueryParams(ConnectionInfo);
                ServiceInfo serviceInfo = await GetPublicApiClient().GetServiceInfo(url, queryParams);
                // Stamps the requested URL onto the result, so callers get it back alongside the
                // server's answer.
                serviceInfo.Url = url;

                return serviceInfo;
            }
            catch (Exception e)
            {
                // A not-a-valid-service answer becomes a placeholder with Guid.Empty ids and the
                // URL. Callers can then tell "no such service" (non-null, empty ids) from any
                // other failure (null).
                if (IsInvalidServiceUrlException(e))
                {
                    return new ServiceInfo
                    {
                        ServiceId = Guid.Empty,
                        ServiceTypeId = Guid.Empty,
                        Url = url
                    };
                }
                else
                {
                    HandleApiException(e);
                }

                return null;
            }
        }

        private bool IsInvalidServiceUrlException(Exception e)
        {
            // Only a Refit ApiException with a response body is checked, and the body is read as
            // HxException; a body that is not one (an HTML error page, null) is not that answer.
            if (e is Refit.ApiException apiException && apiException.HasContent)
            {
                try
                {
                    var exception = Newtonsoft.Json.JsonConvert.DeserializeObject<HxException>(apiException.Content);
                    // Only a body that parses and carries IsValid false counts as an invalid URL;
                    // a null result or IsValid true does not.
                    return exception != null && !exception.IsValid;
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    // A malformed JSON body makes the caller treat the error as an ordinary
                    // failure.
                    return false;
                }
            }

            return false;
        }

        public async Task<IList<ProgramNavItem>> GetUserNavAsync(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetUserNav(queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
    }
}
