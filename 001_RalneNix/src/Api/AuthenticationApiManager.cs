using System;
using System.Net.Http;
using System.Threading.Tasks;
using RalneNix.Core;
using RalneNix.Models;

namespace RalneNix.Api
{
    /// <summary>
    /// Sign-in and session calls: login with its two-factor code, two-factor setup, login tokens
    /// for browser links, and logout. Login and SendCode go to the public login service of
    /// HxContext.Current; the others need the session.
    /// </summary>
    public class AuthenticationApiManager : ApiManagerBase
    {
        public AuthenticationApiManager(Action<HttpRequestException> exceptionCallback = null)
            : this(HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        { }

        public AuthenticationApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null)
            : base(connectionInfo, exceptionCallback)
        { }

        /// <summary>
        /// A successful result is also stored in ConnectionInfo.LoginResult, so the private calls
        /// that follow carry its session. A refused login (wrong password, two-factor code needed)
        /// comes back as the server's result and leaves the stored one alone; null means the call
        /// failed.
        /// </summary>
        public async Task<LoginResult> LoginAsync(LoginRequest loginRequest)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, HxContext.Current.DefaultPublicService.ServiceId);
                var loginResult = await GetPublicApiClient().Login(loginRequest, queryParams);
                if (loginResult?.Success == true)
                {
                    ConnectionInfo.LoginResult = loginResult;
                }

                return loginResult;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Asks the server to send a two-factor code through the chosen channel. Returns false when
        /// the request failed.
        /// </summary>
        public async Task<bool> SendCode(SendCodeRequest sendCodeRequest)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, HxContext.Current.DefaultPublicService.ServiceId);
                await GetPublicApiClient().SendCode(sendCodeRequest, queryParams);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
        }

        public async Task<Authenticate2FAConfigureResponse> SetTwoFactorConfigAsync(Guid serviceId, Authenticate2FAConfigureRequest configureRequest)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().SetTwoFactorConfig(queryParams, configureRequest);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public async Task<Authenticate2FAConfigureResponse> VerifyTwoFactorAsync(Guid serviceId, Authenticate2FAConfigureVerifyRequest verifyRequest)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().VerifyTwoFactor(queryParams, verifyRequest);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// A short-lived token that signs a browser page in as the current user.
        /// </summary>
        public async Task<LoginToken> CreateLoginTokenAsync(Guid serviceId)
        {
            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                return await GetPrivateApiClient().CreateLoginToken(queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Ends the session on the server, then drops ConnectionInfo.LoginResult whatever the
        /// answer, so no later call carries the old session. Returns false when the server call
        /// failed; with no session there is nothing to end and the result is true.
        /// </summary>
        public async Task<bool> LogoutAsync(Guid serviceId)
        {
            if (ConnectionInfo.LoginResult?.SessionID == null)
            {
                ConnectionInfo.LoginResult = null;
                return true;
            }

            try
            {
                var queryParams = new AuthQueryParams(ConnectionInfo, serviceId, HxContext.Current);
                await GetPrivateApiClient().Logout(queryParams);
                return true;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return false;
            }
            finally
            {
                ConnectionInfo.LoginResult = null;
            }
        }
    }
}
