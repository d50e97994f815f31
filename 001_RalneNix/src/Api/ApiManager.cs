/*
 * Gathers the API managers behind one object by handing all thirteen the same connection info and
 * exception callback. Because the connection object is shared, a LoginResult that
 * AuthenticationApiManager stores on a successful login is read by the private calls of every
 * other manager.
 */
using System;
using System.Net.Http;
using RalneNix.Models;

namespace RalneNix.Api
{
    /// <summary>
    /// One manager per API area, all sharing the same connection and exception callback. The
    /// managers are made once, so state a manager keeps (such as the error that PopApiException
    /// returns) stays with it for the life of this object.
    /// </summary>
    public class ApiManager
    {
        public ApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback)
        {
            // This is the same object each manager holds, so changing its LoginResult here changes
            // the session for all of them.
            ConnectionInfo = connectionInfo;
            // Each manager creates its own HttpClientHandler and keeps its own last error.
            // PopApiException must therefore be called on the same manager whose call failed.
            Navigation = new NavigationApiManager(connectionInfo, exceptionCallback);
            MobileConfig = new MobileConfigApiManager(connectionInfo, exceptionCallback);
            AppSettings = new AppSettingsApiManager(connectionInfo, exceptionCallback);
            User = new UserApiManager(connectionInfo, exceptionCallback);
            Profile = new ProfileApiManager(connectionInfo, exceptionCallback);
            ProviderDirectory = new ProviderDirectoryApiManager(connectionInfo, exceptionCallback);
            Messaging = new MessagingApiManager(connectionInfo, exceptionCallback);
            ExpressRequest = new ExpressRequestApiManager(connectionInfo, exceptionCallback);
            Document = new DocumentApiManager(connectionInfo, exceptionCallback);
            Flex = new FlexApiManager(connectionInfo, exceptionCallback);
            Claims = new ClaimsApiManager(connectionInfo, exceptionCallback);
            Eligibility = new EligibilityApiManager(connectionInfo, exceptionCallback);
            Authentication = new AuthenticationApiManager(connectionInfo, exceptionCallback);
        }

        public ApiManagerConnectionInfo ConnectionInfo { get; }

        public NavigationApiManager Navigation { get; }

        public MobileConfigApiManager MobileConfig { get; }

        public AppSettingsApiManager AppSettings { get; }

        public UserApiManager User { get; }

        public ProfileApiManager Profile { get; }

        public ProviderDirectoryApiManager ProviderDirectory { get; }

        public MessagingApiManager Messaging { get; }

        public ExpressRequestApiManager ExpressRequest { get; }

        public DocumentApiManager Document { get; }

        public FlexApiManager Flex { get; }

        public ClaimsApiManager Claims { get; }

        public EligibilityApiManager Eligibility { get; }

        public AuthenticationApiManager Authentication { get; }
    }
}
