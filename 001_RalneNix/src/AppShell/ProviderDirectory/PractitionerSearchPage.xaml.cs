/*
 * Drives the practitioner search form: it loads the specialty and network picker options, builds a
 * search request from the form and navigates to the results page with that request as JSON.
 * LoadDataAsync fills the option lists, either from one combined options call or from two separate
 * calls depending on a service setting. It then picks default selections from a JSON setting, or
 * the first entry when that setting is absent. Focusing the location entry or tapping the
 * current-location button switches the shared CurrentSearchMode, CurrentLocation and locationText
 * state through SetupSearchMode. The search click then reads that state in SetSearchRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Navigation;
using RalneNix.Models;
using RalneNix.Models.ProviderDirectory;
using RalneNix.Pages;
using RalneNix.Properties;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.ProviderDirectory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PractitionerSearchPage : ProviderDirectoryPageBase
    {
        /// <summary>
        /// Backs the name entry through the page binding; it is sent as the fullname modifier on
        /// every search.
        /// </summary>
        private string practitionerNameText;
        /// <summary>
        /// Holds the location text taken at the last mode switch or search; ResetLocation clears
        /// it.
        /// </summary>
        private string locationText;
        /// <summary>
        /// Assigned in LoadDataAsync; the default picker index is looked up against this list.
        /// </summary>
        private IList<ListItem> specialtyOptions;
        private IList<ListItem> networkOptions;

        protected override string GetRequiredFieldKey()
        {
            return Keys.PD3PractitionerRequiredFields;
        }

        protected override string GetSearchableFieldKey()
        {
            return Keys.PD3PractitionerSearchableFields;
        }

        public string PractitionerNameText
        {
            get
            {
                return practitionerNameText;
            }

            set
            {
                if (string.Equals(practitionerNameText, value, StringComparison.Ordinal))
                {
                    return;
                }

                practitionerNameText = value;
                OnPropertyChanged(nameof(PractitionerNameText));
            }
        }

        public IList<ListItem> SpecialtyOptions
        {
            get
            {
                return specialtyOptions;
            }
            set
            {
                // Uses Equals rather than item comparison, so assigning a different list with the
                // same items still raises PropertyChanged.
                if (Equals(specialtyOptions, value))
                {
                    return;
                }

                specialtyOptions = value;
                OnPropertyChanged(nameof(SpecialtyOptions));
            }
        }

        public IList<ListItem> NetworkOptions
        {
            get
            {
                return networkOptions;
            }
            set
            {
                if (Equals(networkOptions, value))
                {
                    return;
                }

                networkOptions = value;
                OnPropertyChanged(nameof(NetworkOptions));
            }
        }

        public PractitionerSearchPage()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this page as
            // soon as they are created.
            BindingContext = this;
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            Analytics.TrackEvent("ProviderDirectory.Practitioner.Search.Viewed");

            MobileService mobileService = ServiceHelper.GetService(MobileServiceType.ProviderDirectory);
            // Without a provider-directory service or its ID, nothing is loaded and the pickers
            // keep no selection.
            if (mobileService?.Service.ServiceID != null)
            {
                // Convert.ToBoolean gives false for a missing setting, which falls to the separate
                // calls; a value other than true or false throws a FormatException.
                if (Convert.ToBoolean(mobileService.Service.Settings.FirstOrDefault(item => item.Name == Keys.PopulateFiltersFromSolr)?.Value))
                {
                    FilterSearchRequest request = new FilterSearchRequest();
                    List<KeyValuePair<string, ListItem[]>> filters = await ApiManager.ProviderDirectory.GetAllOptionsAsync(request, mobileService.Service.ServiceID);

                    // FirstOrDefault on a list of pairs gives a default pair whose Value is null
                    // when the key is missing, so the empty array keeps the picker list non-null.
                    this.SpecialtyOptions = filters.FirstOrDefault(item => item.Key == "specialty").Value ?? new ListItem[] { };
                    this.NetworkOptions = filters.FirstOrDefault(item => item.Key == "network").Value ?? new ListItem[] { };
                }
                else
                {
                    FilterSearchRequest request = new FilterSearchRequest();
                    // Both calls reuse the same empty request and run one after the other.
                    this.SpecialtyOptions = await ApiManager.ProviderDirectory.GetSpecialtyOptionsAsync(request, mobileService.Service.ServiceID);
                    this.NetworkOptions = await ApiManager.ProviderDirectory.GetNetworkOptionsAsync(request, mobileService.Service.ServiceID);
                }

                string defaultParams = mobileService.Service.Settings.FirstOrDefault(item => item.Name == Keys.PD3PractitionerDefaultValues)?.Value;
                if (!string.IsNullOrEmpty(defaultParams))
                {
                    // Malformed JSON throws here; a missing "specialty" or "network" key passes
                    // null to FindIndexForDefaultValue through the null-conditional.
                    JObject values = JObject.Parse(defaultParams);
                    this.PractitionerSpecialtyPicker.SelectedIndex = this.FindIndexForDefaultValue(this.SpecialtyOptions, values["specialty"]?.ToString());
                    this.NetworkPicker.SelectedIndex = this.FindIndexForDefaultValue(this.NetworkOptions, values["network"]?.ToString());
                }
                else
                {
                    // With no default setting, each picker starts on its first option.
                    this.PractitionerSpecialtyPicker.SelectedIndex = 0;
                    this.NetworkPicker.SelectedIndex = 0;
                }

                HideNonSearchableFields();
            }
        }

        private async void SearchButton_Clicked(object sender, EventArgs e)
        {
            // When validation fails, no request is built and no navigation happens.
            if (!ValidateSearchRequest())
            {
                return;
            }

            // The request must be complete before GetJSONString serializes it for the results
            // route.
            await SetSearchRequest();
            await GoToPage(Routes.PractitionerResultsWithParams, SearchRequest.GetJSONString());
        }

        private async void UseCurrentLocationButton_Clicked(object sender, EventArgs e)
        {
            // The mode change runs under the loader because it may wait on a location lookup or
            // geocoding.
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                await SetupSearchMode(SearchMode.CurrentLocation);
            });
        }
        private async void PractitionerLocationEntry_OnFocus(object sender, EventArgs e)
        {
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
            {
                await SetupSearchMode(SearchMode.Address);
            });
        }

        /// <summary>
        /// Returns the form to plain address mode: entry empty, not italic, no coordinates.
        /// </summary>
        private void ResetLocation()
        {
            this.PractitionerLocationEntry.FontAttributes = FontAttributes.None;
            this.PractitionerLocationEntry.Text = "";
            this.CurrentLocation = null;
            this.locationText = null;
            this.CurrentSearchMode = SearchMode.Address;
        }

        /// <summary>
        /// Fills SearchRequest from the form. Only fields listed as searchable get specialty,
        /// location or network modifiers; fullname, search mode and radius are always set.
        /// </summary>
        private async Task SetSearchRequest()
        {
            // The address is geocoded again at search time because the text may have been edited
            // after the focus handler geocoded it; a cleared entry gives no location.
            if (this.CurrentSearchMode == SearchMode.Address)
            {
                this.CurrentLocation = await this.GeocodeAddress(this.PractitionerLocationEntry.Text);
            }

            // The base overload runs first, and the modifiers below are then added to or updated
            // on the request it prepares.
            this.SetSearchRequest(false);

            IList<string> fields = this.GetSearchableFields();
            if (fields.Contains("specialty"))
            {
                ListItem selectedValue = this.GetSpecialtySelectedItem();
                // With nothing selected, the fallback item sends an empty value, meaning all
                // specialties.
                SearchRequest.AddUpdateSearchModifier("specialty", selectedValue.Value ?? "");
                SearchRequest.AddUpdateSearchModifier("specialtytext", selectedValue.Text ?? "");
            }

            if (fields.Contains("location"))
            {
                // A blank or whitespace entry is sent as "Any Location", while the geocoding above
                // gets the raw text.
                SearchRequest.AddUpdateSearchModifier("locationtext", !string.IsNullOrWhiteSpace(this.PractitionerLocationEntry.Text) ? this.PractitionerLocationEntry.Text : "Any Location");
                this.locationText = this.LocationText;
            }

            if (fields.Contains("network"))
            {
                ListItem selectedValue = this.GetNetworkSelectedItem();
                SearchRequest.AddUpdateSearchModifier("network", selectedValue.Value ?? "");
                SearchRequest.AddUpdateSearchModifier("networktext", selectedValue.Text ?? "");
            }

            // Added with no searchable check, because the overridden GetSearchableFields always
            // lists fullname; the value may be null.
            SearchRequest.AddUpdateSearchModifier("fullname", this.PractitionerNameText);
            SearchRequest.SearchMode = CurrentSearchMode;
            SearchRequest.Radius = MapRadius;
        }
        private ListItem GetSpecialtySelectedItem()
        {
            // Fallback returned when the picker has no selection, with an empty value.
            ListItem selectedValue = new ListItem("All Specialties", "");

            if (this.PractitionerSpecialtyPicker.SelectedItem != null)
            {
                selectedValue = this.PractitionerSpecialtyPicker.SelectedItem as ListItem;
            }

            return selectedValue;
        }

        private ListItem GetNetworkSelectedItem()
        {
            // Fallback for no network selection, labelled with the localized all-networks text.
            ListItem selectedValue = new ListItem(HxResources.ProviderDirectoryAllNetworks, "");

            if (this.NetworkPicker.SelectedItem != null)
            {
                selectedValue = this.NetworkPicker.SelectedItem as ListItem;
            }

            return selectedValue;
        }

        /// <summary>
        /// Current-location mode italicizes the entry, awaits the base location setup and then
        /// copies LocationText. Address mode either undoes current-location mode or geocodes the
        /// text already in the entry.
        /// </summary>
        private async Task SetupSearchMode(SearchMode mode)
        {
            switch (mode)
            {
                case SearchMode.CurrentLocation:
                    this.CurrentSearchMode = SearchMode.CurrentLocation;
                    this.PractitionerLocationEntry.FontAttributes = FontAttributes.Italic;
                    await this.SetupCurrentLocationSearchMode(false);
                    this.locationText = this.LocationText;
                    break;

                case SearchMode.Address:
                    // Example: the user taps the current-location button and then focuses the
                    // entry. The entry is cleared with no geocoding, so the current-location text
                    // does not remain as an address.
                    if (this.CurrentSearchMode == SearchMode.CurrentLocation)
                    {
                        this.ResetLocation();
                    }
                    else
                    {
                        this.CurrentSearchMode = SearchMode.Address;
                        this.PractitionerLocationEntry.FontAttributes = FontAttributes.None;
                        this.locationText = this.PractitionerLocationEntry.Text;
                        this.CurrentLocation = await this.GeocodeAddress(this.locationText);
                    }

                    break;
            }
        }

        protected override IList<string> GetSearchableFields()
        {
            IList<string> fields = base.GetSearchableFields();
            // Adds fullname to the list returned by the base class, so SetSearchRequest and field
            // hiding treat the name as searchable.
            fields.Add("fullname");
            return fields;
        }
        private void NetworkPicker_Focused(object sender, FocusEventArgs e)
        {
            // While the picker is open, the chevron points the other way (270) and is disabled so
            // it cannot refocus the picker; unfocus sets it back to 90 and enables it.
            this.NetworkChevronButton.Rotation = 270;
            this.NetworkChevronButton.IsEnabled = false;
        }

        private void NetworkPicker_Unfocused(object sender, FocusEventArgs e)
        {
            this.NetworkChevronButton.Rotation = 90;
            this.NetworkChevronButton.IsEnabled = true;
        }

        private void PractitionerSpecialtyPicker_Focused(object sender, FocusEventArgs e)
        {
            this.PractitionerSpecialtyChevronButton.Rotation = 270;
            this.PractitionerSpecialtyChevronButton.IsEnabled = false;
        }

        private void PractitionerSpecialtyPicker_Unfocused(object sender, FocusEventArgs e)
        {
            this.PractitionerSpecialtyChevronButton.Rotation = 90;
            this.PractitionerSpecialtyChevronButton.IsEnabled = true;
        }

        private void PractitionerSpecialtyChevronButton_Clicked(object sender, EventArgs e)
        {
            // The null-conditional makes the comparison false when the picker is null, so Focus is
            // called only on an existing, unfocused picker.
            if (this.PractitionerSpecialtyPicker?.IsFocused == false)
            {
                this.PractitionerSpecialtyPicker?.Focus();
            }
        }

        private void NetworkChevronButton_Clicked(object sender, EventArgs e)
        {
            // Same guard as the specialty chevron: focus only an existing network picker that is
            // not already focused.
            if (this.NetworkPicker?.IsFocused == false)
            {
                this.NetworkPicker?.Focus();
            }
        }
    }
}
