using System;

using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using RalneNix.AppShell.Services;
using RalneNix.Models.RoutingCards;

namespace RalneNix.AppShell.Components.RoutingCards
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutingCardDataTemplate : DataTemplate
    {
        private readonly IShellNavigationService _navigationService;

        public RoutingCardDataTemplate()
        {
            _navigationService = DependencyService.Get<IShellNavigationService>();
            InitializeComponent();
        }

        protected async void OnGridTapped(object sender, EventArgs args)
        {
            // An exception escaping an async void handler would crash the app, so cast and
            // navigation failures are caught here and reported to Crashes.
            try
            {
                var card = (RoutingCard)((Grid)sender).BindingContext;

                // Cards without a route are display-only; tapping them does nothing.
                if (card.DestinationRoute != null)
                {
                    await _navigationService.GoToPageAsync(card.DestinationRoute);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
