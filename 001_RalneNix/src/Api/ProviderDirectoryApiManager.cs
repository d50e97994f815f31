using RalneNix.Models;
using RalneNix.Models.ProviderDirectory;
using RalneNix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace RalneNix.Api
{
    /// <summary>
    /// Provider directory searches go through the public API, with the service id added to the site
    /// id in each query.
    /// </summary>
    public class ProviderDirectoryApiManager : ApiManagerBase
    {
        public ProviderDirectoryApiManager(Action<HttpRequestException> exceptionCallback = null)
            : this(Core.HxContext.Current.ApiManagerConnectionInfo, exceptionCallback)
        {  }

        public ProviderDirectoryApiManager(ApiManagerConnectionInfo connectionInfo, Action<HttpRequestException> exceptionCallback = null)
            : base (connectionInfo, exceptionCallback)
        {  }

        /// <summary>
        /// Return the provider's specialty options.
        /// </summary>
        /// <param name="request">Request object to filter the options</param>
        /// <param name="serviceId">ID of the service for which the application is referencing</param>
        public async Task<IList<ListItem>> GetSpecialtyOptionsAsync(FilterSearchRequest request, Guid serviceId)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, serviceId);
                // Options with an empty value are the "all" choice. Their text is replaced with
                // the localized resource string.
                IList<ListItem>  options = await GetPublicApiClient().ProviderDirectoryGetSpecialtyOptions(request, queryParams);

                //Modify the text for the "All specialties" option if necessary.
                ListItem allOption = options.Where(l => l.Value == string.Empty).FirstOrDefault();
                if (allOption != null)
                {
                    allOption.Text = Properties.HxResources.ProviderDirectoryAllSpecialties;
                }

                return options;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Return the provider's types.
        /// </summary>
        /// <param name="request">Request object to filter the options</param>
        /// <param name="serviceId">ID of the service for which the application is referencing</param>
        public async Task<IList<ListItem>> GetProviderTypeOptionsAsync(FilterSearchRequest request, Guid serviceId)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, serviceId);
                IList<ListItem> options = await GetPublicApiClient().ProviderDirectoryGetTypeOptions(request, queryParams);

                //Modify the text for the "All types" option if necessary.
                ListItem allOption = options.Where(l => l.Value == string.Empty).FirstOrDefault();
                if (allOption != null)
                {
                    allOption.Text = Properties.HxResources.ProviderDirectoryAllTypes;
                }

                return options;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Return the provider's network options.
        /// </summary>
        /// <param name="request">Request object to filter the options</param>
        /// <param name="serviceId">ID of the service for which the application is referencing</param>
        public async Task<IList<ListItem>> GetNetworkOptionsAsync(FilterSearchRequest request, Guid serviceId)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, serviceId);
                IList<ListItem> options = await GetPublicApiClient().ProviderDirectoryGetNetworkOptions(request, queryParams);

                //Modify the text for the "All networks" option if necessary.
                ListItem allOption = options.Where(l => l.Value == string.Empty).FirstOrDefault();
                if (allOption != null)
                {
                    allOption.Text = Properties.HxResources.ProviderDirectoryAllNetworks;
                }

                return options;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Return all options for provider filters.
        /// </summary>
        /// <param name="request">Request object to filter the options</param>
        /// <param name="serviceId">ID of the service for which the application is referencing</param>
        public async Task<List<KeyValuePair<string, ListItem[]>>> GetAllOptionsAsync(FilterSearchRequest request, Guid serviceId)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, serviceId);
                List<KeyValuePair<string, ListItem[]>> options = await GetPublicApiClient().ProviderDirectoryGetAllOptions(request, queryParams);

                // Keys are matched exactly and are case-sensitive. Keys other than "network",
                // "providertype" and "specialty" are returned unchanged.
                foreach (KeyValuePair<string, ListItem[]> keyValue in options)
                {
                    switch (keyValue.Key)
                    {
                        case "network":
                            // Here both null and empty values count as the "all" option.
                            ListItem allNetworkOption = keyValue.Value.Where(item => string.IsNullOrEmpty(item.Value)).FirstOrDefault();
                            if (allNetworkOption != null)
                            {
                                allNetworkOption.Text = Properties.HxResources.ProviderDirectoryAllNetworks;
                            }
                            break;
                        case "providertype":
                            ListItem allTypeOption = keyValue.Value.Where(item => string.IsNullOrEmpty(item.Value)).FirstOrDefault();
                            if (allTypeOption != null)
                            {
                                allTypeOption.Text = Properties.HxResources.ProviderDirectoryAllTypes;
                            }
                            break;
                        case "specialty":
                            ListItem allSpecialtyOption = keyValue.Value.Where(item => string.IsNullOrEmpty(item.Value)).FirstOrDefault();
                            if (allSpecialtyOption != null)
                            {
                                allSpecialtyOption.Text = Properties.HxResources.ProviderDirectoryAllSpecialties;
                            }
                            break;
                    }
                }

                return options;
            }
            catch (Exception e)
            {
                HandleApiException(e);
                // Unlike the other option methods, failure returns an empty list, so callers can
                // iterate without a null check.
                return new List<KeyValuePair<string, ListItem[]>>();
            }
        }

        /// <summary>
        /// Request a list of provider records with optional filter values.
        /// </summary>
        /// <param name="request">Request object for providers to filter by</param>
        /// <param name="serviceId">ID of the service for which the application is referencing</param>
        public async Task<SearchResponse<PractitionerRecord>> SearchPractitionersAsync(ProviderSearchRequest request, Guid serviceId)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, serviceId);
                // Returns null on failure, which callers must treat differently from an empty
                // result.
                return await GetPublicApiClient().ProviderDirectoryPractitionersSearch(request, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Request a list of facilities records with optional filter values.
        /// </summary>
        /// <param name="request">Request object for providers to filter by</param>
        /// <param name="serviceId">ID of the service for which the application is referencing</param>
        public async Task<SearchResponse<FacilityRecord>> SearchFacilitiesAsync(ProviderSearchRequest request, Guid serviceId)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, serviceId);
                return await GetPublicApiClient().ProviderDirectoryFacilitiesSearch(request, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }

        /// <summary>
        /// Attempt to find the geolocation for a physical address.
        /// </summary>
        /// <param name="request">Geolocate with cache request object</param>
        /// <param name="serviceId">ID of the service for which the application is referencing</param>
        public async Task<GeocodeWithCacheResponse> GeocodeWithCacheAsync(GeocodeWithCacheRequest request, Guid serviceId)
        {
            try
            {
                var queryParams = new PublicServiceQueryParams(ConnectionInfo, serviceId);
                // The geocoding request goes through the provider directory endpoint. Null is
                // returned if it fails.
                return await GetPublicApiClient().ProviderDirectoryGeocodeWithCache(request, queryParams);
            }
            catch (Exception e)
            {
                HandleApiException(e);
                return null;
            }
        }
    }
}
