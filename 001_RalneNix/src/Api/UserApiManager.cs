/*
 * Wraps calls to the private API client for reading the current user, reading and changing user
 * personas, and reading and changing the responsible party. Every method follows the same path. It
 * builds AuthQueryParams from the shared ConnectionInfo, a service id and HxContext.Current. It
 * then awaits one call on GetPrivateApiClient() and passes any exception to HandleApiException. If
 * that handler returns rather than throws, the method falls through to a default result.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Models.Profiles;

namespace RalneNix.Api
{
    public class UserApiManager : ApiManagerBase
    {
        /// <summary>
        /// Reads connection info from HxContext.Current when constructed, so a current context must
        /// already exist.
        /// </summary>
        public UserApiManager(Action<HttpRequestException> exceptionCallback = null)
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        {

        }

        public UserApiManager(
            ApiManagerConnectionInfo connectionInfo,
            Action<HttpRequestException> exceptionCallback = null)
            : base(connectionInfo, exceptionCallback)
        {

        }


        /// <summary>
        /// Unlike the other methods, this one targets the caller-supplied serviceId rather than the
        /// home service.
        /// </summary>
        public async Task<User> GetUserAsync(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo,
                                                         serviceId,
                                                         HxContext.Current);

                return await GetPrivateApiClient().GetUser(queryParams);
            }
            catch (Exception exception)
            {
                // Catches every exception type, not just HttpRequestException, and passes null as
                // the second argument.
                HandleApiException(exception, null);
            }

            // Reached only after a handled failure, so callers should treat null as "no user
            // available".
            return null;
        }

        public async Task<IList<UserPersonaDetail>> RetrievePersonas()
        {
            try
            {
                // The home service id is read from the current context on every call, not cached
                // in this instance.
                var queryParams = new AuthQueryParams(ConnectionInfo,
                                                        HxContext.Current.SystemServices.Home.ServiceId,
                                                        HxContext.Current);

                return await GetPrivateApiClient().RetrieveUserProfiles(queryParams);
            }
            catch (Exception exception)
            {
                HandleApiException(exception, null);
            }

            return null;
        }

        public async Task<bool> ChangePersona(PersonaChangeRequest request)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo,
                                                           HxContext.Current.SystemServices.Home.ServiceId,
                                                           HxContext.Current);

                return await GetPrivateApiClient().ChangeUserProfile(request, queryParams);
            }
            catch (Exception exception)
            {
                HandleApiException(exception, null);
            }

            // False here covers a handled failure, so callers cannot tell it apart from a false
            // result returned by the API.
            return false;
        }

        public async Task<ResponsiblePartyDetail> RetrieveResponsibleParty()
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo,
                                                        HxContext.Current.SystemServices.Home.ServiceId,
                                                        HxContext.Current);

                return await GetPrivateApiClient().RetrieveResponsibleParty(queryParams);
            }
            catch (Exception exception)
            {
                HandleApiException(exception, null);
            }

            return null;
        }

        /// <summary>
        /// Returns no value, so a handled failure leaves no trace for the caller beyond what
        /// HandleApiException does.
        /// </summary>
        public async Task ChangeResponsibleParty(ResponsiblePartyChangeRequest request)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo,
                                                           HxContext.Current.SystemServices.Home.ServiceId,
                                                           HxContext.Current);

                await GetPrivateApiClient().ChangeResponsibleParty(request, queryParams);
            }
            catch (Exception exception)
            {
                HandleApiException(exception, null);
            }
        }
    }
}
