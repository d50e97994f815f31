// Stand-in for the Microsoft.AppCenter package (AppCenter.Start). Nothing is sent anywhere:
// starting only records which services run, and says so on standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly HashSet<Type> StartedServices = new HashSet<Type>();
        private static readonly object Gate = new object();

        /// <summary>
        /// The secret has the form "platform=secret;platform=secret"; only the platform names are
        /// printed, never the secrets.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            if (string.IsNullOrWhiteSpace(appSecret))
            {
                Console.Error.WriteLine("[appcenter] start refused: no app secret");
                return;
            }

            var platforms = appSecret.Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split('=', 2))
                .Where(pair => pair.Length == 2 && pair[1].Trim().Length > 0)
                .Select(pair => pair[0].Trim())
                .ToList();

            var started = new List<string>();
            lock (Gate)
            {
                foreach (var service in services ?? Array.Empty<Type>())
                {
                    if (service != null && StartedServices.Add(service))
                    {
                        started.Add(service.Name);
                    }
                }
            }

            Console.Error.WriteLine("[appcenter] start for " +
                                    (platforms.Count > 0 ? string.Join(", ", platforms) : "no platform") +
                                    ": " + (started.Count > 0 ? string.Join(", ", started) : "no new service"));
        }

        internal static bool IsStarted(Type service)
        {
            lock (Gate)
            {
                return StartedServices.Contains(service);
            }
        }
    }
}
