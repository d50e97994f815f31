/*
 * Picks a home-card template by the item's runtime type. Accumulator cards and browser-link cards
 * get their own templates, and any other item, including null, falls back to the standard one.
 */
using RalneNix.Models.RoutingCards;
using Xamarin.Forms;

namespace RalneNix.AppShell.Components.RoutingCards
{
    public class RoutingCardDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StandardTemplate { get; set; }
        public DataTemplate BrowserLinkTemplate { get; set; }
        public DataTemplate AccumulatorsTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is AccumulatorsRoutingCard) return AccumulatorsTemplate;

            if (item is BrowserLinkRoutingCard) return BrowserLinkTemplate;

            return StandardTemplate;
        }
    }
}
