using System.Collections.Generic;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// A secure-messaging conversation (V3) with its items in the order they were added.
    /// </summary>
    public class MessageThread
    {
        public ThreadStatus Status { get; set; }

        /// <summary>
        /// A List, so callers can reverse it in place; never null.
        /// </summary>
        public List<MessageThreadItem> ThreadItems { get; set; } = new List<MessageThreadItem>();
    }
}
