// Stand-in for the portal server: the ProgramV1 route (the member's app services and their settings) answered from data/appservices.json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class ProgramArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            privateApi.MapGet("/ProgramV1/JSON/GetAppServices", (HttpRequest request, string? langCode) =>
            {
                lock (standIn.Sync)
                {
                    if (Api.CheckSite(request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    var services = (JArray)standIn.Data["appservices"].DeepClone();
                    foreach (var messaging in services.Where(s => standIn.MessagingV2 && (string?)s["ServiceType"] == "MessagingV3"))
                    {
                        messaging["ServiceType"] = "MessagingV2";
                    }
                    foreach (var service in services.Select(s => s["Service"]).OfType<JObject>())
                    {
                        service["MobileUIServiceName"] = Localized(service["MobileUIServiceName"], langCode);
                        foreach (var setting in (service["Settings"] as JArray ?? new JArray()).OfType<JObject>())
                        {
                            // Setting values travel as strings; a structured value in the data (the routing
                            // cards, the eligibility fields) is sent as its JSON text.
                            var value = setting["Value"];
                            if (value is JContainer)
                            {
                                setting["Value"] = value.ToString(Formatting.None);
                            }
                        }
                    }
                    return Api.Json(services);
                }
            });
        }

        /// <summary>
        /// A name given per language ({"en": .., "es": ..}) in the asked language, else English, else the first.
        /// </summary>
        private static JToken? Localized(JToken? name, string? langCode)
        {
            if (name is not JObject names)
            {
                return name;
            }
            return (langCode != null ? names.GetValue(langCode, StringComparison.OrdinalIgnoreCase) : null)
                ?? names["en"]
                ?? names.Properties().FirstOrDefault()?.Value;
        }
    }
}
