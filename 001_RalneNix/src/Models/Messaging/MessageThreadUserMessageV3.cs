using System;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// One message of the V3 inbox or sent list, with the conversation it belongs to; the lists
    /// sort on DateSent, Status and IsRead.
    /// </summary>
    public class MessageThreadUserMessageV3
    {
        public Guid? MessageID { get; set; }

        public int TrackingID { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// The status as display text.
        /// </summary>
        public string Status { get; set; }

        public ThreadStatus? ThreadStatus { get; set; }

        public DateTime DateSent { get; set; }

        public DateTime? DateRead { get; set; }

        public bool IsRead { get; set; }
    }
}
