using System;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// One conversation in the V1 inbox or sent list; the lists sort on DateSent, TextStatus,
    /// NotificationViewed and DateRead.
    /// </summary>
    public class MessageThreadSummary
    {
        public int TrackingID { get; set; }

        /// <summary>
        /// The id that SetMessagesReadUnread marks.
        /// </summary>
        public Guid? MessageID { get; set; }

        public Guid? TransactionID { get; set; }

        public Guid? NotificationID { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// The status as display text.
        /// </summary>
        public string TextStatus { get; set; }

        public ThreadStatus? ThreadStatus { get; set; }

        public DateTime DateSent { get; set; }

        public DateTime? DateRead { get; set; }

        public bool NotificationViewed { get; set; }
    }
}
