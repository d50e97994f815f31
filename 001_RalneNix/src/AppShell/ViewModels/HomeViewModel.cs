using System;
using System.Collections.Generic;
using System.Linq;
using RalneNix.Models.RoutingCards;
using Xamarin.Essentials;

namespace RalneNix.AppShell.ViewModels
{
    /// <summary>
    /// The home page's cards: the banner logo card, shown above the list, and the other cards whose
    /// services are on, in their Index order.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        private IList<RoutingCard> fullRoutingCardList = new List<RoutingCard>();

        /// <summary>
        /// Every card of the home service's setting, after the page's context filtering.
        /// </summary>
        public IList<RoutingCard> FullRoutingCardList
        {
            get => fullRoutingCardList;
            set => SetProperty(ref fullRoutingCardList, value ?? new List<RoutingCard>(), onChanged: () =>
            {
                OnPropertyChanged(nameof(BannerLogo));
                OnPropertyChanged(nameof(HasBannerLogo));
                OnPropertyChanged(nameof(BannerLogoHasImage));
                OnPropertyChanged(nameof(ValidCoLogos));
                OnPropertyChanged(nameof(EnabledRoutingCards));
            });
        }

        /// <summary>
        /// The first banner logo card, or null when the setting has none.
        /// </summary>
        public BannerLogoRoutingCard BannerLogo => FullRoutingCardList.OfType<BannerLogoRoutingCard>().FirstOrDefault();

        public bool HasBannerLogo => BannerLogo != null;

        public bool BannerLogoHasImage => !string.IsNullOrWhiteSpace(BannerLogo?.ImageUrl);

        /// <summary>
        /// The same share of the screen height as each co-logo's BannerHeight, in device-independent units.
        /// </summary>
        public int BannerHeight => Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density * 0.15);

        /// <summary>
        /// The banner's co-logos that have an image to show.
        /// </summary>
        public IList<BannerLogoCoLogo> ValidCoLogos => BannerLogo?.CoLogos?.Where(coLogo => coLogo.IsVisible).ToList() ?? new List<BannerLogoCoLogo>();

        /// <summary>
        /// The list cards (not the banner) whose required services are on, ordered by Index.
        /// </summary>
        public IList<RoutingCard> EnabledRoutingCards => FullRoutingCardList
            .Where(card => !(card is BannerLogoRoutingCard) && card.HasRequiredService)
            .OrderBy(card => card.Index)
            .ToList();
    }
}
