/*
 * Public query parameters extended with a service id, so Refit sends both "siteid" and "serviceid"
 * on each request.
 */
using RalneNix.Models;
using System;

namespace RalneNix.Api
{
    public class PublicServiceQueryParams : PublicQueryParams
    {
        /// <summary>
        /// AliasAs sets the query key to "serviceid", which is added to the inherited "siteid".
        /// </summary>
        [Refit.AliasAs("serviceid")]
        public Guid ServiceId { get; }

        public PublicServiceQueryParams(ApiManagerConnectionInfo connectionInfo, Guid serviceId) : base(connectionInfo)
        {
            ServiceId = serviceId;
        }
    }
}
