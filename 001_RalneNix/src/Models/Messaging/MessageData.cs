using System;
using System.Collections.Generic;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// The filled-in values of a form, keyed by field tag, sent to start a thread or reply.
    /// </summary>
    public class MessageData
    {
        public Dictionary<string, string> Data { get; set; }

        /// <summary>
        /// The form object replied to; not needed to start a thread.
        /// </summary>
        public Guid ObjectId { get; set; }
    }
}
