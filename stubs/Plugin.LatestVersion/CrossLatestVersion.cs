// Stand-in for the Plugin.LatestVersion package (app-store version check). The store is a setting:
// RALNENIX_STORE_LATEST_VERSION gives the latest version (default: the installed one), and the
// installed version is RALNENIX_INSTALLED_VERSION or the entry assembly's version (else "1.0.0").
// Opening the store only prints what would be opened.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public interface ILatestVersion
    {
        string InstalledVersionNumber { get; }

        Task<string> GetLatestVersionNumber();

        Task OpenAppInStore();
    }

    public static class CrossLatestVersion
    {
        private static readonly Lazy<ILatestVersion> Implementation =
            new Lazy<ILatestVersion>(() => new SettingsStore());

        public static ILatestVersion Current => Implementation.Value;

        private sealed class SettingsStore : ILatestVersion
        {
            public string InstalledVersionNumber
            {
                get
                {
                    var setting = Environment.GetEnvironmentVariable("RALNENIX_INSTALLED_VERSION");
                    if (!string.IsNullOrWhiteSpace(setting))
                    {
                        return setting.Trim();
                    }

                    var version = Assembly.GetEntryAssembly()?.GetName().Version;
                    return version != null ? version.ToString(3) : "1.0.0";
                }
            }

            public Task<string> GetLatestVersionNumber()
            {
                var setting = Environment.GetEnvironmentVariable("RALNENIX_STORE_LATEST_VERSION");
                return Task.FromResult(string.IsNullOrWhiteSpace(setting) ? InstalledVersionNumber : setting.Trim());
            }

            public async Task OpenAppInStore()
            {
                var app = Assembly.GetEntryAssembly()?.GetName().Name ?? "the app";
                var latest = await GetLatestVersionNumber();
                Console.WriteLine($"[store] open the store page of {app} (installed {InstalledVersionNumber}, latest {latest})");
            }
        }
    }
}
