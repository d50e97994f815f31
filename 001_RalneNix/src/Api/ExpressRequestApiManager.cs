/*
 * Wraps two private API calls for express request processes: listing every process for a service
 * and loading one process's form fields. Both build AuthQueryParams from the stored connection
 * info, the service id and HxContext.Current, and pass any exception to HandleApiException.
 */
using RalneNix.Models;
using RalneNix.Models.Messaging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;

namespace RalneNix.Api
{
    public class ExpressRequestApiManager : ApiManagerBase
    {
        public ExpressRequestApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null) : base(connectionInfo, exceptionCallback)
        {
        }

        public async Task<List<ExrProcess>> GetExpressRequestListing(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetAllExrProcesses(queryParams);
            }
            catch (Exception ex)
            {
                HandleApiException(ex);
            }
            // Null here means the call failed and HandleApiException did not throw.
            return null;

        }

        public async Task<Form> GetExpressRequestForm(Guid serviceId, string processId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // processId is passed through unchanged and picks which process's form fields come
                // back.
                return await GetPrivateApiClient().GetExrFormFields(queryParams, processId);
            }
            catch (Exception ex)
            {
                HandleApiException(ex);
            }
            return null;

        }
    }
}
