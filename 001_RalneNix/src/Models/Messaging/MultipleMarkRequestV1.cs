using System;
using System.Collections.Generic;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// Marks several V1 messages read or unread in one call.
    /// </summary>
    public class MultipleMarkRequestV1
    {
        public List<Guid?> MessageIdList { get; set; }

        public bool IsRead { get; set; }
    }
}
