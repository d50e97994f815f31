// Stand-in for the portal server: the MobileConfigV1 route (the app's runtime settings) answered from data/mobileconfig.json.
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class MobileConfigArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            publicApi.MapGet("/MobileConfigV1/JSON/Config/{appId}/RuntimeSettings", (HttpRequest request, long appId) =>
            {
                lock (standIn.Sync)
                {
                    var config = (JObject)standIn.Data["mobileconfig"];
                    if (Api.CheckSite(request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    if ((long?)config["AppId"] != appId)
                    {
                        return Api.Error(StatusCodes.Status404NotFound, "AppNotFound", $"Unknown app configuration {appId}.");
                    }
                    var settings = new JArray(config["RuntimeSettings"]!.DeepClone().Where(s => !standIn.ExrProcessOff || (string?)s["SettingKey"] != "ExrProcessId"));
                    foreach (var setting in settings.OfType<JObject>())
                    {
                        setting["AppId"] = appId;
                        if (standIn.MobileXOff && (string?)setting["SettingKey"] == "EnableMobileX")
                        {
                            setting["SettingValue"] = "false";
                        }
                    }
                    return Api.Json(settings);
                }
            });
        }
    }
}
