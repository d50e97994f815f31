/*
 * Flex routing card that goes to the normalized flex path and counts as available only when the
 * current context lists a Flex mobile service.
 */
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using System;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    public class FlexRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.Flex;

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.FlexFullPath);

        public override bool HasRequiredService =>
                    HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.Flex);
    }
}
