/*
 * Shows one facility's details: Shell navigation passes the "facilityId" query value to
 * OrgFacilityIdRaw, and LoadDataAsync later uses that stored id to search the provider directory
 * service. The first matching record becomes the page's view model and is logged to analytics.
 * Loading needs the id to be set first and a provider directory service id to exist.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.ViewModels;
using RalneNix.Models.ProviderDirectory;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.ProviderDirectory
{
    /// <summary>
    ///     Code-behind for the <see cref="FacilityDetailPage"/> XAML file.
    /// </summary>
    [QueryProperty(nameof(OrgFacilityIdRaw), "facilityId")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacilityDetailPage
    {
        private string _orgFacilityIdRawValue;

        private string _orgFacilityIdRaw
        {
            get => _orgFacilityIdRawValue;
            set
            {
                // Ordinal comparison, so only an actually different id raises a property change.
                if (string.Equals(_orgFacilityIdRawValue, value, StringComparison.Ordinal))
                    return;

                _orgFacilityIdRawValue = value;
                OnPropertyChanged();
            }
        }

        protected override bool RequiresNavbarIcons => false;

        public string OrgFacilityIdRaw
        {
            set
            {
                if (_orgFacilityIdRaw == value)
                    return;

                _orgFacilityIdRaw = value;
            }
        }

        public FacilityDetailPage()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            // With no id or no service id, the page returns without requesting anything and keeps
            // its current binding context.
            if (string.IsNullOrEmpty(_orgFacilityIdRaw) || ServiceHelper.ProvDirServiceId == null)
                return;
            
            //Redownload facility
            var searchRequest = new ProviderSearchRequest();
            // Sends the facility id as the "orgProviderId" search modifier.
            searchRequest.AddUpdateSearchModifier("orgProviderId", _orgFacilityIdRaw);

            searchRequest.isView = true;
            searchRequest.flatten = false;

            var facilityResponse = await ApiManager.ProviderDirectory.SearchFacilitiesAsync(searchRequest,
                ServiceHelper.ProvDirServiceId.Value);

            // An empty result changes nothing and logs no event. Records after the first are
            // ignored.
            if (facilityResponse.Records.Count > 0)
            {
                // There can be only one
                var facility = facilityResponse.Records[0];
                BindingContext = new FacilityDetailViewModel(facility);
                Analytics.TrackEvent("ProviderDirectory.Facility.Detail.Viewed", facility.AnalyticsProperties);
            }
        }
    }
}
