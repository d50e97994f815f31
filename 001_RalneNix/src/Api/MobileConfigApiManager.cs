/*
 * Fetches the app's runtime settings, addressed by the AppConfigId from the connection info and
 * sent with only site-id query parameters; a failure goes to HandleApiException and yields null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using RalneNix.Models;
using RalneNix.Core;

namespace RalneNix.Api
{
    public class MobileConfigApiManager : ApiManagerBase
    {
        /// <summary>
        /// Takes its connection info from HxContext.Current when none is given.
        /// </summary>
        public MobileConfigApiManager(Action<HttpRequestException> exceptionCallback = null)
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        { }

        public MobileConfigApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null) 
            : base(connectionInfo, exceptionCallback)
        { }

        public async Task<IList<MobileConfigSetting>> GetAppRuntimeSettings()
        {
            try
            {
                // The config id comes from the connection info rather than a parameter, so the
                // settings fetched depend on the connection this manager was built with.
                long appConfigId = ConnectionInfo.AppConfigId;
                var queryParams = new PublicQueryParams(ConnectionInfo);
                return await GetPublicApiClient().GetAppRuntimeSettings(appConfigId, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
    }
}
