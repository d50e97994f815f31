/*
 * Fetches plan documents for a service through the inherited private API client. Each call sends
 * the search request with AuthQueryParams built from the stored connection info, the service id
 * and HxContext.Current.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.PlanDocuments;

namespace RalneNix.Api
{
    public class DocumentApiManager : ApiManagerBase
    {
        /// <summary>
        /// Takes its connection info from HxContext.Current, so a current context must exist before
        /// construction.
        /// </summary>
        public DocumentApiManager(Action<HttpRequestException> exceptionCallback = null) : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        {

        }

        public DocumentApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null) : base(connectionInfo, exceptionCallback)
        {

        }

        public async Task<List<DocumentItem>> GetPlanDocumentsAsync(Guid serviceId, DocumentSearchRequest searchRequest)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetPlanDocuments(searchRequest, queryParams);
            }
            catch (Exception ex)
            {
                HandleApiException(ex);
            }

            // Reached when HandleApiException returns without throwing, so a null result marks a
            // failed request.
            return null;

        }
    }
}
