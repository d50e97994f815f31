/*
 * Builds the query parameters for authenticated private API calls, adding to the base service
 * parameters an imitation flag read from the current context.
 */
using RalneNix.Core;
using RalneNix.Models;
using Refit;

namespace RalneNix.Api
{
    public class AuthQueryParams : PublicServiceQueryParams
    {
        [AliasAs("scidx")]
        public int SessionCookieIndex { get; }

        [AliasAs("imit")]
        public int? ImitateSession { get; }

        public AuthQueryParams(
            ApiManagerConnectionInfo connectionInfo,
            System.Guid serviceId,
            HxContext currentContext) : base(connectionInfo, serviceId)
        {
            // Otherwise ImitateSession stays null, so non-imitated sessions carry no value for it.
            if (currentContext.IsImitatedLogin)
            {
                ImitateSession = 1;
            }
        }


    }
}
