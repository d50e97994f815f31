// Stand-in for the portal server: the MessagingV1/V3 routes (inbox and folder counts for the tab badge) answered from data/messaging.json.
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class MessagingArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            // Unread inbox threads; excludeViewed also leaves out those whose notification was seen.
            privateApi.MapGet("/MessagingV1/JSON/Inbox/Count", (HttpContext http, bool? excludeViewed) =>
            {
                lock (standIn.Sync)
                {
                    if (Api.CheckSite(http.Request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    var unread = Folder(standIn, Session.Of(http), "Inbox").Where(t => (bool?)t["IsRead"] != true);
                    if (excludeViewed == true)
                    {
                        unread = unread.Where(t => (bool?)t["Viewed"] != true);
                    }
                    return Api.Json(new JValue(unread.Count()));
                }
            });

            privateApi.MapGet("/MessagingV3/JSON/Folders/Counts", (HttpContext http, bool? excludeInboxViewed) =>
            {
                lock (standIn.Sync)
                {
                    if (Api.CheckSite(http.Request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    var session = Session.Of(http);
                    var unread = Folder(standIn, session, "Inbox").Where(t => (bool?)t["IsRead"] != true).ToList();
                    var counts = new JObject
                    {
                        ["Inbox"] = unread.Count,
                        ["InboxUnviewed"] = excludeInboxViewed == true ? unread.Count(t => (bool?)t["Viewed"] != true) : null,
                        ["Draft"] = Folder(standIn, session, "Draft").Count(),
                    };
                    return Api.Json(counts);
                }
            });
        }

        /// <summary>
        /// The session user's threads in one folder (Inbox, Sent or Draft).
        /// </summary>
        public static IEnumerable<JObject> Folder(StandIn standIn, Session session, string folder)
        {
            return ((JArray)standIn.Data["messaging"]).OfType<JObject>().Where(t =>
                string.Equals((string?)t["Owner"], session.UserName, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string?)t["Folder"], folder, StringComparison.OrdinalIgnoreCase));
        }
    }
}
