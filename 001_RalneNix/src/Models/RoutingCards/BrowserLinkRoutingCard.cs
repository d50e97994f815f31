/*
 * Routing card that carries a URL and an authenticated flag, with a null destination route.
 */
using System;

namespace RalneNix.Models.RoutingCards
{
    public class BrowserLinkRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.BrowserLink;

        public string BrowserUrl { get; set; }

        public bool Authenticated { get; set; }

        public override string DestinationRoute => null;
    }
}
