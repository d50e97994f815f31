using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace RalneNix.Models.RoutingCards;


    /// <summary>
    /// Banner card holding co-logos. It has no route of its own.
    /// </summary>
    public class BannerLogoRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.BannerLogo;

        /// <summary>
        /// Cannot link the whole card for the banner logo. Must use image's LinkUrl attribute.
        /// </summary>
        public override string DestinationRoute => null;

        public List<BannerLogoCoLogo> CoLogos { get; set; } = default!;
    }

    /// <summary>
    /// One co-logo image.
    /// </summary>
    public class BannerLogoCoLogo
    {
        /// <summary>
        /// Get-only with no setter, so it stays Guid.Empty.
        /// </summary>
        public Guid Id { get; }

        public string CoLogoImagePath { get; set; } = default!;

        public string CoLogoImageUrl { get; set; } = default!;

        /// <summary>
        /// Shown only when a URL is set.
        /// </summary>
        public bool IsVisible => CoLogoImageUrl != null;

        /// <summary>
        /// Banner height derived from device height.
        /// </summary>
        public int BannerHeight => Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density * 0.15);
    }
