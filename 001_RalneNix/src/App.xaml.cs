/*
 * Boots the Xamarin.Forms app. The constructor loads the XAML resources, sets up the Material UI
 * library from a named configuration resource and shows AppInitPage. OnStart starts App Center
 * analytics and crash reporting with per-platform keys read through GetString, then records a
 * start event tagged with the UI culture name.
 */
using System;
using System.Globalization;
using RalneNix.Api;
using RalneNix.Core;
using RalneNix.Pages;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace RalneNix
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            XF.Material.Forms.Material.Init(this, "Material.Configuration");
            MainPage = new AppInitPage();
        }

        protected override void OnStart()
        {
            AppCenter.Start($"android={GetString("AppCenterSecretAndroid")};" +
                            $"ios={GetString("AppCenterSecretIos")}",
                            typeof(Analytics), typeof(Crashes));
            Analytics.TrackEvent("App.Start",
                         new System.Collections.Generic.Dictionary<string, string>
                         {
                             { "Language", CultureInfo.CurrentUICulture.Name }
                         });
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Looks the key up in the current Application's resources, which InitializeComponent
        /// loads. A missing key or a value that is not a string throws.
        /// </summary>
        public static string GetString(string resourceKey)
        {
            if (Current.Resources[resourceKey] is string resource)
            {
                return resource;
            }
            else
            {
                throw new Exception($"Invalid String Resource: {resourceKey}");
            }
        }
    }
}
