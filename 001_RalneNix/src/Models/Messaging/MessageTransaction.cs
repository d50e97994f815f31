using System.Collections.Generic;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// A submitted form in a conversation: its field values and where it stands.
    /// </summary>
    public class MessageTransaction
    {
        /// <summary>
        /// Never null; the fields to show are those marked Visible.
        /// </summary>
        public List<MessageTransactionDataItem> Data { get; set; } = new List<MessageTransactionDataItem>();

        public MessageTransactionStatus Status { get; set; }

        /// <summary>
        /// When false, StatusMessage is not shown.
        /// </summary>
        public bool ShouldDisplayStatusMessage { get; set; }

        public string StatusMessage { get; set; }
    }
}
