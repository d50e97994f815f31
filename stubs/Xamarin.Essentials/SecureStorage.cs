// Part of the stand-in for the Xamarin.Essentials package: SecureStorage keeps its entries in
// secure-storage.json in the host data folder (readable by the owner only), so they survive
// between runs as the phone's keystore would keep them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Xamarin.Essentials encrypts values with the platform keystore, but this stub writes them as
    /// plain JSON text, and it has no RemoveAll.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(HostData.Folder(), "secure-storage.json");

        public static Task<string> GetAsync(string key)
        {
            CheckKey(key);
            lock (Gate)
            {
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            CheckKey(key);
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            lock (Gate)
            {
                var entries = Load();
                entries[key] = value;
                Save(entries);
            }

            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            CheckKey(key);
            lock (Gate)
            {
                var entries = Load();
                if (!entries.Remove(key))
                {
                    return false;
                }

                Save(entries);
                return true;
            }
        }

        private static void CheckKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
        }

        private static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, string>();
            }

            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                   ?? new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> entries)
        {
            var path = FilePath;
            var temporary = path + ".tmp";
            File.WriteAllText(temporary, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
            // On Windows no file mode is set, so the owner-only restriction applies only on other
            // systems.
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(temporary, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }

            File.Move(temporary, path, true);
        }
    }
}
