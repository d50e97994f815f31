// Phone stand-in: this host's versions of the app's platform services (cookies, MIME types, fingerprint
// reader, home screen), registered with DependencyService by Phone.Start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using RalneNix.Properties;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>The phone's cookie store (Android's CookieManager), shared by every web view.</summary>
    public sealed class HostCookieService : ICookieService
    {
        public static CookieContainer Cookies { get; private set; } = new CookieContainer();

        public void ClearAll()
        {
            Cookies = new CookieContainer();
            Phone.Current?.Log("cookies cleared");
        }
    }

    /// <summary>MIME type to file extension, as Android's MimeTypeMap answers for the usual types; null otherwise.</summary>
    public sealed class HostMimeTypeService : IMimeTypeService
    {
        static readonly Dictionary<string, string> Map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["application/pdf"] = "pdf", ["image/jpeg"] = "jpg", ["image/png"] = "png", ["image/gif"] = "gif",
            ["image/bmp"] = "bmp", ["image/tiff"] = "tiff", ["image/webp"] = "webp", ["text/plain"] = "txt",
            ["text/html"] = "html", ["text/csv"] = "csv", ["text/xml"] = "xml", ["application/xml"] = "xml",
            ["application/json"] = "json", ["application/rtf"] = "rtf", ["application/zip"] = "zip",
            ["application/msword"] = "doc", ["application/vnd.ms-excel"] = "xls", ["application/vnd.ms-powerpoint"] = "ppt",
            ["application/vnd.openxmlformats-officedocument.wordprocessingml.document"] = "docx",
            ["application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"] = "xlsx",
            ["application/vnd.openxmlformats-officedocument.presentationml.presentation"] = "pptx",
        };

        public string GetFileExtension(string mimeType) => mimeType != null && Map.TryGetValue(mimeType.Trim(), out var ext) ? ext : null;
    }

    /// <summary>
    /// The fingerprint reader: a pending dialog. Answer 1 = a known finger, 2 = another finger (the third miss
    /// fails with -1 as on Android), 0 or back = cancel (-5001). RALNENIX_BIOMETRICS: enrolled (default),
    /// notenrolled (sensor, no fingerprints) or none (no sensor).
    /// </summary>
    public sealed class HostBiometricAuthentication : IBiometricAuthentication
    {
        static string Mode => (Environment.GetEnvironmentVariable("RALNENIX_BIOMETRICS") ?? "enrolled").Trim().ToLowerInvariant();

        public bool IsHardwareDetected => Mode != "none";
        public bool IsConfigured => Mode == "enrolled";
        public string RequestUseText => HxResources.BiometricPromptText_Android;
        public string SettingsText => HxResources.BiometricSettingLabel_Android;
        public string ConfigureErrorText => HxResources.BiometricConfigureError_Android;

        public void RequestAuthentication(Action successCallback, Action<int, string> failureCallback)
        {
            var misses = 0;
            var dialog = new Phone.Dialog
            {
                Kind = "fingerprint",
                Title = "Fingerprint",
                Message = "Touch the fingerprint sensor",
                Options = { "Cancel", "Touch with an enrolled finger", "Touch with another finger" },
            };
            void Fail(int code, string message) => Device.BeginInvokeOnMainThread(() => failureCallback?.Invoke(code, message));
            dialog.Answer = (index, text) =>
            {
                switch (index)
                {
                    case 1:
                        Device.BeginInvokeOnMainThread(() => successCallback?.Invoke());
                        return true;
                    case 2 when ++misses > 2:
                        Fail(-1, "Authentication Failed");
                        return true;
                    case 2:
                        dialog.Message = "Fingerprint not recognized. Try again.";
                        return false;
                    case 0:
                        Fail((int)BiometricAuthenticationErrors.Canceled, "Canceled");
                        return true;
                    default:
                        return false;
                }
            };
            Phone.Current.ShowDialog(dialog);
        }
    }

    /// <summary>Back with nothing left to go back to: the phone shows its home screen.</summary>
    public sealed class HostEmptyStackNavigationHandler : IEmptyStackNavigationHandler
    {
        public void HandleEmptyStack() => Phone.Current?.Say("home screen opened (the app went to the background)");
    }
}

namespace RalneNix.Droid.ViewRenderers
{
    // The linked Android NavigationService.cs imports this namespace of the Android renderers; it uses nothing from it.
}
