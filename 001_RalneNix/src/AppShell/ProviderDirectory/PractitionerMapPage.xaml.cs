/*
 * Shows practitioner search results on a map, with one pin for each facility a practitioner is
 * linked to, and opens the practitioner's detail page when a pin is tapped. LoadDataAsync runs the
 * practitioner search and then rebuilds the map from PractitionerSearchResults. Every pin stores
 * the practitioner's OrgProviderId in StyleId, so all pins of one practitioner lead to the same
 * detail page. Refresh_Clicked repeats the load through ShowLoaderAsync.
 */
using RalneNix.AppShell;
using RalneNix.AppShell.Components;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.ProviderDirectory;
using RalneNix.AppShell.ViewModels;
using RalneNix.Models.ProviderDirectory;
using RalneNix.Pages;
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
    public partial class PractitionerMapPage : ProviderDirectoryPageBase
    {
        public PractitionerMapPage()
        {
            InitializeComponent();
        }

        protected override async System.Threading.Tasks.Task LoadDataAsync()
        {
            // Without a SearchRequest the current pins are left as they are.
            if (SearchRequest != null)
            {
                await DoPractitionerSearch();
                await PopulateMap();
            }
        }

        private async void PinClicked(System.Object sender, System.EventArgs e)
        {
            var pin = (Xamarin.Forms.Maps.Pin)sender;
            string pinId = pin.StyleId;

            if (!String.IsNullOrEmpty(pinId))
            {
                // Several pins can share this StyleId; First returns the first of them, whose
                // StyleId is the same practitioner id.
                string orgCode = PractitionerResultsMap.Pins.First(x => x.StyleId.ToString() == pinId).StyleId;
                await GoToPage(Routes.PractitionerDetailWithParams, orgCode);
            }
        }

        private async System.Threading.Tasks.Task PopulateMap()
        {
            // Cleared before adding, so each load replaces the pins.
            PractitionerResultsMap.Pins.Clear();
            await AddPinsToMap();

            if (PractitionerResultsMap.Pins.Count > 0)
            {
                // The first pin added sets the center, and MapRadius sets the radius in miles.
                PractitionerResultsMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(PractitionerResultsMap.Pins.First().Position.Latitude, PractitionerResultsMap.Pins.First().Position.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(MapRadius)));
            }
        }

        private async System.Threading.Tasks.Task AddPinsToMap()
        {
            foreach (PractitionerSummaryViewModel prac in PractitionerSearchResults)
            {
                // A practitioner with no facilities produces no pin.
                foreach (PractitionerFacilityViewModel fac in prac.Facilities)
                {
                    // Stays (0, 0) when the facility has no coordinates and the practitioner's
                    // address is blank.
                    Position pos = new Position(0, 0);
                    if (fac.Latitude.HasValue && fac.Longitude.HasValue)
                    {
                        pos = new Position((double)fac.Latitude, (double)fac.Longitude);
                    } else if (!string.IsNullOrWhiteSpace(prac.FullAddress))
                    {
                        // The fallback geocodes the practitioner's FullAddress, not the
                        // facility's, while the pin's Address below uses the facility's.
                        Location location = await GeocodeAddress(prac.FullAddress);
                        pos = new Position(location.Latitude, location.Longitude);
                    }

                    string pinLabel = prac.Name;
                    // Only the first specialty is shown, for example "Lee - Cardiology"; with
                    // none, the label is the name alone.
                    if (prac.Specialties.Count > 0)
                    {
                        pinLabel += " - " + prac.Specialties.First().Desc;
                    }

                    var pracPin = new Xamarin.Forms.Maps.Pin
                    {
                        Label = pinLabel,
                        Address = Regex.Replace(fac.FullAddress, "\\r\\n?|\\n", " "),
                        StyleId = prac.OrgProviderId,
                        ClassId = "practitioner",
                        Position = pos
                    };
                    pracPin.Clicked += PinClicked;
                    PractitionerResultsMap.Pins.Add(pracPin);
                }
                
            }
        }

        protected async void Refresh_Clicked(System.Object sender, System.EventArgs e)
        {
            await ShowLoaderAsync(LoadDataAsync);
        }
    }
}
