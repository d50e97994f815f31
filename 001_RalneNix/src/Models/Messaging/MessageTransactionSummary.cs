using System;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// One transaction of a V2 conversation as the transaction list gives it; the transaction
    /// itself is fetched by TrackingID and TransactionID.
    /// </summary>
    public class MessageTransactionSummary
    {
        public int TrackingID { get; set; }

        public Guid TransactionID { get; set; }

        public string Sender { get; set; }

        public DateTime DateSent { get; set; }
    }
}
