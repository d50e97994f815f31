// Stand-in for the Microsoft.AppCenter.Crashes package. Handled errors are written to standard
// error (type, message and the frame that threw) instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (exception == null)
            {
                Console.Error.WriteLine("[crashes] null error dropped");
                return;
            }

            var text = exception.GetType().FullName + ": " + exception.Message;
            var frame = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            if (!string.IsNullOrEmpty(frame))
            {
                text += " (" + frame + ")";
            }

            if (properties != null && properties.Count > 0)
            {
                text += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            }

            var prefix = AppCenter.IsStarted(typeof(Crashes)) ? "[crashes] " : "[crashes] not started, dropped: ";
            Console.Error.WriteLine(prefix + text);
        }
    }
}
