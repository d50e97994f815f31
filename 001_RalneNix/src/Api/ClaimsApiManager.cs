using System;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Claims;

namespace RalneNix.Api
{
    /// <summary>
    /// Claim searches and the link to a claim's original document (explanation of benefits).
    /// </summary>
    public class ClaimsApiManager : ApiManagerBase
    {
        public ClaimsApiManager(Action<HttpRequestException> exceptionCallback = null)
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        { }

        public ClaimsApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null)
            : base(connectionInfo, exceptionCallback)
        { }

        /// <summary>
        /// One page of claims for the patient and dates of the request. Returns null on failure,
        /// which callers must tell apart from an empty page.
        /// </summary>
        public async Task<SearchResponse<ClaimHeader>> GetClaimsAsync(Guid serviceId, ClaimsSearchRequest searchRequest)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetClaims(searchRequest, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Returns null when the claim has no original view or the call failed.
        /// </summary>
        public async Task<OriginalView> GetOriginalView(Guid serviceId, string claimNum)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetOriginalView(claimNum, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
    }
}
