/*
 * Maps a card type to a new, empty card of the matching class. RoutingCardJsonConverter uses the
 * result only for its runtime type when deserializing.
 */
namespace RalneNix.Models.RoutingCards
{
    public class RoutingCardFactory
    {
        /// <summary>
        /// Returns a fresh instance on each call; the caller fills in Id, Title and the other
        /// settable fields.
        /// </summary>
        public static RoutingCard Get(RoutingCardTypes type)
        {
            switch (type)
            {
                case RoutingCardTypes.ProviderSearch:
                    return new ProviderSearchRoutingCard();

                case RoutingCardTypes.IDCard:
                    return new IDCardRoutingCard();

                case RoutingCardTypes.Accumulators:
                    return new AccumulatorsRoutingCard();

                case RoutingCardTypes.Claims:
                    return new ClaimsRoutingCard();

                case RoutingCardTypes.Content:
                    return new ContentRoutingCard();

                case RoutingCardTypes.BrowserLink:
                    return new BrowserLinkRoutingCard();

                case RoutingCardTypes.PlanDocuments:
                    return new PlanDocumentsRoutingCard();

                case RoutingCardTypes.GapsInCare:
                    return new GapsInCareRoutingCard();

                case RoutingCardTypes.BannerLogo:
                    return new BannerLogoRoutingCard();

                case RoutingCardTypes.ExpressRequest:
                    return new ExpressRequestRoutingCard();

                case RoutingCardTypes.Flex:
                    return new FlexRoutingCard();

                // Any value without its own case, including undefined enum numbers, falls through
                // here, so an unexpected type yields a benefits card instead of an error.
                default:
                case RoutingCardTypes.Benefits:
                    return new BenefitsRoutingCard();
            }
        }
    }
}
