/*
 * ID card routing card that goes to the normalized ID card path and counts as available only when
 * an IDCard mobile service is listed.
 */
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using System;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    public class IDCardRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.IDCard;

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.IdCardFullPath);

        public override bool HasRequiredService =>
            HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.IDCard);
    }
}
