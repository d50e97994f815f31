/*
 * Page that clears stored cookies and then hands off to the navigation controller's logout
 * whenever it is shown.
 */
using RalneNix.Core;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogoutPage : PageBase
    {
        private App App => (App)Application.Current;

        public LogoutPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();	

            // Runs on every appearance, not only the first; cookies are cleared before LogOut is
            // awaited.
            Appearing += async (sender, e) =>
            {
                DependencyService.Get<ICookieService>().ClearAll();

                await NavigationController.Current.LogOut();
            };
            // Set during construction, before the Appearing handler has run.
            HxContext.Current.FirstLogoutCompleted = true;
            Analytics.TrackEvent("Logout.Success");
        }

    }
}
