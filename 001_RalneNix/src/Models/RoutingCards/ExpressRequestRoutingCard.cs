/*
 * Routing card that builds its route by putting the express request identifier into the {0} slot
 * of the message-send path; reading the route with a null Exr throws.
 */
using RalneNix.AppShell.Navigation;
using System;

namespace RalneNix.Models.RoutingCards
{
    public class ExpressRequestRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.ExpressRequest;

        public ExpressRequest Exr { get; set; }

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.MessageSendFullPathWithParams.Replace("{0}", Exr.ExrIdentifier));
    }

    public class ExpressRequest
    {
        public string ExrIdentifier { get; set; }
        public string ExrName { get; set; }
    }
}
