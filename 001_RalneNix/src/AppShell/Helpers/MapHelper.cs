/*
 * Opens the device map for a view model's placemark and checks whether an address geocodes to any
 * location. Map failures are not thrown; they become user alert messages sent through
 * MessagingCenter under the error subject's name. Address checks are cached in a static dictionary
 * keyed by the exact address string, but only when the geocoding lookup finishes within the
 * timeout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using RalneNix.AppShell.Notifications;
using RalneNix.AppShell.ViewModels;

using Xamarin.Essentials;

using Xamarin.Forms;



namespace RalneNix.AppShell.Helpers
{
    public static class MapHelper
    {
        /// <summary>
        /// Maps each address string whose lookup finished to whether it found a location; timed-out
        /// lookups are not stored, so they are retried on the next call.
        /// </summary>
        private static readonly Dictionary<string, bool> ValidatedAddresses = new Dictionary<string, bool>();


        public const string UsCountryCode = "USA";
        public const string UsCountryDesc = "United States";

        /// <summary>
        /// Milliseconds given to Task.Delay as the geocoding time limit.
        /// </summary>
        private const int LocationLookupTimeout = 5000;



        public static async void TryOpenMap(IMappableViewModel mappableViewModel,
                                            UserAlertMessage.ErrorSubject errorSubject = UserAlertMessage.ErrorSubject.MapError)
        {
            try
            {
                await Map.OpenAsync(mappableViewModel?.GetPlacemark());
            }
            catch (ArgumentNullException)
            {
                MessagingCenter.Send(new UserAlertMessage("The location is not valid."), errorSubject.ToString());
            }
            catch (FeatureNotSupportedException)
            {
                MessagingCenter.Send(new UserAlertMessage("Unable to open map with this device."), errorSubject.ToString());
            }
            catch (Exception)
            {
                MessagingCenter.Send(new UserAlertMessage("Unable to open map at this time."), errorSubject.ToString());
            }
        }


        public static async Task<bool> IsValidAddress(string fullAddress)
        {
            if (String.IsNullOrEmpty(fullAddress))
            {
                return false;
            }

            if (ValidatedAddresses.ContainsKey(fullAddress))
            {
                return ValidatedAddresses[fullAddress];
            }


            var locationLookupTask = Geocoding.GetLocationsAsync(fullAddress);
            var locationLookupTimeoutTask = Task.Delay(LocationLookupTimeout);

            // If the delay finishes first, the address counts as invalid; the lookup task is left
            // running and its result is ignored.
            if (await Task.WhenAny(locationLookupTask, locationLookupTimeoutTask) != locationLookupTask)
            {
                return false;
            }

            var locations = await locationLookupTask;

            ValidatedAddresses[fullAddress] = locations.Any();


            return ValidatedAddresses[fullAddress];
        }
    }
}
