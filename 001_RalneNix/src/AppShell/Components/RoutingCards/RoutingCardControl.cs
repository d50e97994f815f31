/*
 * Base view for the home-screen routing cards. It exposes the card's title, description, image URL
 * and destination route as bindable properties and turns a tap into a shell navigation. A tap runs
 * TapCommand, which calls the virtual OnGridTapped, so subclasses change what a tap does by
 * overriding that method. The navigation service is fetched from DependencyService once, when the
 * control is constructed.
 */
using System;
using System.Collections.Generic;
using RalneNix.AppShell.Services;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace RalneNix.AppShell.Components.RoutingCards
{
    public class RoutingCardControl: ContentView
    {
        private readonly IShellNavigationService _navigationService;
        
        /// <summary>
        /// All four properties default to an empty string and bind two-way.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
          BindableProperty.Create("Title", typeof(string), typeof(RoutingCardControl), string.Empty,
            BindingMode.TwoWay);

        public string Title
        {
            get =>
              (string)GetValue(TitleProperty);
            set
            {
                // The equality check and the extra change notification apply only when the
                // property is set through this accessor, because a binding writes through SetValue
                // directly and skips both.
                if (string.Equals(Title, value, StringComparison.Ordinal)) return;

                SetValue(TitleProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty DescriptionProperty =
          BindableProperty.Create("Description", typeof(string), typeof(RoutingCardControl), string.Empty,
            BindingMode.TwoWay);

        public string Description
        {
            get =>
              (string)GetValue(DescriptionProperty);
            set
            {
                if (string.Equals(Description, value, StringComparison.Ordinal)) return;

                SetValue(DescriptionProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ImageUrlProperty =
          BindableProperty.Create("ImageUrl", typeof(string), typeof(RoutingCardControl), string.Empty,
            BindingMode.TwoWay);

        public string ImageUrl
        {
            get =>
              (string)GetValue(ImageUrlProperty);
            set
            {
                if (string.Equals(ImageUrl, value, StringComparison.Ordinal)) return;

                SetValue(ImageUrlProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty DestinationRouteProperty =
          BindableProperty.Create("DestinationRoute", typeof(string), typeof(RoutingCardControl), string.Empty,
            BindingMode.TwoWay);

        public string DestinationRoute
        {
            get =>
              (string)GetValue(DestinationRouteProperty);
            set
            {
                if (string.Equals(DestinationRoute, value, StringComparison.Ordinal)) return;

                SetValue(DestinationRouteProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created once in the constructor and never replaced, so anything bound to it keeps the
        /// same command.
        /// </summary>
        public Command TapCommand { get; }

        public RoutingCardControl()
        {
            _navigationService = DependencyService.Get<IShellNavigationService>();

            // Passing the virtual method means the command runs a subclass's override.
            TapCommand = new Command(OnGridTapped);
        }

        protected virtual async void OnGridTapped()
        {
            try
            {
                // Only null skips navigation, so the default empty route still passes this check
                // and is handed to the navigation service.
                if (DestinationRoute != null)
                {
                    // track
                    Analytics.TrackEvent("Home.Card.Tapped", new Dictionary<string, string> { { "Type", BindingContext.GetType().Name }, { "Title", Title } });

                    // navigate
                    await _navigationService.GoToPageAsync(DestinationRoute);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
