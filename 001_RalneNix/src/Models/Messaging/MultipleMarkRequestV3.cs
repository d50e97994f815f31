using System;
using System.Collections.Generic;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// Marks several V3 messages read or unread in one call.
    /// </summary>
    public class MultipleMarkRequestV3
    {
        public List<Guid?> MessageIds { get; set; }

        public bool IsRead { get; set; }
    }
}
