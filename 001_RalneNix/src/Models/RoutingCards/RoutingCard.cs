using System;

namespace RalneNix.Models.RoutingCards
{
    /// <summary>
    /// Base for home-screen cards. Concrete types are picked by the Type value in JSON through
    /// RoutingCardJsonConverter.
    /// </summary>
    public abstract class RoutingCard
    {
        /// <summary>
        /// Each subclass returns a fixed value that must match its case in RoutingCardFactory.
        /// </summary>
        public abstract RoutingCardTypes Type { get; }

        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// Position of the card in the home-screen list.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Destination route the app can be directed to from this card
        /// </summary>
        public abstract string DestinationRoute { get; }

        /// <summary>
        /// Flag representing if this card has all required services turned on
        /// </summary>
        public virtual bool HasRequiredService => true;
    }
}
