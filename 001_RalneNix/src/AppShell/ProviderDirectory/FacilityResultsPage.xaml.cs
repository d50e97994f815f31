/*
 * Shows facility search results on a Shell page whose route passes a URI-escaped JSON search
 * request through the query property. When the page loads data, it logs an analytics view event,
 * then unescapes and deserializes the request and hands it to the view model to refresh. An empty
 * request loads nothing.
 */
using RalneNix.AppShell.ViewModels;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.AppShell.Navigation;

namespace RalneNix.AppShell.ProviderDirectory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpSearchRequest), Routes.SearchRequestParam)]
    public partial class FacilityResultsPage : BaseShellPage
    {
        private string mSearchRequest;

        public string qpSearchRequest
        {
            get => mSearchRequest;
            set
            {
                // Ordinal comparison skips repeated identical values, so no redundant change
                // notification is raised.
                if (String.Equals(mSearchRequest, value, StringComparison.Ordinal))
                    return;

                mSearchRequest = value;
                OnPropertyChanged(nameof(qpSearchRequest));
            }
        }

        protected override bool RequiresNavbarIcons => false;

        public FacilityResultsPage()
        {
            BindingContext = new FacilityResultsViewModel(ApiManager.ProviderDirectory);
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            Analytics.TrackEvent("ProviderDirectory.Facility.Results.Viewed");

            if (!String.IsNullOrEmpty(qpSearchRequest))
            {
                // The query value arrives escaped, so "%7B" must become "{" before JSON parsing.
                var searchReq = JsonConvert.DeserializeObject<Models.ProviderDirectory.ProviderSearchRequest>(Uri.UnescapeDataString(qpSearchRequest));
                // If the binding context is no longer this view model, loading stops quietly.
                if (!(BindingContext is FacilityResultsViewModel facilityResultsViewModel))
                    return;

                await facilityResultsViewModel.RefreshDataFromModel(searchReq);
            }
        }
    }
}
