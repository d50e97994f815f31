// Stand-in for the Microsoft.AppCenter.Analytics package. Events are written to standard error
// instead of being sent; before AppCenter.Start has started Analytics they are dropped, as the
// real service drops them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                Console.Error.WriteLine("[analytics] event without a name dropped");
                return;
            }

            var text = name;
            if (properties != null && properties.Count > 0)
            {
                text += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            }

            if (!AppCenter.IsStarted(typeof(Analytics)))
            {
                Console.Error.WriteLine("[analytics] not started, dropped: " + text);
                return;
            }

            Console.Error.WriteLine("[analytics] " + text);
        }
    }
}
