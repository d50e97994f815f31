/*
 * Shared base for provider directory search pages. It keeps one static search request and map
 * radius for all pages, and fills the request from the device location or a geocoded address. It
 * also validates, recolors and hides form fields by names read from the provider directory service
 * settings. Subclasses supply data loading and the two setting keys. Setting names are capitalized
 * and looked up as named StackLayout wrappers on the page, so those element names must match the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using RalneNix.Models;
using RalneNix.Models.ProviderDirectory;
using RalneNix.AppShell.Helpers;
using RalneNix.Properties;

namespace RalneNix.AppShell.ProviderDirectory
{
    public abstract class ProviderDirectoryPageBase : BaseShellPage
    {
        #region Search Request

        /// <summary>
        /// Static, so every page instance reads the same request, and SetSearchRequest replaces it
        /// wholesale. The text properties below read their values back from it.
        /// </summary>
        internal static ProviderSearchRequest SearchRequest { get; set; }

        #endregion

        #region Location Search Mode

        /// <summary>
        /// Decides which message SearchRadiusMessage builds, and starts in Address mode.
        /// </summary>
        internal SearchMode CurrentSearchMode = SearchMode.Address;

        /// <summary>
        /// Shared radius that is written into the radius modifier and formatted into the radius
        /// messages. Changing it alters an existing request only after SetSearchRequest runs again.
        /// </summary>
        internal static double MapRadius = 25;

        private Location _currentLocation;
        internal Location CurrentLocation
        {
            get => _currentLocation;
            set
            {
                // Returns early when Equals reports no change, so bindings are not notified
                // needlessly.
                if (Equals(_currentLocation, value)) return;
                _currentLocation = value;
                OnPropertyChanged(nameof(CurrentLocation));
            }
        }

        #endregion

        #region Current Search Parameters

        /// <summary>
        /// Each is null when no request has been built or the modifier is absent.
        /// </summary>
        public string SpecialtyText => SearchRequest?.GetSearchModifier("specialtytext");
        public string LocationText => SearchRequest?.GetSearchModifier("locationtext");
        public string ProviderTypeText => SearchRequest?.GetSearchModifier("providertypetext");

        /// <summary>
        /// CurrentLocation mode always yields a message. Address mode does so only when
        /// LocationText is not blank, and every other case gives an empty string. For example,
        /// MapRadius 25 in CurrentLocation mode formats the current-location resource with 25.
        /// </summary>
        public string SearchRadiusMessage
        {
            get
            {
                switch (CurrentSearchMode)
                {
                    case SearchMode.CurrentLocation:
                        return string.Format(HxResources.ProvDirCurrentLocationRadiusMsg, MapRadius);
                    case SearchMode.Address:
                        if (!string.IsNullOrWhiteSpace(LocationText))
                        {
                            return string.Format(HxResources.ProvDirTextLocationRadiusMsg, MapRadius, LocationText);
                        }
                        break;
                }
                return "";
            }
        }

        private void UpdateUI(bool forFacility)
        {
            // Only one of the two type texts is refreshed, chosen by forFacility, followed by the
            // location text and the radius message.
            OnPropertyChanged(forFacility ? nameof(ProviderTypeText) : nameof(SpecialtyText));
            OnPropertyChanged(nameof(LocationText));
            OnPropertyChanged(nameof(SearchRadiusMessage));
        }

        #endregion

        #region Data Retrieval
        protected abstract override Task LoadDataAsync();

        #endregion

        #region Current Location Search

        /// <summary>
        /// Tries the last known location first, then a fresh lookup with a 10-second timeout. Every
        /// failure ends in an alert rather than an exception to the caller, and CurrentSearchMode
        /// is not changed here.
        /// </summary>
        internal async Task SetupCurrentLocationSearchMode(bool forFacility)
        {
            try
            {
                CurrentLocation = await Geolocation.GetLastKnownLocationAsync();
                if (CurrentLocation == null)
                    CurrentLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(10)));

                if (CurrentLocation != null)
                {
                    // This must come before adding "locationtext" because SetSearchRequest
                    // replaces the whole request and would drop that modifier.
                    SetSearchRequest(forFacility);
                    SearchRequest.AddUpdateSearchModifier("locationtext", "Current location");
                    UpdateUI(forFacility);
                    return;
                }

                // Reached only when both lookups returned null, and the general catch below shows
                // this message.
                throw new Exception("Unable to get your current location.");
            }
            catch (FeatureNotSupportedException)
            {
                await DisplayAlert("Alert", "Location is not supported on this device.", "Cancel");
            }
            catch (FeatureNotEnabledException)
            {
                await DisplayAlert("Alert", "Location is not enabled on this device.", "Cancel");
            }
            catch (PermissionException)
            {
                await DisplayAlert("Alert", "Permission has not been granted to use your location.", "Cancel");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Alert", ex.Message, "Cancel");
            }
        }

        #endregion

        #region Geocode Address

        /// <summary>
        /// Returns null when the address is blank, no service id is set, there are no results, or
        /// the first result lacks a latitude or longitude. Only the first result is used.
        /// </summary>
        internal async Task<Location> GeocodeAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address) || !ServiceHelper.ProvDirServiceId.HasValue) return null;

            var request = new GeocodeWithCacheRequest
            {
                address = address
            };

            var response = await ApiManager.ProviderDirectory.GeocodeWithCacheAsync(request, ServiceHelper.ProvDirServiceId.Value);

            if (response?.results == null || response.results?.Count == 0) return null;

            var lat = response.results?[0].geometry?.location?.lat;
            var lon = response.results?[0].geometry?.location?.lng;
            if (!lat.HasValue || !lon.HasValue) return null;

            return new Location(lat.Value, lon.Value);
        }

        #endregion

        #region Search Request

        /// <summary>
        /// Builds a fresh request, discarding all earlier modifiers. With a location it adds lat,
        /// lon and radius, formatted invariantly so 12.5 never becomes "12,5", and sorts by
        /// distance. Without one it sorts by facility name or last name.
        /// </summary>
        internal void SetSearchRequest(bool forFacility)
        {
            var searchRequest = new ProviderSearchRequest();

            if (CurrentLocation != null)
            {
                searchRequest.AddUpdateSearchModifier("lat", FormattableString.Invariant($"{CurrentLocation.Latitude}"));
                searchRequest.AddUpdateSearchModifier("lon", FormattableString.Invariant($"{CurrentLocation.Longitude}"));
                searchRequest.AddUpdateSearchModifier("radius", FormattableString.Invariant($"{MapRadius}"));
                searchRequest.AddUpdateSearchModifier("sortfield", "Distance");
            }
            else
            {
                searchRequest.AddUpdateSearchModifier("sortfield", forFacility ? "FacilityName" : "LastName");
            }

            SearchRequest = searchRequest;
        }

        /// <summary>
        /// For each required name it finds the wrapper, then the Entry directly inside it or a
        /// Picker inside a nested StackLayout. Every field is checked and recolored; the loop does
        /// not stop at the first failure. Wrappers that are not found are skipped, and a wrapper
        /// with neither control counts as valid.
        /// </summary>
        protected bool ValidateSearchRequest()
        {
            var modelIsValid = true;

            var requiredFields = GetRequiredFields();
            // With no required fields configured the form is valid and no control is recolored.
            if (requiredFields.Count <= 0) return true;

            foreach (var item in requiredFields)
            {
                // Capitalizes only the first letter, so "location" looks up an element named
                // "Location". GetRequiredFields drops empty entries, so an empty name never
                // reaches Substring.
                var field = $"{item.Substring(0, 1).ToUpper()}{item.Substring(1)}";
                var queryFieldWrapper = this.FindByName<StackLayout>(field);
                if (queryFieldWrapper == null) continue;

                var isValid = true;
                // The type checks are exact, so controls that derive from Entry or Picker are not
                // found.
                var entry = queryFieldWrapper.Children.FirstOrDefault(x => x.GetType() == typeof(Entry)) as Entry;
                var stackWrapper = queryFieldWrapper.Children.FirstOrDefault(x => x.GetType() == typeof(StackLayout)) as StackLayout;
                var picker = stackWrapper?.Children.FirstOrDefault(x => x.GetType() == typeof(Picker)) as Picker;

                if (entry != null)
                {
                    // The literal "Any Location" counts as an empty entry.
                    isValid = !string.IsNullOrEmpty(entry.Text) && !entry.Text.Equals("Any Location");
                }
                else if (picker != null)
                {
                    // Index 0 counts as no choice, which also rejects an unset picker (-1).
                    isValid = picker.SelectedIndex > 0;
                }

                if (!isValid)
                {
                    // Update UI
                    queryFieldWrapper.Children
                        .OfType<Label>()
                        .ForEach(label => label.TextColor = CurrentColorManager.FormErrorText);
                    if (entry != null)
                    {
                        entry.TextColor = CurrentColorManager.FormErrorText;
                        entry.PlaceholderColor = CurrentColorManager.FormErrorText;
                        ValidateLocationField(queryFieldWrapper, isValid);
                    }

                    if (picker != null)
                    {
                        picker.TextColor = CurrentColorManager.FormErrorText;
                    }
                }
                else
                {
                    // Update UI
                    queryFieldWrapper.Children
                        .OfType<Label>()
                        .ForEach(label => label.TextColor = CurrentColorManager.PrimaryColor);
                    if (entry != null)
                    {
                        entry.TextColor = Color.Default;
                        entry.PlaceholderColor = Color.Default;
                        ValidateLocationField(queryFieldWrapper, isValid);
                    }

                    if (picker != null)
                    {
                        picker.TextColor = Color.Default;
                    }
                }

                modelIsValid = modelIsValid && isValid;
            }

            return modelIsValid;
        }

        /// <summary>
        /// Colors the label whose text equals the location label resource inside each FlexLayout
        /// child. The method returns at the first FlexLayout that has no such label.
        /// </summary>
        private void ValidateLocationField(StackLayout fieldWrapper, bool isValid)
        {
            var locationFields = fieldWrapper.Children.OfType<FlexLayout>().ToList();

            foreach (var layout in locationFields)
            {
                var label = layout.Children.OfType<Label>()?.FirstOrDefault(l => l.Text == HxResources.ProvDirLocationLabel);
                if (label == null) return;

                label.TextColor = isValid ? CurrentColorManager.PrimaryColor : CurrentColorManager.FormErrorText;
            }
        }

        /// <summary>
        /// An empty list, from a missing service id or a missing setting, makes
        /// ValidateSearchRequest treat the form as valid.
        /// </summary>
        private IList<string> GetRequiredFields()
        {
            var requiredFields = new List<string>();
            if (!ServiceHelper.ProvDirServiceId.HasValue) return requiredFields;

            var settings = ServiceHelper
                .GetService(MobileServiceType.ProviderDirectory)
                .Service.Settings;

            // The value is pipe-separated, so "specialty|location" gives two fields; empty parts are skipped.
            var selectedSetting = settings.FirstOrDefault(x => x.Name == GetRequiredFieldKey());
            if (selectedSetting?.Value != null)
                requiredFields = selectedSetting.Value?
                    .Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .ToList();

            return requiredFields;
        }

        /// <summary>
        /// Returns the setting key for required fields
        /// </summary>
        protected abstract string GetRequiredFieldKey();

        /// <summary>
        /// Wrappers named after searchable fields become the visible set. Each StackLayout child of
        /// the form is then shown only if it is in that set, except wrappers holding a Button
        /// directly, which are left as they are. Other children are untouched, and nothing changes
        /// unless the page content is a ScrollView holding a StackLayout.
        /// </summary>
        protected void HideNonSearchableFields()
        {
            var searchableFields = GetSearchableFields();
            var visibleWrappers = new List<StackLayout>();

            searchableFields.ForEach(field =>
            {
                var fieldName = $"{field.Substring(0, 1).ToUpper()}{field.Substring(1)}";
                var queryFieldStackWrapper = this.FindByName<StackLayout>(fieldName);
                if (queryFieldStackWrapper != null)
                    visibleWrappers.Add(queryFieldStackWrapper);
            });

            if (!(this.Content is ScrollView scrollview) ||
                !(scrollview.Content is StackLayout searchFormLayout)) return;

            searchFormLayout.Children.ForEach(child =>
            {
                if (!(child is StackLayout childWrapper) ||
                    childWrapper.Children.Any(field => field.GetType() == typeof(Button))) return;

                childWrapper.IsVisible = visibleWrappers.Contains(childWrapper);
            });
        }

        /// <summary>
        /// Reads the setting named by the subclass key and splits it on '|'. Unlike the
        /// required-field split, empty entries are not removed here. It is virtual so a subclass
        /// can supply its own list.
        /// </summary>
        protected virtual IList<string> GetSearchableFields()
        {
            var fields = new List<string>();
            if (!ServiceHelper.ProvDirServiceId.HasValue) return fields;

            var settings = ServiceHelper
                .GetService(MobileServiceType.ProviderDirectory)
                .Service.Settings;

            var selectedSetting = settings.FirstOrDefault(x => x.Name == GetSearchableFieldKey());
            if (selectedSetting?.Value != null)
                fields = selectedSetting.Value?
                    .Split(new char[] { '|' })
                    .ToList();

            return fields;
        }

        /// <summary>
        /// Returns the setting key for searchable fields
        /// </summary>
        protected abstract string GetSearchableFieldKey();
        #endregion

        /// <summary>
        /// Returns the index of the first item whose Value equals defaultValue, or 0 when nothing
        /// matches or the list is null or empty. For example, values ["", "A", "B"] with "B" give
        /// 2, and "C" gives 0.
        /// </summary>
        protected int FindIndexForDefaultValue(IList<ListItem> listItems, string defaultValue)
        {
            var selectedIndex = 0;

            for (int i = 0; i < listItems?.Count; i++)
            {
                if (listItems[i].Value != defaultValue) continue;
                selectedIndex = i;
                break;
            }

            return selectedIndex;
        }
    }
}
