/*
 * Content routing card whose destination route is null.
 */
using System;

namespace RalneNix.Models.RoutingCards
{
    public class ContentRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.Content;
        public override string DestinationRoute => null;
    }
}
