/*
 * Handles an empty navigation stack by opening the device home screen, which moves the app to the
 * background instead of closing it.
 */
using Android.Content;
using RalneNix.AppShell.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(RalneNix.Droid.Core.EmptyStackNavigationHandler))]
namespace RalneNix.Droid.Core
{
    public class EmptyStackNavigationHandler: IEmptyStackNavigationHandler
    {
        public void HandleEmptyStack()
        {
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryHome);
            // NewTask is needed to launch the launcher activity as its own task.
            intent.SetFlags(ActivityFlags.NewTask);
            Globals.MainActivity.StartActivity(intent);
        }
    }
}
