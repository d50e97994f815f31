/*
 * Runs a facility search and holds what the results page binds to. RefreshDataFromModel first sets
 * the three chip texts from the request, then empties Facilities, calls the provider directory API
 * and wraps each record in a FacilitySummaryViewModel. IsRecordEmpty is set last, from the final
 * count. The chip texts notify through SetProperty, and Facilities notifies through its own
 * collection events.
 */
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using RalneNix.Models.ProviderDirectory;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// The facility search results: what was searched for, as chips, and the facilities found.
    /// </summary>
    public class FacilityResultsViewModel : BaseViewModel
    {
        private readonly ProviderDirectoryApiManager _providerDirectoryApiManager;
        private string _providerTypeText;
        private string _searchRadiusMessage;
        private string _networkPlanText;
        private bool _isRecordEmpty;

        public FacilityResultsViewModel(ProviderDirectoryApiManager providerDirectoryApiManager)
        {
            _providerDirectoryApiManager = providerDirectoryApiManager;
        }

        public RangedObservableCollection<FacilitySummaryViewModel> Facilities { get; } = new RangedObservableCollection<FacilitySummaryViewModel>();

        public string ProviderTypeText
        {
            get => _providerTypeText;
            set => SetProperty(ref _providerTypeText, value);
        }

        public string SearchRadiusMessage
        {
            get => _searchRadiusMessage;
            set => SetProperty(ref _searchRadiusMessage, value);
        }

        public string NetworkPlanText
        {
            get => _networkPlanText;
            set => SetProperty(ref _networkPlanText, value);
        }

        public bool IsRecordEmpty
        {
            get => _isRecordEmpty;
            set => SetProperty(ref _isRecordEmpty, value);
        }

        /// <summary>
        /// Shows the search's criteria and runs it; a failed search shows as no results.
        /// </summary>
        public async Task RefreshDataFromModel(ProviderSearchRequest searchRequest)
        {
            // The chips are set before the await, so they update even when no search is made.
            ProviderTypeText = searchRequest.GetSearchModifier("providertypetext");
            SearchRadiusMessage = searchRequest.GetSearchRadiusMessage();
            NetworkPlanText = searchRequest.GetSearchModifier("networktext");

            // Cleared first so earlier results never sit beside new ones. Clear raises its own
            // notification, and AddRange then raises one for the whole page.
            Facilities.Clear();
            // Without a provider directory service id no call is made, and the list stays empty.
            if (ServiceHelper.ProvDirServiceId.HasValue)
            {
                var response = await _providerDirectoryApiManager.SearchFacilitiesAsync(searchRequest, ServiceHelper.ProvDirServiceId.Value);
                // A null response and null Records both leave the list empty. A response with zero
                // records does too, so IsRecordEmpty becomes true.
                if (response?.Records != null)
                {
                    Facilities.AddRange(response.Records.Select(record => new FacilitySummaryViewModel(record)));
                }
            }

            // Read after the await, so it matches the list as it is once the search is done.
            IsRecordEmpty = Facilities.Count == 0;
        }
    }
}
