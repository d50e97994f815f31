/*
 * Runs a practitioner search and holds what the results page binds to. RefreshDataFromModel sets
 * four chip texts from the request (specialty, radius, provider name and network), then empties
 * Practitioners, calls the provider directory API and wraps each record in a
 * PractitionerSummaryViewModel. IsRecordEmpty is set last, from the final count. The chip texts
 * notify through SetProperty, and the list notifies through its collection events.
 */
using System.Linq;
using System.Threading.Tasks;
using RalneNix.Api;
using RalneNix.AppShell.Helpers;
using RalneNix.Models.ProviderDirectory;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// The practitioner search results: what was searched for, as chips, and the practitioners found.
    /// </summary>
    public class PractitionerResultsViewModel : BaseViewModel
    {
        private readonly ProviderDirectoryApiManager _providerDirectoryApiManager;
        private string _specialtyText;
        private string _searchRadiusMessage;
        private string _providerNameText;
        private string _networkPlanText;
        private bool _isRecordEmpty;

        public PractitionerResultsViewModel(ProviderDirectoryApiManager providerDirectoryApiManager)
        {
            _providerDirectoryApiManager = providerDirectoryApiManager;
        }

        public RangedObservableCollection<PractitionerSummaryViewModel> Practitioners { get; } = new RangedObservableCollection<PractitionerSummaryViewModel>();

        public string SpecialtyText
        {
            get => _specialtyText;
            set => SetProperty(ref _specialtyText, value);
        }

        public string SearchRadiusMessage
        {
            get => _searchRadiusMessage;
            set => SetProperty(ref _searchRadiusMessage, value);
        }

        public string ProviderNameText
        {
            get => _providerNameText;
            set => SetProperty(ref _providerNameText, value);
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
            // All four chips are set before the await, so they update even when no search is made
            // or it finds nothing.
            SpecialtyText = searchRequest.GetSearchModifier("specialtytext");
            SearchRadiusMessage = searchRequest.GetSearchRadiusMessage();
            // The name the user searched by, under the "fullname" modifier, unlike the other
            // chips, which read "…text" modifiers.
            ProviderNameText = searchRequest.GetSearchModifier("fullname");
            NetworkPlanText = searchRequest.GetSearchModifier("networktext");

            // Cleared before the call so results from a previous search never mix with new ones.
            // Clear notifies once, and AddRange notifies once more for the whole page.
            Practitioners.Clear();
            // With no provider directory service id no search is made, and the page shows as
            // empty.
            if (ServiceHelper.ProvDirServiceId.HasValue)
            {
                var response = await _providerDirectoryApiManager.SearchPractitionersAsync(searchRequest, ServiceHelper.ProvDirServiceId.Value);
                // A null response and null Records both leave the list empty.
                if (response?.Records != null)
                {
                    // Each PractitionerSummaryViewModel sorts and wraps its own practitioner's
                    // facilities while it is built, so all that work is done before AddRange
                    // raises its single notification.
                    Practitioners.AddRange(response.Records.Select(record => new PractitionerSummaryViewModel(record)));
                }
            }

            // Evaluated after the await, so it reflects the final list. Zero records, a null reply
            // and a missing service id all give true.
            IsRecordEmpty = Practitioners.Count == 0;
        }
    }
}
