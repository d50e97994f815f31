/*
 * Provider search routing card that goes to the normalized practitioner search path, carries a
 * search range, and needs a ProviderDirectory mobile service in the current context.
 */
using RalneNix.AppShell.Navigation;
using RalneNix.Core;
using System;
using System.Linq;

namespace RalneNix.Models.RoutingCards
{
    public class ProviderSearchRoutingCard : RoutingCard
    {
        public override RoutingCardTypes Type => RoutingCardTypes.ProviderSearch;

        public int SearchRange { get; set; }

        public override string DestinationRoute => Routes.NormalizeRoute(Routes.PractitionerSearchFullPath);

        public override bool HasRequiredService =>
                    HxContext.Current.MobileServices.Any(x => x.ServiceType == MobileServiceType.ProviderDirectory);
    }
}
