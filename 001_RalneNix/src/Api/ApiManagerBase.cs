using System;
using System.Diagnostics;
using System.Net.Http;
using Newtonsoft.Json;
using RalneNix.Models;
using Refit;

namespace RalneNix.Api
{
    /// <summary>
    /// Common ground of the API managers: builds the Refit clients for the connection and turns
    /// exceptions into the manager's error reporting, so the managers can return null or false.
    /// </summary>
    public abstract class ApiManagerBase
    {
        /// <summary>
        /// The header that carries the session on private calls.
        /// </summary>
        private const string SessionHeaderName = "X-PS-Session";

        /// <summary>
        /// One handler for every client, so the connections are pooled. Cookies are off: the
        /// session travels in the header, and nothing is kept from one sign-in to the next.
        /// </summary>
        private static readonly HttpMessageHandler SharedHandler = new HttpClientHandler { UseCookies = false };

        private readonly Action<HttpRequestException> exceptionCallback;

        private HxApiException lastApiException;

        protected ApiManagerBase(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null)
        {
            ConnectionInfo = connectionInfo;
            this.exceptionCallback = exceptionCallback;
        }

        /// <summary>
        /// The shared connection object: its LoginResult is read on every private call, so a
        /// sign-in or sign-out is seen by calls made after it.
        /// </summary>
        public ApiManagerConnectionInfo ConnectionInfo { get; }

        /// <summary>
        /// A client for the calls that need no session.
        /// </summary>
        public IElviniaApi GetPublicApiClient()
        {
            return CreateApiClient(CreateHttpClient());
        }

        /// <summary>
        /// A client whose requests carry the current session in the X-PS-Session header. Without a
        /// session the header is left out, and the server answers private calls with 401.
        /// </summary>
        public IElviniaApi GetPrivateApiClient()
        {
            var httpClient = CreateHttpClient();
            var sessionId = ConnectionInfo.LoginResult?.SessionID;
            if (sessionId.HasValue)
            {
                httpClient.DefaultRequestHeaders.Add(SessionHeaderName, sessionId.Value.ToString("D"));
            }

            return CreateApiClient(httpClient);
        }

        /// <summary>
        /// Reports a failed call. A transport failure (no network, no answer, bad certificate)
        /// goes to the exception callback given here or, when that is null, to the manager's own.
        /// An error answer from the server is kept for PopApiException when its body reads as an
        /// HxApiException. Each call replaces what the previous one kept.
        /// </summary>
        public void HandleApiException(Exception exception, Action<HttpRequestException> exceptionCallback = null)
        {
            Debug.WriteLine($"{GetType().Name}: {exception}");

            lastApiException = ReadApiException(exception as ApiException);

            var requestException = exception as HttpRequestException
                ?? (exception as ApiRequestException)?.InnerException as HttpRequestException;
            if (requestException != null)
            {
                (exceptionCallback ?? this.exceptionCallback)?.Invoke(requestException);
            }
        }

        /// <summary>
        /// Returns the error the server sent with the last failed call and takes it off, so it is
        /// read once. Null when that call brought no readable error.
        /// </summary>
        public HxApiException PopApiException()
        {
            var apiException = lastApiException;
            lastApiException = null;
            return apiException;
        }

        private HttpClient CreateHttpClient()
        {
            return new HttpClient(SharedHandler, false)
            {
                BaseAddress = new Uri(ConnectionInfo.Hostname)
            };
        }

        private static IElviniaApi CreateApiClient(HttpClient httpClient)
        {
            return RestService.For<IElviniaApi>(httpClient, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        private static HxApiException ReadApiException(ApiException apiException)
        {
            if (apiException == null || !apiException.HasContent)
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<HxApiException>(apiException.Content);
            }
            catch (JsonException)
            {
                // The body is not an HxApiException (an HTML error page, a bare string, ...).
                return null;
            }
        }
    }
}
