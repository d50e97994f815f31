// Part of the stand-in for the Xamarin.Essentials package: the host data folder that the other
// stand-ins keep their files in. RALNENIX_DATA_DIR names it; the default is ~/.ralnenix.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    internal static class HostData
    {
        public static string Folder(string child = null)
        {
            var root = Environment.GetEnvironmentVariable("RALNENIX_DATA_DIR");
            if (string.IsNullOrWhiteSpace(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ralnenix");
            }

            var folder = child == null ? root : Path.Combine(root, child);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Reads a "lat,lon" pair, as used by RALNENIX_GEOLOCATION and geocoding.json.
        /// </summary>
        public static Location ParseLocation(string text, string source)
        {
            var parts = text.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var longitude)
                || Math.Abs(latitude) > 90 || Math.Abs(longitude) > 180)
            {
                throw new FormatException($"{source}: \"{text}\" is not a \"latitude,longitude\" pair.");
            }

            return new Location(latitude, longitude);
        }
    }
}
