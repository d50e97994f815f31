/*
 * Keeps one user's biometric-login choices and credentials in Xamarin.Essentials SecureStorage as
 * JSON under a key built from the username. The username must be set before any storage call,
 * since the key depends on it; ReadFromStorage overwrites all four properties in place, from
 * stored JSON or from defaults.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace RalneNix.Models
{
    public class BiometricUserSettings
    {
        public bool Requested { get; set; }

        public bool Enabled { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        private string StorageKey
        {
            get
            {
                // A null username makes WriteToStorage and RemoveFromStorage throw here.
                if (Username == null)
                {
                    throw new Exception("Username required for BiometricAuthenticationSettings");
                }
                return $"BiometricAuthenticationSettings_{Username}";
            }
        }

        public BiometricUserSettings(string username)
        {
            Username = username;
        }

        public async Task WriteToStorage()
        {
            string settingsJson = JsonConvert.SerializeObject(this);
            await Xamarin.Essentials.SecureStorage.SetAsync(StorageKey, settingsJson);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Login.Biometric." + (Enabled ? "Enabled" : "Disabled"));
        }

        public async Task ReadFromStorage()
        {
            BiometricUserSettings settings;
            // Any failure reading or parsing, including a missing entry or a null username, falls
            // back to a fresh instance with both flags false and no password.
            try
            {
                var settingsJson = await Xamarin.Essentials.SecureStorage.GetAsync(StorageKey);
                settings = JsonConvert.DeserializeObject<BiometricUserSettings>(settingsJson);
            }
            catch (Exception)
            {
                settings = new BiometricUserSettings(Username);
            }

            Requested = settings.Requested;
            Enabled = settings.Enabled;
            Username = settings.Username;
            Password = settings.Password;
        }

        public void RemoveFromStorage()
        {
            Xamarin.Essentials.SecureStorage.Remove(StorageKey);
        }
    }
}
