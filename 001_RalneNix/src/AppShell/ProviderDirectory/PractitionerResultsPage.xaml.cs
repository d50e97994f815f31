/*
 * Shows practitioner search results for a search request passed in through Shell navigation.
 * Navigation sets the query property to a URL-escaped JSON string. LoadDataAsync records an
 * analytics event, unescapes and deserializes that string, and hands the request to the view model
 * to refresh its results.
 */
using System;
using System.Threading.Tasks;
using RalneNix.AppShell.ViewModels;

// Application
using Newtonsoft.Json;

// Xamarin Forms
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalneNix.Models.ProviderDirectory;
using RalneNix.AppShell.Navigation;

namespace RalneNix.AppShell.ProviderDirectory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(qpSearchRequest), Routes.SearchRequestParam)]
    public partial class PractitionerResultsPage : BaseShellPage
    {

        public PractitionerResultsPage()
        {
            // The view model is assigned before InitializeComponent, so the XAML bindings resolve
            // against it as soon as they are created.
            BindingContext = new PractitionerResultsViewModel(ApiManager.ProviderDirectory);
            InitializeComponent();
        }

        protected override bool RequiresNavbarIcons => false; //Hide, as we are in tab 1.


        protected override async Task LoadDataAsync()
        {
            Analytics.TrackEvent("ProviderDirectory.Practitioner.Results.Viewed");

            // With no query value, only the analytics event is recorded and no results are loaded.
            if (!string.IsNullOrEmpty(qpSearchRequest))
            {
                // The query value arrives URL-escaped, so it must be unescaped before the JSON is
                // parsed.
                var decodedSearchString = Uri.UnescapeDataString(qpSearchRequest);
                var searchRequest = JsonConvert.DeserializeObject<ProviderSearchRequest>(decodedSearchString);

                var viewModel = (BindingContext as PractitionerResultsViewModel);

                // If BindingContext is not this view model type, loading stops quietly.
                if (viewModel is null)
                {
                    return;
                }

                await viewModel.RefreshDataFromModel(searchRequest);

            }
        }




        //Used to pass in request from Navigation
        private string searchRequestValue;
        public string qpSearchRequest
        {
            get => searchRequestValue;
            set
            {
                // An ordinal match with the stored value skips raising a change notification.
                if (string.Equals(searchRequestValue, value, StringComparison.Ordinal))
                {
                    return;
                }
                searchRequestValue = value;
                OnPropertyChanged(nameof(qpSearchRequest));
            }
        }
    }
}
