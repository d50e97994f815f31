// Stand-in for the portal server: its settings (from the environment) and the sample data loaded from data/*.json, kept in memory for the run.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElviniaServer
{
    /// <summary>
    /// Everything the route handlers share: the stand-in's settings, the data and the live sessions.
    /// Handlers lock <see cref="Sync"/> while they read or change the data.
    /// </summary>
    public sealed class StandIn
    {
        public object Sync { get; } = new object();

        /// <summary>
        /// ELVINIA_MOBILEX=off answers the runtime setting EnableMobileX as false (the web-page interface).
        /// </summary>
        public bool MobileXOff { get; set; }

        /// <summary>
        /// ELVINIA_LOGIN=web gives the public Login service the web sign-in (autologin) type, so the
        /// app signs in on the portal's sign-in page.
        /// </summary>
        public bool WebSignIn
        {
            get => (string?)Site["PublicServices"]!["Login"]!["ServiceTypeId"] == AutologinServiceTypeId;
            set => Site["PublicServices"]!["Login"]!["ServiceTypeId"] = value ? AutologinServiceTypeId : LoginServiceTypeId;
        }

        public const string LoginServiceTypeId = "50a77126-6d82-43c7-8dba-70dfc2268dcb";
        public const string AutologinServiceTypeId = "afffc19f-9d44-4590-af0c-e028bbfc6b78";

        /// <summary>
        /// ELVINIA_PROFILES=personas or responsibleparty answers the site setting EnableProfileSelector
        /// or EnableResponsibleParty as true (the profile choice after sign-in).
        /// </summary>
        public string? ProfileSetting { get; set; }

        public static string? ProfileSettingFor(string? profiles) => profiles?.ToLowerInvariant() switch
        {
            "personas" => "EnableProfileSelector",
            "responsibleparty" => "EnableResponsibleParty",
            _ => null,
        };

        /// <summary>
        /// ELVINIA_MESSAGING=v2 lists the site's messaging service as MessagingV2 instead of MessagingV3.
        /// </summary>
        public bool MessagingV2 { get; set; }

        /// <summary>
        /// ELVINIA_EXR=off leaves the runtime setting ExrProcessId (the site's mobile EXR process) out, so a
        /// new message starts from the EXR process list.
        /// </summary>
        public bool ExrProcessOff { get; set; }

        public string DataDirectory { get; init; } = "";

        public Dictionary<string, JToken> Data { get; } = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);

        public SessionStore Sessions { get; }

        public JObject Site => (JObject)Data["site"];

        public Guid SiteId => (Guid)Site["SiteId"]!;

        public JObject LoginRules => (JObject)Site["Login"]!;

        public JArray Users => (JArray)Data["users"];

        private StandIn(string dataDirectory, bool mobileXOff)
        {
            DataDirectory = dataDirectory;
            MobileXOff = mobileXOff;
            foreach (var file in Directory.GetFiles(dataDirectory, "*.json"))
            {
                Data[Path.GetFileNameWithoutExtension(file)] = LoadFile(file);
            }
            Sessions = new SessionStore(this);
            Console.WriteLine($"[elvinia] data from {dataDirectory}: {string.Join(", ", Data.Keys.OrderBy(k => k))}");
        }

        /// <summary>
        /// ELVINIA_DATA names another data folder; the default is data/ beside the program.
        /// </summary>
        public static StandIn FromEnvironment()
        {
            var dataDirectory = Environment.GetEnvironmentVariable("ELVINIA_DATA");
            if (string.IsNullOrEmpty(dataDirectory))
            {
                dataDirectory = Path.Combine(AppContext.BaseDirectory, "data");
            }
            var mobileX = Environment.GetEnvironmentVariable("ELVINIA_MOBILEX");
            return new StandIn(dataDirectory, string.Equals(mobileX, "off", StringComparison.OrdinalIgnoreCase))
            {
                WebSignIn = string.Equals(Environment.GetEnvironmentVariable("ELVINIA_LOGIN"), "web", StringComparison.OrdinalIgnoreCase),
                ProfileSetting = ProfileSettingFor(Environment.GetEnvironmentVariable("ELVINIA_PROFILES")),
                MessagingV2 = string.Equals(Environment.GetEnvironmentVariable("ELVINIA_MESSAGING"), "v2", StringComparison.OrdinalIgnoreCase),
                ExrProcessOff = string.Equals(Environment.GetEnvironmentVariable("ELVINIA_EXR"), "off", StringComparison.OrdinalIgnoreCase),
            };
        }

        /// <summary>
        /// Reads one data file. Comments are allowed, dates stay the strings they are, and
        /// "{CurrentYear}" / "{PriorYear}" become this year and last year (a number when the token
        /// is the whole value).
        /// </summary>
        private static JToken LoadFile(string file)
        {
            using var reader = new JsonTextReader(File.OpenText(file)) { DateParseHandling = DateParseHandling.None };
            var token = JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            var year = DateTime.Now.Year;
            foreach (var value in (token is JContainer container ? container.DescendantsAndSelf() : new[] { token }).OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                var text = (string)value.Value!;
                if (text == "{CurrentYear}" || text == "{PriorYear}")
                {
                    value.Value = text == "{CurrentYear}" ? year : year - 1;
                }
                else if (text.Contains('{'))
                {
                    value.Value = text.Replace("{CurrentYear}", year.ToString()).Replace("{PriorYear}", (year - 1).ToString());
                }
            }
            return token;
        }

        public JObject? FindUser(string? userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return null;
            }
            return Users.OfType<JObject>().FirstOrDefault(u => string.Equals((string?)u["UserName"], userName, StringComparison.OrdinalIgnoreCase));
        }

        public JObject? FindUser(Guid userId)
        {
            return Users.OfType<JObject>().FirstOrDefault(u => (Guid?)u["UserID"] == userId);
        }

        public int Rule(string name, int fallback)
        {
            return (int?)LoginRules[name] ?? fallback;
        }
    }

    /// <summary>
    /// Helpers for answering and reading requests the way the portal does.
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// Writes a data token as JSON (Newtonsoft, so the names are those of the data files).
        /// </summary>
        public static IResult Json(JToken token, int statusCode = StatusCodes.Status200OK)
        {
            return Results.Text(token.ToString(Formatting.None), "application/json; charset=utf-8", null, statusCode);
        }

        /// <summary>
        /// An error in the portal's HxApiException shape.
        /// </summary>
        public static IResult Error(int statusCode, string name, string message)
        {
            var body = new JObject
            {
                ["Name"] = name,
                ["IsValid"] = false,
                ["Errors"] = new JArray(message),
                ["Warnings"] = new JArray(),
            };
            return Json(body, statusCode);
        }

        /// <summary>
        /// The JSON body as an object, or null when it is missing or not a JSON object. The text is
        /// kept in the request's items under "body".
        /// </summary>
        public static async Task<JObject?> ReadBody(HttpRequest request)
        {
            using var text = new StreamReader(request.Body);
            var content = await text.ReadToEndAsync();
            request.HttpContext.Items["body"] = content;
            if (string.IsNullOrWhiteSpace(content))
            {
                return null;
            }
            try
            {
                using var reader = new JsonTextReader(new StringReader(content)) { DateParseHandling = DateParseHandling.None };
                return JToken.ReadFrom(reader) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// A body member read case-insensitively, as text.
        /// </summary>
        public static string? Text(JObject? body, string name)
        {
            var token = body?.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }

        /// <summary>
        /// Checks the site of the request: the path's {siteId} and the query's siteid must name this site
        /// when given. Answers the error to send, or null when the site is right.
        /// </summary>
        public static IResult? CheckSite(HttpRequest request, StandIn standIn, string? pathSiteId = null)
        {
            var candidates = new List<string?> { pathSiteId };
            if (request.Query.TryGetValue("siteid", out var querySite))
            {
                candidates.Add(querySite.ToString());
            }
            foreach (var candidate in candidates.Where(c => c != null))
            {
                if (!Guid.TryParse(candidate, out var siteId) || siteId != standIn.SiteId)
                {
                    return Error(StatusCodes.Status404NotFound, "SiteNotFound", $"Unknown site '{candidate}'.");
                }
            }
            return null;
        }

        /// <summary>
        /// The session's user (the filter has checked the session), or null when the user is gone.
        /// </summary>
        public static JObject? User(HttpContext http, StandIn standIn)
        {
            return standIn.FindUser(Session.Of(http).UserId);
        }

        /// <summary>
        /// A grayscale PNG of width x height made in code: dark(x, y) picks black or white pixels;
        /// each text entry becomes a tEXt chunk.
        /// </summary>
        public static byte[] Png(int width, int height, Func<int, int, bool> dark, IDictionary<string, string> text)
        {
            var pixels = new MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                for (var y = 0; y < height; y++)
                {
                    zlib.WriteByte(0);
                    for (var x = 0; x < width; x++)
                    {
                        zlib.WriteByte(dark(x, y) ? (byte)0 : (byte)255);
                    }
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            Chunk(png, "IHDR", header);
            foreach (var entry in text)
            {
                Chunk(png, "tEXt", System.Text.Encoding.Latin1.GetBytes(entry.Key + "\0" + entry.Value));
            }
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var length = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(length, data.Length);
            png.Write(length);
            png.Write(body);
            var crc = 0xFFFFFFFFu;
            foreach (var b in body)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                }
            }
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(length, ~crc);
            png.Write(length);
        }

        /// <summary>
        /// An image of blocks for a text: a square grid of modules, corner squares and the text's
        /// hash bits between them (it looks like a QR code; the text itself is in a tEXt chunk).
        /// </summary>
        public static byte[] BlockImage(string text, string key, int modules = 25, int scale = 8)
        {
            var bits = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(text));
            bool Module(int mx, int my)
            {
                foreach (var (cx, cy) in new[] { (0, 0), (modules - 7, 0), (0, modules - 7) })
                {
                    if (mx >= cx && mx < cx + 7 && my >= cy && my < cy + 7)
                    {
                        var dx = Math.Min(mx - cx, cx + 6 - mx);
                        var dy = Math.Min(my - cy, cy + 6 - my);
                        return Math.Min(dx, dy) != 1;
                    }
                }
                var i = (my * modules + mx) % (bits.Length * 8);
                return (bits[i / 8] >> (i % 8) & 1) == 1;
            }
            var side = (modules + 4) * scale;
            return Png(side, side, (x, y) => x / scale - 2 is var mx && y / scale - 2 is var my
                && mx >= 0 && my >= 0 && mx < modules && my < modules && Module(mx, my), new Dictionary<string, string> { [key] = text });
        }

        /// <summary>
        /// Turns a site-relative URL ("/Login") into an absolute one on the host the request came to.
        /// </summary>
        public static string? Absolute(HttpRequest request, string? url)
        {
            if (url != null && url.StartsWith('/'))
            {
                return $"{request.Scheme}://{request.Host}{url}";
            }
            return url;
        }
    }
}
