/*
 * A facility search form. On load it fills the provider type and network pickers from the provider
 * directory service, preselects defaults from a JSON setting and hides fields that are not
 * searchable. The location comes either from an address the user types, which is geocoded, or from
 * the device's current location; CurrentSearchMode records which one is active. On Search the form
 * is validated, SearchRequest is filled with a modifier for each field listed as searchable, and
 * the app navigates to the facility results route with that request serialized as JSON.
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
    public partial class FacilitySearchPage : ProviderDirectoryPageBase
    {
        #region Private fields

        /// <summary>
        /// Location text captured when the search mode last changed or the request was last built;
        /// ResetLocation sets it back to null.
        /// </summary>
        private string locationText;

        private IList<ListItem> providerTypeOptions;
        private IList<ListItem> networkOptions;
        #endregion

        #region Overridden methods

        /// <summary>
        /// These two overrides return the facility variants of the required-field and
        /// searchable-field settings keys.
        /// </summary>
        protected override string GetRequiredFieldKey()
        {
            return RalneNix.Models.ProviderDirectory.Keys.PD3FacilityRequiredFields;
        }

        protected override string GetSearchableFieldKey()
        {
            return RalneNix.Models.ProviderDirectory.Keys.PD3FacilitySearchableFields;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Raises PropertyChanged only when a different list is assigned, so assigning the same
        /// list again does not refresh the bound picker.
        /// </summary>
        public IList<ListItem> ProviderTypeOptions
        {
            get => providerTypeOptions;

            set
            {
                if (!Equals(providerTypeOptions, value))
                {
                    providerTypeOptions = value;
                    OnPropertyChanged(nameof(ProviderTypeOptions));
                }
            }
        }

        public IList<ListItem> NetworkOptions
        {
            get => networkOptions;

            set
            {
                if (!Equals(networkOptions, value))
                {
                    networkOptions = value;
                    OnPropertyChanged(nameof(NetworkOptions));
                }
            }
        }

        #endregion
        public FacilitySearchPage()
            : base()
        {
            // The binding context is set before InitializeComponent, so the XAML bindings to
            // ProviderTypeOptions and NetworkOptions resolve against this page.
            BindingContext = this;
            InitializeComponent();
        }

        private async void SearchButton_Clicked(
            object sender,
            EventArgs e)
        {
            if (!ValidateSearchRequest())
            {
                return;
            }

            // This is awaited before serializing because building the request may first geocode
            // the typed address.
            await SetSearchRequest();

            await GoToPage(Routes.FacilityResultsWithParams, SearchRequest.GetJSONString());
        }

        private async void UseCurrentLocationButton_Clicked(
            object sender,
            EventArgs e)
        {
            // Runs the mode switch behind the loader, since it may wait for the device location or
            // a geocoding call.
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
                await SetupSearchMode(SearchMode.CurrentLocation));
        }

        private async void FacilityLocationEntry_OnFocus(
            object sender,
            EventArgs e)
        {
            // Focusing the entry while in current-location mode clears that location so the user
            // can type an address instead.
            await ErrorHandlingPage.ShowLoaderAsync(async () =>
                await SetupSearchMode(SearchMode.Address));
        }

        /// <summary>
        /// Undoes current-location mode: clears the bold styling, the entry text and the
        /// coordinates, and returns to Address mode.
        /// </summary>
        private void ResetLocation()
        {
            FacilityLocationEntry.FontAttributes = FontAttributes.None;
            FacilityLocationEntry.Text = "";

            CurrentLocation = null;
            locationText = null;
            CurrentSearchMode = SearchMode.Address;
        }

        private async Task SetSearchRequest()
        {
            // Geocodes only in Address mode with non-blank text, so in current-location mode the
            // device coordinates already in CurrentLocation are kept.
            if ((CurrentSearchMode == SearchMode.Address)
                && !string.IsNullOrWhiteSpace(FacilityLocationEntry.Text))
            {
                CurrentLocation = await GeocodeAddress(FacilityLocationEntry.Text);
            }

            SetSearchRequest(true);

            // Each modifier below is added only when its field name is in the searchable list, so
            // a field hidden by configuration never reaches the request.
            var searchableFields = GetSearchableFields();

            // Provider Type
            if (searchableFields.Contains("providertype"))
            {
                var selectedItem = GetProviderTypeSelectedItem();

                // Null values or texts become empty strings, so the modifiers are never null.
                SearchRequest.AddUpdateSearchModifier("providertype", selectedItem.Value ?? "");
                SearchRequest.AddUpdateSearchModifier("providertypetext", selectedItem.Text  ?? "");
            }

            // Location
            if (searchableFields.Contains("location"))
            {
                // A blank entry is sent as the display text "Any Location".
                SearchRequest.AddUpdateSearchModifier("locationtext",
                    !string.IsNullOrWhiteSpace(FacilityLocationEntry.Text) ? FacilityLocationEntry.Text : "Any Location");
                locationText = LocationText;
            }

            // Network
            if (searchableFields.Contains("network"))
            {
                var selectedItem = GetNetworkSelectedItem();

                SearchRequest.AddUpdateSearchModifier("network", selectedItem.Value ?? "");
                SearchRequest.AddUpdateSearchModifier("networktext", selectedItem.Text  ?? "");
            }

            // Search Mode
            SearchRequest.SearchMode = CurrentSearchMode;

            // Radius
            SearchRequest.Radius = MapRadius;
        }

        /// <summary>
        /// Falls back to an "Any Type" item with an empty value when no provider type is picked.
        /// </summary>
        private ListItem GetProviderTypeSelectedItem()
        {
            var selectedItem = new ListItem("Any Type", "");
            if (ProviderTypePicker.SelectedItem != null)
            {
                selectedItem = ProviderTypePicker.SelectedItem as ListItem;
            }

            return selectedItem;
        }

        /// <summary>
        /// Falls back to an "Any Network" item with an empty value when no network is picked.
        /// </summary>
        private ListItem GetNetworkSelectedItem()
        {
            var selectedItem = new ListItem("Any Network", "");
            if (NetworkPicker.SelectedItem != null)
            {
                selectedItem = NetworkPicker.SelectedItem as ListItem;
            }

            return selectedItem;
        }

        /// <summary>
        /// Loads options only when the provider directory service has a service ID; otherwise the
        /// pickers stay empty and no fields are hidden.
        /// </summary>
        protected override async Task LoadDataAsync()
        {
            Analytics.TrackEvent("ProviderDirectory.Facility.Search.Viewed", null);

            // get service
            var service = ServiceHelper.GetService(MobileServiceType.ProviderDirectory);
            if (service?.Service.ServiceID != null)
            {
                // A missing setting gives null, which Convert.ToBoolean turns into false; a value
                // like "True" gives true, and a non-boolean string throws a FormatException.
                var returnFilteredDropDownOptionsFromSolr = Convert.ToBoolean(service.Service.Settings.FirstOrDefault(item => item.Name == RalneNix.Models.ProviderDirectory.Keys.PopulateFiltersFromSolr)?.Value);
                
                if (returnFilteredDropDownOptionsFromSolr)
                {
                    var filterRequest = new FilterSearchRequest(true);
                    var searchResultFilterOptions = await ApiManager.ProviderDirectory.GetAllOptionsAsync(filterRequest, service.Service.ServiceID);
                    // When a key is missing, FirstOrDefault returns a default pair whose Value is
                    // null, so an empty array is used instead.
                    ProviderTypeOptions = searchResultFilterOptions.FirstOrDefault(item => item.Key == "providertype").Value ?? new ListItem[] { };
                    NetworkOptions = searchResultFilterOptions.FirstOrDefault(item => item.Key == "network").Value ?? new ListItem[] { };
                }
                else
                {
                    var filterRequest = new FilterSearchRequest(true);
                    // This branch makes two separate calls and uses ServiceHelper.ProvDirServiceId
                    // rather than the ID of the service fetched above.
                    ProviderTypeOptions = await ApiManager.ProviderDirectory.GetProviderTypeOptionsAsync(filterRequest, ServiceHelper.ProvDirServiceId.Value);
                    NetworkOptions = await ApiManager.ProviderDirectory.GetNetworkOptionsAsync(filterRequest, ServiceHelper.ProvDirServiceId.Value);
                }

                // The setting is a JSON object such as {"providertype":"...","network":"..."}; a
                // key that is absent yields null, which is passed to FindIndexForDefaultValue.
                var defaultValues = service.Service.Settings.FirstOrDefault(item => item.Name == RalneNix.Models.ProviderDirectory.Keys.PD3FacilityDefaultValues)?.Value;
                if (!string.IsNullOrEmpty(defaultValues))
                {
                    var fieldMappings = JObject.Parse(defaultValues);

                    ProviderTypePicker.SelectedIndex = FindIndexForDefaultValue(ProviderTypeOptions, fieldMappings["providertype"]?.ToString());
                    NetworkPicker.SelectedIndex = FindIndexForDefaultValue(NetworkOptions, fieldMappings["network"]?.ToString());
                }
                else
                {
                    // With no defaults configured, both pickers select their first option.
                    this.ProviderTypePicker.SelectedIndex = 0;
                    this.NetworkPicker.SelectedIndex = 0;
                }

                // Runs after the options and selections are set, so it works on fully populated
                // pickers.
                HideNonSearchableFields();
            }
        }

        /// <summary>
        /// Switching to current location loads the device position and bolds the entry text.
        /// Switching to Address while in current-location mode only resets; otherwise it geocodes
        /// whatever text is in the entry.
        /// </summary>
        private async Task SetupSearchMode(SearchMode mode)
        {
            switch (mode)
            {
                case SearchMode.CurrentLocation:
                    CurrentSearchMode = SearchMode.CurrentLocation;
                    await SetupCurrentLocationSearchMode(true);

                    FacilityLocationEntry.FontAttributes = FontAttributes.Bold;
                    locationText = LocationText;

                    break;
                case SearchMode.Address:
                    if (CurrentSearchMode == SearchMode.CurrentLocation)
                    {
                        ResetLocation();
                    }
                    else
                    {
                        CurrentSearchMode = SearchMode.Address;
                        FacilityLocationEntry.FontAttributes = FontAttributes.None;
                        locationText = FacilityLocationEntry.Text;
                        // locationText is the entry text here, so a blank entry is also passed to
                        // GeocodeAddress.
                        CurrentLocation = await GeocodeAddress(locationText);
                    }

                    break;
                default:
                    return;
            }
        }

        private void ProviderTypePicker_Focused(object sender, FocusEventArgs e)
        {
            // While a picker is open its chevron points the other way and is disabled so it cannot
            // be tapped again; the unfocus handlers restore 90 degrees and enable it.
            this.ProviderTypeChevronButton.Rotation = 270;
            this.ProviderTypeChevronButton.IsEnabled = false;
        }

        private void ProviderTypePicker_Unfocused(object sender, FocusEventArgs e)
        {
            this.ProviderTypeChevronButton.Rotation = 90;
            this.ProviderTypeChevronButton.IsEnabled = true;
        }

        private void NetworkPicker_Focused(object sender, FocusEventArgs e)
        {
            this.NetworkChevronButton.Rotation = 270;
            this.NetworkChevronButton.IsEnabled = false;
        }

        private void NetworkPicker_Unfocused(object sender, FocusEventArgs e)
        {
            this.NetworkChevronButton.Rotation = 90;
            this.NetworkChevronButton.IsEnabled = true;
        }

        private void ProviderTypeChevronButton_Clicked(object sender, EventArgs e) 
        {
            // The chevron opens its picker only when the picker is not already focused; a null
            // picker skips both the check and the focus call.
            if (this.ProviderTypePicker?.IsFocused == false)
                this.ProviderTypePicker?.Focus();
        }

        private void NetworkChevronButton_Clicked(object sender, EventArgs e) 
        {
            if (this.NetworkPicker?.IsFocused == false)
                this.NetworkPicker?.Focus();
        }
    }
}
