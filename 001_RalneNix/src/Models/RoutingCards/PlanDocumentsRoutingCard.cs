/*
 * Plan documents routing card that goes to its normalized path and counts as available only when
 * the current context lists a PlanDocuments mobile service.
 */
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using System;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    public class PlanDocumentsRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.PlanDocuments;

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.PlanDocumentsFullPath);

        public override bool HasRequiredService =>
            HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.PlanDocuments);
    }
}
