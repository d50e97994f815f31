using System;
using System.Linq;
using System.Threading.Tasks;
using RalneNix.AppShell.Helpers;
using RalneNix.AppShell.Navigation;
using RalneNix.AppShell.Services;
using RalneNix.Core;
using RalneNix.Models;
using RalneNix.Pages;
using RalneNix.Properties;
using Xamarin.Forms;

namespace RalneNix.AppShell
{
    /// <summary>
    /// Base of the Shell pages. Each time the page appears, after Shell has applied the route's
    /// query to its properties, LoadDataAsync runs behind the loader; a failure shows the error
    /// view, whose Retry loads again.
    /// </summary>
    public abstract class BaseShellPage : PageBase, IPageDialogService
    {
        private readonly IShellNavigationService _navigationService;

        private bool _navbarIconsAdded;

        protected BaseShellPage()
        {
            _navigationService = DependencyService.Get<IShellNavigationService>();
        }

        /// <summary>
        /// The colours of the application resources, through the shared ColorManager resource.
        /// </summary>
        protected ColorManager CurrentColorManager => (ColorManager)Application.Current.Resources["ColorManager"];

        /// <summary>
        /// Whether the page shows the navigation bar icons (settings, logout). Pages deeper in a tab hide them.
        /// </summary>
        protected virtual bool RequiresNavbarIcons => true;

        /// <summary>
        /// Loads what the page shows. Query properties are already set when it runs.
        /// </summary>
        protected abstract Task LoadDataAsync();

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            AddNavbarIcons();

            await LoadWithLoaderAsync();
        }

        public override async void ErrorTryAgain_Clicked(object sender, EventArgs e)
        {
            base.ErrorTryAgain_Clicked(sender, e);

            await LoadWithLoaderAsync();
        }

        /// <summary>
        /// Navigates to a route whose query placeholders take the arguments. Each argument (often a
        /// JSON string) is escaped, and the target page unescapes it.
        /// </summary>
        protected Task GoToPage(string route, params string[] args)
        {
            var escapedArgs = args.Select(arg => (object)Uri.EscapeDataString(arg ?? string.Empty)).ToArray();

            return _navigationService.GoToPageAsync(route, escapedArgs);
        }

        public Task Alert(string title, string message, string cancel)
        {
            return DisplayAlert(title, message, cancel);
        }

        private async Task LoadWithLoaderAsync()
        {
            var loaded = await ShowLoaderAsync(LoadDataAsync);

            if (!loaded)
            {
                ShowError();
            }
        }

        private void AddNavbarIcons()
        {
            if (!RequiresNavbarIcons || _navbarIconsAdded)
            {
                return;
            }

            _navbarIconsAdded = true;

            // The settings landing (the profile service's pages) comes first, as the profile icon
            // did on the session pages; then logout.
            if (ServiceHelper.HasService(MobileServiceType.ProfileV2))
            {
                AddNavbarIcon(HxResources.SettingsTitle, "\ue931", Routes.SettingsFullPath, "SettingsIcon");
            }

            AddNavbarIcon(HxResources.SettingsLogoutLabel, (string)Application.Current.Resources["logoutIcon"], Routes.LogoutFullPath, "LogoutIcon");
        }

        private void AddNavbarIcon(string text, string glyph, string route, string automationId)
        {
            var fontFamily = Application.Current.Resources["ElviNiaFontFamily"];
            var item = new ToolbarItem
            {
                Text = text,
                IconImageSource = new FontImageSource
                {
                    FontFamily = fontFamily is OnPlatform<string> onPlatform ? onPlatform : fontFamily as string,
                    Glyph = glyph
                },
                Order = ToolbarItemOrder.Primary,
                AutomationId = automationId
            };
            item.Clicked += async (sender, e) => await _navigationService.GoToPageAsync(route);
            ToolbarItems.Add(item);
        }
    }
}
