/*
 * Benefits routing card that goes to the normalized benefits path and counts as available only
 * when the current context lists an Eligibility mobile service.
 */
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using System;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    public class BenefitsRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.Benefits;

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.BenefitsFullPath);

        public override bool HasRequiredService =>
                    HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.Eligibility);
    }
}
