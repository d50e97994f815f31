/*
 * Clears every cookie held by the Android WebView cookie store; the null callback means the caller
 * is not told when removal finishes.
 */
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using RalneNix.Core;
using Xamarin.Forms;
using Java.Lang;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(RalneNix.Droid.Core.CookieService))]
namespace RalneNix.Droid.Core
{
    public class CookieService: ICookieService
    {
        public void ClearAll()
        {
            CookieManager.Instance.RemoveAllCookies(null);
        }
    }
}
