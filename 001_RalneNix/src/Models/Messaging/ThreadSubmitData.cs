using System.Collections.Generic;

namespace RalneNix.Models.Messaging
{
    /// <summary>
    /// The values of an edited thread form (V3), keyed by field tag.
    /// </summary>
    public class ThreadSubmitData
    {
        public Dictionary<string, string> Data { get; set; }
    }
}
