// Stand-in for the portal server: the EligibilityV1 routes (the signed-in member's family records) answered from data/eligibility.json.
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class EligibilityArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            privateApi.MapGet("/EligibilityV1/JSON/GetFamily", (HttpContext http) =>
            {
                lock (standIn.Sync)
                {
                    if (Api.CheckSite(http.Request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    var user = standIn.FindUser(Session.Of(http).UserId);
                    if (user == null)
                    {
                        return Api.Error(StatusCodes.Status404NotFound, "UserNotFound", "The session's user no longer exists.");
                    }
                    return Api.Json(new JArray(Family(standIn, user)));
                }
            });
        }

        /// <summary>
        /// The records of the user's family (same EligId), each marked whether it is the user's own.
        /// </summary>
        public static IEnumerable<JObject> Family(StandIn standIn, JObject user)
        {
            var eligId = (string?)user["EligId"];
            var memberId = (string?)user["MemberID"];
            foreach (var record in ((JArray)standIn.Data["eligibility"]).OfType<JObject>())
            {
                if (string.Equals((string?)record["EligId"], eligId, StringComparison.OrdinalIgnoreCase))
                {
                    var copy = (JObject)record.DeepClone();
                    copy["IsCurrentUser"] = string.Equals((string?)record["MemberID"], memberId, StringComparison.OrdinalIgnoreCase);
                    yield return copy;
                }
            }
        }
    }
}
