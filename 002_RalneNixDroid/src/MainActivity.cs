using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace RalneNix.Droid
{
    /// <summary>
    /// The launcher activity: starts Essentials, Forms and the plug-ins' Android side (XF.Material, which
    /// also starts Rg.Plugins.Popup; FFImageLoading; ButtonCircle), publishes itself in
    /// <see cref="Globals.MainActivity"/> (EmptyStackNavigationHandler, BiometricAuthentication) and
    /// as Forms.Context (the web-view renderers), then loads the shared app.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/logo", Theme = "@style/MainTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            XF.Material.Droid.Material.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(enableFastRenderer: true);
            ButtonCircle.FormsPlugin.Droid.ButtonCircleRenderer.Init();
            Globals.MainActivity = this;
            LoadApplication(new App());
        }

        /// <summary>
        /// Hands permission answers to Essentials, which awaits them in Permissions.RequestAsync.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
