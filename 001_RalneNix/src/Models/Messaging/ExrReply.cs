/*
 * Carries the identifiers of a reply: service, object, tracking number and optional transaction.
 */
using System;

namespace RalneNix.Models.Messaging
{
    public class ExrReply
    {
        public Guid serviceId { get; set; }

        public int TrackingID { get; set; }

        public Guid? TransactionID { get; set; }

        public Guid objectId { get; set; }
    }
}
