/*
 * Shows facility search results as pins on a map and opens a facility's detail page when its pin
 * is tapped. LoadDataAsync runs the facility search and then rebuilds the map from
 * FacilitySearchResults. Each pin keeps the facility's OrgProviderId in StyleId, and PinClicked
 * reads it back to navigate. Refresh_Clicked repeats the whole load through ShowLoaderAsync.
 */
using RalneNix.AppShell;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.ProviderDirectory;
using RalneNix.AppShell.ViewModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace RalneNix.AppShell.ProviderDirectory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacilityMapPage : ProviderDirectoryPageBase
    {
        public FacilityMapPage()
        {
            InitializeComponent();
        }

        protected override async System.Threading.Tasks.Task LoadDataAsync()
        {
            // With no SearchRequest, nothing is searched and the existing pins stay.
            if (SearchRequest != null)
            {
                // The search is awaited before PopulateMap, which reads FacilitySearchResults.
                await DoFacilitySearch();
                await PopulateMap();
            }
        }

        private async void PinClicked(System.Object sender, System.EventArgs e)
        {
            var pin = (Xamarin.Forms.Maps.Pin)sender;
            string pinId = pin.StyleId;

            // A pin with a null or empty StyleId does not navigate.
            if (!String.IsNullOrEmpty(pinId))
            {
                // StyleId was set to the facility's OrgProviderId in AddPinsToMap, so the value
                // passed to the detail route is that id.
                string orgCode = FacilityResultsMap.Pins.First(x => x.StyleId.ToString() == pinId).StyleId;
                await GoToPage(Routes.FacilityDetailWithParams, orgCode);
            }
        }

        private async System.Threading.Tasks.Task PopulateMap()
        {
            // Clearing first means a refresh replaces the pins rather than adding a second copy of
            // them.
            FacilityResultsMap.Pins.Clear();
            await AddPinsToMap();

            // With no pins, the map keeps its current region.
            if (FacilityResultsMap.Pins.Count > 0)
            {
                // Centers on the first pin added, with a radius of MapRadius miles.
                FacilityResultsMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(FacilityResultsMap.Pins.First().Position.Latitude, FacilityResultsMap.Pins.First().Position.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(MapRadius)));
            }
        }

        private async System.Threading.Tasks.Task AddPinsToMap()
        {
            foreach (FacilitySummaryViewModel fac in FacilitySearchResults)
            {
                // A facility with no stored coordinates and a blank address keeps this (0, 0)
                // position.
                Position pos = new Position(0, 0);
                // Stored coordinates are used when both are present, so geocoding only runs for
                // facilities without them, one awaited call at a time.
                if (fac.Latitude.HasValue && fac.Longitude.HasValue)
                {
                    pos = new Position((double)fac.Latitude, (double)fac.Longitude);
                }
                else if (!string.IsNullOrWhiteSpace(fac.FullAddress))
                {
                    Location location = await GeocodeAddress(fac.FullAddress);
                    pos = new Position(location.Latitude, location.Longitude);
                }

                var facPin = new Xamarin.Forms.Maps.Pin
                {
                    Label = fac.FacilityName,
                    Address = Regex.Replace(fac.FullAddress, "\\r\\n?|\\n", " "),
                    StyleId = fac.OrgProviderId,
                    ClassId = "facility",
                    Position = pos
                };
                facPin.Clicked += PinClicked;
                FacilityResultsMap.Pins.Add(facPin);
            }
        }

        protected async void Refresh_Clicked(System.Object sender, System.EventArgs e)
        {
            await ShowLoaderAsync(LoadDataAsync);
        }
    }
}
