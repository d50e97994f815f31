using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Eligibility;

namespace RalneNix.Api
{
    /// <summary>
    /// Eligibility of the signed-in member's family and the member's ID card: its image link and
    /// sending it by e-mail. A member is named by the identifier the service's MEMBER_IDENTIFIER
    /// setting picks (member id, alternate member id or SSN).
    /// </summary>
    public class EligibilityApiManager : ApiManagerBase
    {
        /// <summary>
        /// The key of the member identifier in the ID card link options.
        /// </summary>
        private const string MemberIdentifierOption = "memberIdentifier";

        public EligibilityApiManager(Action<HttpRequestException> exceptionCallback = null)
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        { }

        public EligibilityApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null)
            : base(connectionInfo, exceptionCallback)
        { }

        /// <summary>
        /// The eligibility records of the member and the dependents. Returns null on failure.
        /// </summary>
        public async Task<IList<EligibilityRecord>> GetFamilyAsync(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetFamilyEligibility(queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// The link of the member's ID card image. The options go to the server as one query
        /// string, the member identifier first and then the given parameters, e.g.
        /// "memberIdentifier=M100&amp;rcimageformat=png&amp;rcimagedpi=144". Returns null on failure.
        /// </summary>
        public async Task<string> GetMemberIdCardLink(Guid serviceId, string memberIdentifier, NameValueCollection parameters)
        {
            try
            {
                var options = new List<string> { FormatOption(MemberIdentifierOption, memberIdentifier) };
                if (parameters != null)
                {
                    options.AddRange(parameters.AllKeys.Select(key => FormatOption(key, parameters[key])));
                }

                var request = new IDCardLinkRequest { options = string.Join("&", options) };
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetMemberIdCardLink(request, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Asks the server to e-mail the member's ID card to the address. Returns false when the
        /// request failed.
        /// </summary>
        public async Task<bool> EmailIdCard(Guid serviceId, string memberIdentifier, string emailAddress)
        {
            try
            {
                var request = new EmailIdCardRequest
                {
                    MemberIdentifier = memberIdentifier,
                    EmailAddress = emailAddress
                };
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                await GetPrivateApiClient().EmailIDCard(request, queryParams);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        private static string FormatOption(string key, string value)
        {
            return Uri.EscapeDataString(key ?? string.Empty) + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
