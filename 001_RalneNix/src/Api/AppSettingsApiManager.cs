using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;

namespace RalneNix.Api
{
    /// <summary>
    /// Loads the site's mobile settings through the public API, before anyone has signed in.
    /// </summary>
    public class AppSettingsApiManager : ApiManagerBase
    {
        public AppSettingsApiManager(Action<HttpRequestException> exceptionCallback = null)
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        { }

        public AppSettingsApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null)
            : base(connectionInfo, exceptionCallback)
        { }

        /// <summary>
        /// Returns null on failure, which the start page treats as "site settings not loaded".
        /// </summary>
        public async Task<List<Setting>> GetSettingsAsync()
        {
            try
            {
                var queryParams = new PublicQueryParams(ConnectionInfo);
                return await GetPublicApiClient().GetSettings(queryParams.SiteId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
    }
}
