// Stand-in for the portal server: the ProviderDirectoryV1 routes (option lists, practitioner and facility search by modifiers, location and radius, geocoding from a place table) on data/providers.json.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class ProviderDirectoryArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            JObject Data() => (JObject)standIn.Data["providers"];
            void Post(string path, Func<JObject?, IResult> handler) => publicApi.MapPost("/ProviderDirectoryV1/JSON/" + path, async (HttpContext http) =>
            {
                var body = await Api.ReadBody(http.Request);
                lock (standIn.Sync)
                {
                    return Api.CheckSite(http.Request, standIn) ?? handler(body);
                }
            });

            foreach (var list in new[] { "specialty", "providertype", "Network" })
            {
                Post(list + "/Option/Get", body => Api.Json(Options(Data(), list.ToLowerInvariant())));
            }

            // Facilities choose by network and provider type, practitioners by network and specialty.
            Post("AllOptions/Get", body => Api.Json(new JArray(((bool?)body?["forFacility"] == true ? new[] { "network", "providertype" } : new[] { "network", "specialty" })
                .Select(key => new JObject { ["Key"] = key, ["Value"] = Options(Data(), key) }))));

            Post("Practitioners/Search", body => Search(body, Data()["Practitioners"]!.Select(p =>
            {
                var practitioner = (JObject)p.DeepClone();
                var ids = practitioner["FacilityIDs"]!.Select(id => (string?)id).ToList();
                practitioner.Remove("FacilityIDs");
                practitioner["Facilities"] = new JArray(Data()["Facilities"]!.Where(f => ids.Contains((string?)f["FacilityID"])).Select(f => f.DeepClone()));
                return practitioner;
            }), facilities: false));

            Post("Facilities/Search", body => Search(body, Data()["Facilities"]!.Select(f => (JObject)f.DeepClone()), facilities: true));

            // Google-style answer: the first place whose postal code or name is in the address.
            Post("GeocodeWithCache", body =>
            {
                var text = $"{Api.Text(body, "address")} {Api.Text(body, "postalCode")}".Trim();
                var place = text.Length == 0 ? null : Data()["Places"]!.FirstOrDefault(p => text.Contains((string)p["PostalCode"]!))
                    ?? Data()["Places"]!.FirstOrDefault(p => text.Contains(((string)p["Name"]!).Split(',')[0], StringComparison.OrdinalIgnoreCase));
                return Api.Json(new JObject
                {
                    ["status"] = place == null ? "ZERO_RESULTS" : "OK",
                    ["results"] = place == null ? new JArray() : new JArray(new JObject
                    {
                        ["formatted_address"] = $"{place["Name"]} {place["PostalCode"]}",
                        ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = place["Lat"], ["lng"] = place["Lng"] } },
                    }),
                });
            });
        }

        private static JArray Options(JObject data, string key)
        {
            var options = new JArray(new JObject { ["Text"] = "All", ["Value"] = "", ["Enabled"] = true, ["Selected"] = false });
            foreach (var option in (JArray)data["Options"]![key]!)
            {
                var copy = (JObject)option.DeepClone();
                copy["Enabled"] = true;
                copy["Selected"] = false;
                options.Add(copy);
            }
            return options;
        }

        /// <summary>
        /// Filters by the modifiers (specialty, providertype, network, orgproviderid, part of the fullname, lat/lon/radius
        /// in miles), sorts by sortfield (Distance, LastName, FacilityName) and sortdir, and pages by start/count.
        /// </summary>
        private static IResult Search(JObject? body, IEnumerable<JObject> records, bool facilities)
        {
            var modifiers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (Api.Text(body, "searchModifiers") ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split(':', 2);
                modifiers[pair[0]] = Uri.UnescapeDataString(pair.Length > 1 ? pair[1] : "");
            }
            string? Modifier(string key) => modifiers.TryGetValue(key, out var value) && value.Length > 0 ? value : null;
            double? Number(string key) => double.TryParse(Modifier(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : null;
            var (lat, lon) = (Number("lat"), Number("lon"));
            var radius = Number("radius") ?? ((double?)body?["Radius"] is double r && r > 0 ? r : 25);

            IEnumerable<JObject> Places(JObject record) => facilities ? new[] { record } : record["Facilities"]!.OfType<JObject>();
            bool Has(JToken? codes, string? code) => code == null || (codes as JArray ?? new JArray()).Any(c => string.Equals((string?)c["Code"], code, StringComparison.OrdinalIgnoreCase));
            double Distance(JObject record) => lat == null || lon == null ? 0
                : Places(record).Select(f => Miles(lat.Value, lon.Value, (double?)f["Lat"] ?? 0, (double?)f["Lon"] ?? 0)).DefaultIfEmpty(double.MaxValue).Min();

            var found = records.Where(r => Has(r["Specialties"], Modifier("specialty")) && Has(r["ProviderTypes"], Modifier("providertype"))
                    && (Modifier("network") is not string network || Places(r).Any(f => Has(f["Networks"], network)))
                    && (Modifier("orgproviderid") is not string id || string.Equals((string?)r["OrgProviderID"], id, StringComparison.OrdinalIgnoreCase))
                    && (Modifier("fullname") is not string name || ((string?)r["FullName"] ?? "").Contains(name, StringComparison.OrdinalIgnoreCase)))
                .Select(r => (Record: r, Miles: Distance(r)))
                .Where(x => lat == null || lon == null || x.Miles <= radius)
                .ToList();
            var sortField = Modifier("sortfield") ?? (facilities ? "FacilityName" : "LastName");
            found = (sortField.Equals("Distance", StringComparison.OrdinalIgnoreCase) ? found.OrderBy(x => x.Miles)
                : found.OrderBy(x => (string?)x.Record[sortField] ?? (string?)x.Record["FacilityName"] ?? (string?)x.Record["LastName"], StringComparer.OrdinalIgnoreCase)).ToList();
            if (string.Equals(Modifier("sortdir"), "descending", StringComparison.OrdinalIgnoreCase))
            {
                found.Reverse();
            }
            foreach (var (record, miles) in found.Where(x => lat != null && lon != null))
            {
                record["Distance"] = Math.Round(miles, 1);
            }
            var start = Math.Max(1, (int?)body?["start"] ?? 1);
            var count = Math.Max(1, (int?)body?["count"] ?? 25);
            return Api.Json(new JObject
            {
                ["Records"] = new JArray(found.Skip(start - 1).Take(count).Select(x => x.Record)),
                ["TotalRecordCount"] = found.Count,
                ["DeniedRecordCount"] = 0,
            });
        }

        /// <summary>
        /// Great-circle distance in miles (haversine).
        /// </summary>
        private static double Miles(double lat1, double lon1, double lat2, double lon2)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2)
                + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lon2 - lon1) / 2), 2);
            return 3958.8 * 2 * Math.Asin(Math.Sqrt(a));
        }
    }
}
