/*
 * Reads and updates profile, contact and security-question data for a service. Every call builds
 * AuthQueryParams from the connection info, the service id and HxContext.Current, then awaits one
 * private client method. Failures are passed to HandleApiException. After a failure the reads,
 * UpdateContactProfile and SecurityUpdate return null, and UpdateProfileBasic returns false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using RalneNix.Models;
using RalneNix.Core;
using RalneNix.Models.Settings;

namespace RalneNix.Api
{
    public class ProfileApiManager : ApiManagerBase
    {
        /// <summary>
        /// Takes its connection info from HxContext.Current when none is given.
        /// </summary>
        public ProfileApiManager(Action<HttpRequestException> exceptionCallback = null) 
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        { }

        public ProfileApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null) 
            : base(connectionInfo, exceptionCallback)
        { }

        public async Task<Profile> GetProfileBasic(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetProfileBasic(queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<bool> UpdateProfileBasic(Guid serviceId, ProfileUpdateRequest profileToUpdate)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // The query parameters come before the request body in this client call. Any value
                // it returns is ignored, and true is reported once it completes without throwing.
                await GetPrivateApiClient().UpdateProfileBasic(queryParams, profileToUpdate);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public async Task<ContactProfile> GetContactProfile(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().GetContactProfile(queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<ContactProfile> UpdateContactProfile(Guid serviceId, ContactProfileUpdateRequest profileToUpdate)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Unlike UpdateProfileBasic, this returns the contact profile the client gives
                // back, or null on failure.
                return await GetPrivateApiClient().UpdateContactProfile(queryParams, profileToUpdate);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<List<SecurityQuestion>> GetProfileSecurity(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Returns the SecurityQuestion list from the client, or null on failure.
                return await GetPrivateApiClient().GetProfileSecurity(queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<List<SecurityQuestion>> GetProfileSecurityAnswered(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Has the same result type as GetProfileSecurity but comes from the client's
                // separate answered-questions call.
                return await GetPrivateApiClient().GetProfileSecurityAnswered(queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<string> SecurityUpdate(Guid serviceId, SecurityUpdateRequest updateRequest)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                // Returns the server's string as is; null means the call threw.
                return await GetPrivateApiClient().SecurityUpdate(queryParams, updateRequest);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
    }
}
