/*
 * Card kinds with implicit values 0 to 11. Reordering them renumbers every later member.
 */
namespace RalneNix.Models.RoutingCards
{
    public enum RoutingCardTypes
    {
        Benefits,
        ProviderSearch,
        IDCard,
        Accumulators,
        Claims,
        Content,
        BrowserLink,
        PlanDocuments,
        GapsInCare,
        BannerLogo,
        ExpressRequest,
        Flex
    }
}
