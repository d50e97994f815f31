// Stand-in for the portal server: the SitesV1 routes (site settings, public and system services) answered from data/site.json.
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class SitesArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            publicApi.MapGet("/SitesV1/JSON/{siteId}/MobileSettings", (HttpRequest request, string siteId) =>
            {
                lock (standIn.Sync)
                {
                    var settings = (JArray)standIn.Site["MobileSettings"]!.DeepClone();
                    foreach (var setting in settings.OfType<JObject>().Where(s => (string?)s["Name"] == standIn.ProfileSetting))
                    {
                        setting["Value"] = "true";
                    }
                    return Api.CheckSite(request, standIn, siteId) ?? Api.Json(settings);
                }
            });

            publicApi.MapGet("/SitesV1/JSON/{siteId}/Services/Public", (HttpRequest request, string siteId) =>
            {
                lock (standIn.Sync)
                {
                    return Api.CheckSite(request, standIn, siteId) ?? Api.Json(Services(request, (JObject)standIn.Site["PublicServices"]!));
                }
            });

            privateApi.MapGet("/SitesV1/JSON/{siteId}/Services/System", (HttpRequest request, string siteId) =>
            {
                lock (standIn.Sync)
                {
                    return Api.CheckSite(request, standIn, siteId) ?? Api.Json(Services(request, (JObject)standIn.Site["SystemServices"]!));
                }
            });
        }

        /// <summary>
        /// A set of ServiceInfo items with their site-relative URLs made absolute for the host asked.
        /// </summary>
        private static JObject Services(HttpRequest request, JObject services)
        {
            var result = (JObject)services.DeepClone();
            foreach (var service in result.Properties().Select(p => p.Value).OfType<JObject>())
            {
                service["Url"] = Api.Absolute(request, (string?)service["Url"]);
                foreach (var setting in (service["Settings"] as JObject ?? new JObject()).Properties().Where(p => p.Name.EndsWith("Url")))
                {
                    setting.Value = Api.Absolute(request, (string?)setting.Value);
                }
            }
            return result;
        }
    }
}
