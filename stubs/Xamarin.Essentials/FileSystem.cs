// Part of the stand-in for the Xamarin.Essentials package: the app's folders live under the host
// data folder (RALNENIX_DATA_DIR, default ~/.ralnenix), and the screen size is a setting.
using System;
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory => HostData.Folder("cache");

        public static string AppDataDirectory => HostData.Folder("files");
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double height, double density)
        {
            Height = height;
            Density = density;
        }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }

        /// <summary>Pixels per device-independent unit.</summary>
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// RALNENIX_DISPLAY="height,density" (pixels, scale), default "2340,2.75", a common phone.
        /// </summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("RALNENIX_DISPLAY");
                var parts = string.IsNullOrWhiteSpace(setting) ? new[] { "2340", "2.75" } : setting.Split(',');
                if (parts.Length != 2
                    || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var height)
                    || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var density)
                    || height <= 0 || density <= 0)
                {
                    throw new FormatException($"RALNENIX_DISPLAY: \"{setting}\" is not a \"height,density\" pair.");
                }

                return new DisplayInfo(height, density);
            }
        }
    }
}
