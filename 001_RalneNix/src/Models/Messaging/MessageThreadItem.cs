using System;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// One entry of a thread: a form transaction (TransactionID set) or a secure message
    /// (MessageText set), with who added it and when.
    /// </summary>
    public class MessageThreadItem
    {
        public ThreadItemType ThreadItemType { get; set; }

        public Guid? TransactionID { get; set; }

        public ThreadContact AuthorContact { get; set; }

        public DateTime AddDateTime { get; set; }

        public string MessageText { get; set; }
    }
}
