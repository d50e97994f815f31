/*
 * Wraps a given root page in a navigation stack and, each time it appears, clears the
 * navigation-bar flag on this navigation page itself.
 */
using RalneNix.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalneNix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PublicMasterPage : NavigationPage
    {
        public PublicMasterPage(Page page) : base(page)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
