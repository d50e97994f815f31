/*
 * Gaps-in-care routing card that goes to its normalized path and, like the benefits card, needs an
 * Eligibility mobile service in the current context.
 */
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using System;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    public class GapsInCareRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.GapsInCare;

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.GapsInCareFullPath);

        public override bool HasRequiredService =>
                    HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.Eligibility);
    }
}
