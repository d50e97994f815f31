/*
 * Claims routing card that goes to the normalized claims path and counts as available only when
 * the current context lists a Claims mobile service.
 */
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using System;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    public class ClaimsRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.Claims;

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.ClaimsFullPath);

        public override bool HasRequiredService =>
                    HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.Claims);
    }
}
