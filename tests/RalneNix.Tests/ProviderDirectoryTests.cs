/*
 * Drives Find Care's provider search on a signed-in phone. Helpers open the practitioner or
 * facility search with its location cleared, or go on to a practitioner's detail. Each test fills
 * the search fields by label, taps SEARCH, and checks result rows, chips and detail text. Some
 * tests change process-wide state (a server setting, the RALNENIX_GEOLOCATION environment
 * variable, or the culture) and set it back in finally. Call and map write lines that
 * StartTests.Printed captures, and add contact writes to the store that HostContactsService.Load
 * reads back.
 */
using System;
using System.Globalization;
using PhoneHost;
using RalneNix.Core;
using Xamarin.Forms;
using Xunit;

namespace RalneNix.Tests
{
    /// <summary>
    /// The provider directory under Find Care: practitioner and facility search, location, results,
    /// details and the call, map and add-contact buttons, against the server stand-in's data.
    /// </summary>
    public class ProviderDirectoryTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

        private static void Show(Phone phone, string text) => Assert.True(phone.WaitFor(text, Timeout), phone.Screen);

        /// <summary>
        /// Signs in as jdoe and opens Find Care's practitioner search, or its facility search, with
        /// no location.
        /// </summary>
        private static Phone AtSearch(bool facilities = false)
        {
            var phone = StartTests.SignedIn();
            phone.Execute("tap Find Care");
            Show(phone, "All Networks");
            if (facilities)
            {
                phone.Execute("tap Facilities");
                Show(phone, "All Types");
            }
            // The pages share the last search, so its location is cleared.
            phone.Execute("type Zip");
            return phone;
        }

        /// <summary>
        /// Searches for the name, then opens the practitioner's detail from the results.
        /// </summary>
        private static Phone AtPractitioner(string name)
        {
            // Searches with no location, so results do not depend on what an earlier test typed.
            var phone = AtSearch();
            phone.Execute("type Name " + name);
            phone.Execute("tap SEARCH");
            // Waits for any result row before tapping the name, so the tap does not land before
            // the results have loaded.
            Show(phone, "row: ");
            phone.Execute("tap " + name);
            // NPI: appears on the detail page, which shows the row opened it.
            Show(phone, "NPI:");
            return phone;
        }

        [Fact]
        public void PractitionerSearchListsThePickedSpecialty()
        {
            using var phone = AtSearch();
            // The specialty picker lists its choices numbered from 0, so 2 below picks Family
            // Practice.
            Assert.Contains("Cardiology | 2 Family Practice", phone.Screen);

            phone.Execute("pick Specialty: 2");
            phone.Execute("tap SEARCH");

            Show(phone, "Provider Results");
            Assert.Contains("Maria Lopez, MD | Family Practice", phone.Screen);
            Assert.Contains("Helen Park, DO", phone.Screen);
            // A practitioner of another specialty is left out of the results.
            Assert.DoesNotContain("Omar Haddad", phone.Screen);
        }

        [Fact]
        public void FacilitySearchOpensTheFacilityDetail()
        {
            using var phone = AtSearch(facilities: true);
            // Type 2 picks index 2 of the facility types, and a city name goes in the Zip field.
            phone.Execute("pick Type 2");
            phone.Execute("type Zip Springfield");
            phone.Execute("tap SEARCH");

            Show(phone, "row: Springfield General Hospital | Hospital | 800 N 1st St");
            Assert.DoesNotContain("Lakeside", phone.Screen);
            phone.Execute("tap Springfield General Hospital");

            Show(phone, "Facility Details");
            foreach (var text in new[] { "1800000002", "H-0044", "Open 24 hours", "0 to 120", "Acute Care", "Elvinia Gold PPO, Elvinia Silver HMO, Elvinia Bronze EPO", "Springfield Heart Group" })
            {
                Assert.Contains(text, phone.Screen);
            }
        }

        [Fact]
        public void FacilitySearchWithoutTheRequiredLocationMarksIt()
        {
            // Empty parts of the setting's list are skipped.
            WebInterfaceTests.ServerSettings("service=ProviderDirectory&setting=PROVDIR3_FACILITY_REQUIRED_FIELDS&value=%7Clocation%7C");
            try
            {
                using var phone = AtSearch(facilities: true);
                phone.Execute("tap SEARCH");

                Assert.Contains("Search Area", phone.Screen);
                var color = phone.Run(() => Shell.Current.CurrentPage.FindByName<Entry>("FacilityLocationEntry").PlaceholderColor);
                // The empty required location entry gets the ColorManager's FormErrorText as its
                // placeholder color.
                Assert.Equal(((ColorManager)Application.Current.Resources["ColorManager"]).FormErrorText, color);
            }
            finally
            {
                // Puts the setting back to the single required field location.
                WebInterfaceTests.ServerSettings("service=ProviderDirectory&setting=PROVDIR3_FACILITY_REQUIRED_FIELDS&value=location");
            }
        }

        [Fact]
        public void TypedPlaceIsGeocodedAndSearchedByDistanceAndAClearedOneNotAtAll()
        {
            using var phone = AtSearch();
            // The typed zip is turned into a position, and results are ordered by distance from
            // it.
            phone.Execute("type Zip 62629");
            phone.Execute("tap SEARCH");

            // Chatham first; Decatur is beyond the 25 miles.
            Show(phone, "row: Helen Park, DO");
            // Helen Park must be listed before Maria Lopez, nearest first.
            Assert.True(phone.Screen.IndexOf("Helen Park") < phone.Screen.IndexOf("Maria Lopez"), phone.Screen);
            Assert.DoesNotContain("Ana Silva", phone.Screen);

            // A cleared entry searches with no location again.
            phone.Execute("back");
            phone.Execute("type Zip");
            phone.Execute("tap SEARCH");
            Show(phone, "row: Ana Silva");
        }

        [Fact]
        public void CurrentLocationSearchesAroundThePhone()
        {
            // The position is given as latitude,longitude in an environment variable. It is
            // process-wide, so it is cleared in finally.
            Environment.SetEnvironmentVariable("RALNENIX_GEOLOCATION", "39.86,-88.95");
            try
            {
                using var phone = AtSearch(facilities: true);
                // A phone whose locale writes a decimal comma still sends the location as numbers.
                phone.Run(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
                phone.Execute("tap Use Current Location");
                // The location entry shows Current location in place of a place name.
                Show(phone, "Zip): Current location");
                phone.Execute("tap SEARCH");

                Show(phone, "row: Decatur Memorial Imaging");
                // Facilities in Springfield fall outside the search around that position.
                Assert.DoesNotContain("Springfield", phone.Screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RALNENIX_GEOLOCATION", null);
            }
        }

        [Fact]
        public void CurrentLocationWhenLocationIsOffShowsTheAlert()
        {
            // Without RALNENIX_GEOLOCATION set, the phone has no location to offer.
            using var phone = AtSearch();
            phone.Execute("tap Use Current Location");

            Show(phone, "Location is not enabled on this device.");
        }

        [Fact]
        public void ResultsShowTheSearchAsChipsAndARowOpensTheDetail()
        {
            using var phone = AtSearch();
            // Picks index 1 of the plan picker, which the results show as a chip with its name.
            phone.Execute("pick Plan 1");
            phone.Execute("type Name Nair");
            phone.Execute("tap SEARCH");

            Show(phone, "row: Priya Nair, MD | Cardiology | Accepting New Patients: | 800 N 1st St / Springfield, IL 62702 | 555-010-3000");
            // Each chip is its own screen line, hence the surrounding newlines. The specialty left
            // unset shows as All Specialties.
            foreach (var chip in new[] { "\nAll Specialties\n", "\nNair\n", "\nElvinia Gold PPO\n" })
            {
                Assert.Contains(chip, phone.Screen);
            }
            phone.Execute("tap Priya Nair");

            Show(phone, "1900000005");
        }

        [Fact]
        public void NothingFoundShowsTheNoDataMessage()
        {
            using var phone = AtSearch();
            phone.Execute("type Name Nobody");
            phone.Execute("tap SEARCH");

            Show(phone, "No data");
            // No rows at all, not just a message shown over earlier results.
            Assert.DoesNotContain("row:", phone.Screen);
        }

        [Fact]
        public void PractitionerDetailShowsCertificatesAndEachLocationWithItsNetworks()
        {
            using var phone = AtPractitioner("Maria Lopez");

            foreach (var text in new[] { "American Board of Family Medicine", "Certified", "1/7/2012", "Education: MD", "Languages Spoken: English, Spanish", "036-118204" })
            {
                Assert.Contains(text, phone.Screen);
            }
            // Location lines start with a dash, and each network is a table row under the
            // location.
            Assert.Contains("- Lakeside Family Medicine | 200 Lake Shore Dr", phone.Screen);
            Assert.Contains("| Network | Elvinia Gold PPO |", phone.Screen);
        }

        [Fact]
        public void CallMapAndAddContactFromALocation()
        {
            using var phone = AtPractitioner("Omar Haddad");

            // The location row's buttons: call, map, add contact.
            Assert.Contains("Northside Clinic", phone.Screen);
            var printed = StartTests.Printed(() =>
            {
                // Buttons are addressed by their screen numbers. Call and map only print what they
                // open.
                phone.Execute("tap 3");
                phone.Execute("tap 4");
            });
            Assert.Contains("[phone] dial 555-010-2400", printed);
            Assert.Contains("[map] open Northside Clinic, 1500 Sangamon Ave, Springfield, IL 62702", printed);

            // Add contact shows a confirmation, which answer 0 closes. The button then shows
            // another icon glyph.
            phone.Execute("tap 5");
            Show(phone, "The entry has been added to your contacts list.");
            phone.Execute("answer 0");
            Assert.Contains("[5] <\uE9BB>", phone.Screen);
            // HostContactsService.Load reads the saved contacts, and the new entry must hold the
            // location's name and number.
            Assert.Contains(HostContactsService.Load(), c => c.Name == "Northside Clinic" && c.Phone == "555-010-2400");

            // A second tap finds the same contact and refuses to add it again.
            phone.Execute("tap 5");
            Show(phone, "Contact already added.");
        }
    }
}
