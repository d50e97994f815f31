// Part of the stand-in for the Xamarin.Essentials package: positions, places and the map app.
// Geolocation answers from RALNENIX_GEOLOCATION ("lat,lon"; "denied" or "unsupported" give those
// failures) and reports that location is not enabled when it is unset. Geocoding looks addresses
// up in geocoding.json ({"address": "lat,lon"}) in the host data folder. Map prints the place it
// would open to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only latitude and longitude are kept here, while the Xamarin.Essentials class also carries
    /// altitude, accuracy, a timestamp and more.
    /// </summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// Gives "lat,lon" in the invariant culture, the form ParseLocation reads back, whereas
        /// Xamarin.Essentials lists named fields such as "Latitude: …, Longitude: …".
        /// </summary>
        public override string ToString()
        {
            return FormattableString.Invariant($"{Latitude},{Longitude}");
        }
    }

    /// <summary>
    /// Only Default exists in this stub; Xamarin.Essentials also has Lowest, Low, Medium, High and
    /// Best.
    /// </summary>
    public enum GeolocationAccuracy
    {
        Default
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(ReadSetting());
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The request's accuracy and timeout are ignored here, unlike Xamarin.Essentials,
            // where the timeout bounds the wait for a fix.
            return Task.FromResult(ReadSetting());
        }

        private static Location ReadSetting()
        {
            var setting = Environment.GetEnvironmentVariable("RALNENIX_GEOLOCATION")?.Trim();
            if (string.IsNullOrEmpty(setting))
            {
                throw new FeatureNotEnabledException("Location services are not enabled on this device (RALNENIX_GEOLOCATION is unset).");
            }

            if (setting.Equals("denied", StringComparison.OrdinalIgnoreCase))
            {
                throw new PermissionException("Location permission was denied.");
            }

            if (setting.Equals("unsupported", StringComparison.OrdinalIgnoreCase))
            {
                throw new FeatureNotSupportedException("This device has no location services.");
            }

            return HostData.ParseLocation(setting, "RALNENIX_GEOLOCATION");
        }
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentNullException(nameof(address));
            }

            var path = Path.Combine(HostData.Folder(), "geocoding.json");
            var found = new List<Location>();
            if (File.Exists(path))
            {
                var table = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                            ?? new Dictionary<string, string>();
                var key = Normalize(address);
                found.AddRange(table.Where(entry => Normalize(entry.Key) == key)
                                    .Select(entry => HostData.ParseLocation(entry.Value, path)));
            }

            return Task.FromResult<IEnumerable<Location>>(found);
        }

        private static string Normalize(string address)
        {
            return string.Join(" ", address.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToUpperInvariant();
        }
    }

    public class Placemark
    {
        public Location Location { get; set; }

        public string FeatureName { get; set; }

        public string SubThoroughfare { get; set; }

        public string Thoroughfare { get; set; }

        public string Locality { get; set; }

        public string AdminArea { get; set; }

        public string PostalCode { get; set; }

        public string CountryName { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark)
        {
            if (placemark == null)
            {
                throw new ArgumentNullException(nameof(placemark));
            }

            var street = string.Join(" ", new[] { placemark.SubThoroughfare, placemark.Thoroughfare }.Where(s => !string.IsNullOrWhiteSpace(s)));
            var region = string.Join(" ", new[] { placemark.AdminArea, placemark.PostalCode }.Where(s => !string.IsNullOrWhiteSpace(s)));
            var address = string.Join(", ", new[] { placemark.FeatureName, street, placemark.Locality, region, placemark.CountryName }
                .Where(s => !string.IsNullOrWhiteSpace(s)));
            if (address.Length == 0 && placemark.Location == null)
            {
                throw new ArgumentException("The place has neither an address nor a position.", nameof(placemark));
            }

            var position = placemark.Location == null ? "" : $" at {placemark.Location}";
            Console.WriteLine($"[map] open {(address.Length > 0 ? address : "position")}{position}");
            return Task.CompletedTask;
        }
    }
}
