/*
 * Query parameters for public API calls, holding just the site id, which Refit sends as "siteid".
 */
using RalneNix.Models;
using System;

namespace RalneNix.Api
{
    public class PublicQueryParams
    {
        /// <summary>
        /// AliasAs sets the query key to "siteid", whatever the property is named.
        /// </summary>
        [Refit.AliasAs("siteid")]
        public Guid SiteId { get; }

        public PublicQueryParams(ApiManagerConnectionInfo connectionInfo)
        {
            SiteId = connectionInfo.SiteId;
        }
    }
}
