/*
 * Searches flex accounts and looks up a single flex account through the inherited private API
 * client. Each method builds AuthQueryParams from the connection info, the service id and
 * HxContext.Current, so imitation state is read when each call is made, not at construction.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Flex;

namespace RalneNix.Api
{
    public class FlexApiManager : ApiManagerBase
    {
        /// <summary>
        /// Uses HxContext.Current for connection info, so it needs a current context at
        /// construction.
        /// </summary>
        public FlexApiManager(Action<HttpRequestException> exceptionCallback = null) : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        {

        }

        public FlexApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null) : base(connectionInfo, exceptionCallback)
        {

        }

        public async Task<SearchResponse<FlexAccount>> SearchFlex(Guid serviceId, FlexSearchRequest flexSearchRequest)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().SearchFlex(queryParams, flexSearchRequest);
            }
            catch (Exception ex)
            {
                HandleApiException(ex);
            }

            // Returning null here means HandleApiException handled an exception without
            // rethrowing.
            return null;

        }

        public async Task<FlexAccount> GetFlexAccount(Guid serviceId, FlexAccountLookup flexAccountLookup)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetFlexAccount(queryParams, flexAccountLookup);
            }
            catch (Exception ex)
            {
                HandleApiException(ex);
            }

            // Same failure rule as SearchFlex: null follows an exception that HandleApiException
            // did not rethrow.
            return null;

        }
    }
}
