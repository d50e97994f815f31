/*
 * Holds the main activity statically so Android code can reach it.
 */
namespace RalneNix.Droid
{
    public class Globals
    {
        public static Xamarin.Forms.Platform.Android.FormsAppCompatActivity MainActivity;
    }
}
