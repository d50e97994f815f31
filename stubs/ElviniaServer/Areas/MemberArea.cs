// Stand-in for the portal server: the member data routes (ID card link and image, content images, ID card e-mail, claims, original claim view, flex accounts, plan documents) on data/eligibility.json, claims.json, flex.json, documents.json and data/files/.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class MemberArea
    {
        /// <summary>
        /// Files handed out by link for the rest of the run: token -> name, content type and bytes.
        /// </summary>
        private static readonly Dictionary<string, (string Name, string Type, Func<byte[]> Content)> files = new Dictionary<string, (string, string, Func<byte[]>)>();

        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            void Post(string path, Func<HttpContext, JObject, JObject?, IResult> handler) => privateApi.MapPost(path, async (HttpContext http) =>
            {
                var body = await Api.ReadBody(http.Request);
                lock (standIn.Sync)
                {
                    var user = Api.User(http, standIn);
                    return Api.CheckSite(http.Request, standIn) ?? (user == null
                        ? Api.Error(StatusCodes.Status404NotFound, "UserNotFound", "The session's user no longer exists.") : handler(http, user, body));
                }
            });

            // The card of a family member: options is the member identifier, or query-style text
            // ("memberIdentifier=..&rcimageformat=png"; memberid also); without one the user's own card. Answers the link as text.
            Post("/EligibilityV1/JSON/MemberIDCardLink", (http, user, body) =>
            {
                var options = ParseOptions(Api.Text(body, "options"));
                var id = options.GetValueOrDefault("memberidentifier") ?? options.GetValueOrDefault("memberid") ?? options.GetValueOrDefault("recordidentifier") ?? options.GetValueOrDefault("") ?? (string?)user["MemberID"];
                if (Member(standIn, user, id) is not JObject record)
                {
                    return Api.Error(StatusCodes.Status403Forbidden, "NotAuthorized", "You are not authorized to view this member's ID card.");
                }
                var memberId = (string)record["MemberID"]!;
                var text = $"{record["FullName"]}|{memberId}|{record["GroupName"]} {record["GroupNum"]}|{record["BnftPlan"]}";
                var url = Link(http.Request, "idcard.png", "image/png", () => Api.BlockImage(text, "MemberIDCard", 33, 10)) + $"?member={memberId}";
                return Results.Text(url, "text/plain");
            });

            Post("/EligibilityV1/JSON/EmailIDCard", (http, user, body) =>
            {
                var email = Api.Text(body, "email") ?? Api.Text(body, "emailAddress");
                var id = Api.Text(body, "memberIdentifier") ?? Api.Text(body, "recordIdentifier") ?? Api.Text(body, "memberId") ?? (string?)user["MemberID"];
                if (email == null || !System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "InvalidEmail", "Enter a valid e-mail address.");
                }
                if (Member(standIn, user, id) is not JObject record)
                {
                    return Api.Error(StatusCodes.Status403Forbidden, "NotAuthorized", "You are not authorized to send this member's ID card.");
                }
                var mail = new JObject { ["To"] = email, ["Subject"] = $"ID card of {record["FullName"]}", ["MemberID"] = record["MemberID"], ["SentBy"] = user["UserName"], ["Date"] = DateTime.Now.ToString("s") };
                ((JArray)(standIn.Data["outbox"] = standIn.Data.GetValueOrDefault("outbox") ?? new JArray())).Add(mail);
                Console.Error.WriteLine($"[elvinia] mail to {email}: {mail["Subject"]} ({record["MemberID"]})");
                return Results.Ok();
            });

            // Claims of a family member in a date range (DOSStart), newest first unless SortDirection is 0;
            // Start is 1-based. A private member's claims are counted as denied for other users.
            Post("/ClaimsV1/JSON/Search/Date", (http, user, body) =>
            {
                if (Member(standIn, user, Api.Text(body, "PatientId"), authorizedOnly: false) is not JObject record)
                {
                    return Api.Json(new JObject { ["Records"] = new JArray(), ["TotalRecordCount"] = 0, ["DeniedRecordCount"] = 0 });
                }
                var begin = Date(Api.Text(body, "BeginDate")) ?? DateTime.MinValue;
                var end = Date(Api.Text(body, "EndDate")) ?? DateTime.MaxValue;
                var claims = ((JArray)standIn.Data["claims"]).OfType<JObject>()
                    .Where(c => (string?)c["MemberID"] == (string?)record["MemberID"] && Date((string?)c["DOSStart"]) is DateTime dos && dos >= begin.Date && dos <= end)
                    .OrderBy(c => (string?)c["DOSStart"]).ToList();
                if (Api.Text(body, "SortDirection") is not ("0" or "Ascending"))
                {
                    claims.Reverse();
                }
                if (!Authorized(user, record, claims: true))
                {
                    return Api.Json(new JObject { ["Records"] = new JArray(), ["TotalRecordCount"] = 0, ["DeniedRecordCount"] = claims.Count });
                }
                var start = Math.Max(1, (int?)body?["Start"] ?? 1);
                var count = Math.Max(1, (int?)body?["Count"] ?? 25);
                return Api.Json(new JObject { ["Records"] = new JArray(claims.Skip(start - 1).Take(count)), ["TotalRecordCount"] = claims.Count, ["DeniedRecordCount"] = 0 });
            });

            privateApi.MapGet("/ClaimsV1/JSON/Member/OriginalViewLink/{claimNum}", (HttpContext http, string claimNum) =>
            {
                lock (standIn.Sync)
                {
                    var user = Api.User(http, standIn)!;
                    var claim = ((JArray)standIn.Data["claims"]).OfType<JObject>().FirstOrDefault(c => (string?)c["ClaimNum"] == claimNum);
                    if (claim == null || Member(standIn, user, (string?)claim["MemberID"]) is not JObject record || !Authorized(user, record, claims: true))
                    {
                        return Api.Error(StatusCodes.Status404NotFound, "ClaimNotFound", $"No claim {claimNum} that you may view.");
                    }
                    if ((string?)claim["SystemClaimStatusDesc"] == "Pending")
                    {
                        return Api.Error(StatusCodes.Status404NotFound, "NoOriginalView", $"Claim {claimNum} is still being processed; its explanation of benefits is not ready.");
                    }
                    var lines = new List<string> { "Explanation of Benefits", $"Claim {claimNum}", $"Patient: {claim["PTName"]} ({claim["MemberID"]})", $"Provider: {claim["ProvName"]}",
                        $"Service date: {((string?)claim["DOSStart"])?[..10]}   Status: {claim["SystemClaimStatusDesc"]}",
                        $"Charged {claim["TotalChg"]:0.00}  Allowed {claim["AllwChg"]:0.00}  Plan paid {claim["PayorPaid"]:0.00}  You owe {claim["EERespOn"]:0.00}" };
                    lines.AddRange(claim["Lines"]!.Select(l => $"  {l["CPTSVC"]} {l["CPTDesc"]}: {l["Charges"]:0.00} {string.Join(" ", l["RemarkCodes"]!.Select(r => r["Code"]))}"));
                    return Api.Json(new JObject { ["Type"] = "pdf", ["Url"] = Link(http.Request, $"{claimNum}.pdf", "application/pdf", () => Pdf(lines)) });
                }
            });

            // Flex accounts of a family member (PatientId), a page by Start (1-based) and Count; payments and the balance come from the transactions.
            Post("/FlexV1/JSON/Search", (http, user, body) =>
            {
                var record = Member(standIn, user, Api.Text(body, "PatientId"));
                var accounts = ((JArray)standIn.Data["flex"]).OfType<JObject>().Where(a => record != null && (string?)a["MemberID"] == (string?)record["MemberID"])
                    .OrderByDescending(a => (int?)a["PlanYear"]).Select(a =>
                    {
                        var account = (JObject)a.DeepClone();
                        var paid = account["Transactions"]!.Sum(t => (decimal?)t["TotalAmountPaid"] ?? 0);
                        account["YTDPayment"] = paid;
                        account["BalanceRemaining"] = ((decimal?)account["YTDContributionAmt"] ?? 0) - paid;
                        foreach (var name in new[] { "SSN", "AltMemberID", "FirstName", "LastName" })
                        {
                            account[name] = record![name];
                        }
                        account["MiddleName"] = "";
                        return account;
                    }).ToList();
                var start = Math.Max(1, (int?)body?["Start"] ?? 1);
                var count = Math.Max(1, (int?)body?["Count"] ?? 30);
                return Api.Json(new JObject { ["Records"] = new JArray(accounts.Skip(start - 1).Take(count)), ["TotalRecordCount"] = accounts.Count, ["DeniedRecordCount"] = 0 });
            });

            // Documents by searchId "{eligId}" (the family's) or "{eligId}{dependentEligId}" (those and the member's own), within the dates.
            Post("/DocumentV1/JSON/Search", (http, user, body) =>
            {
                var ids = System.Text.RegularExpressions.Regex.Matches(Api.Text(body, "searchId") ?? "", "[0-9a-fA-F-]{36}").Select(m => m.Value.ToLowerInvariant()).ToList();
                if (ids.Count == 0 || !string.Equals(ids[0], (string?)user["EligId"], StringComparison.OrdinalIgnoreCase))
                {
                    return Api.Error(StatusCodes.Status403Forbidden, "NotAuthorized", "You are not authorized to view these documents.");
                }
                var begin = Date(Api.Text(body, "beginDate")) ?? DateTime.MinValue;
                var end = Date(Api.Text(body, "endDate")) ?? DateTime.MaxValue;
                var documents = ((JArray)standIn.Data["documents"]).OfType<JObject>().Where(d => ((string?)d["EligId"])?.ToLowerInvariant() == ids[0]
                    && ((string?)d["DependentEligId"] == null || ids.Count > 1 && ((string?)d["DependentEligId"])!.ToLowerInvariant() == ids[1])
                    && Date((string?)d["Date"]) is DateTime date && date >= begin.Date && date <= end);
                return Api.Json(new JArray(documents.OrderByDescending(d => (string?)d["Date"]).Select(d =>
                {
                    var file = (string)d["File"]!;
                    var type = Path.GetExtension(file) switch { ".pdf" => "application/pdf", ".png" => "image/png",
                        ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", _ => "text/plain" };
                    return new JObject
                    {
                        ["Id"] = d["Id"], ["Title"] = d["Title"], ["DocumentType"] = d["DocumentType"], ["Date"] = d["Date"], ["MimeType"] = type,
                        ["DownloadUrl"] = Link(http.Request, file, type, () => File.ReadAllBytes(Path.Combine(standIn.DataDirectory, "files", file))),
                    };
                })));
            });
        }

        /// <summary>
        /// The files handed out by link (outside /API); a link works for the rest of the run.
        /// </summary>
        public static void MapFiles(WebApplication app)
        {
            app.MapGet("/Member/Files/{token}/{name}", (string token) =>
            {
                lock (files)
                {
                    return files.TryGetValue(token, out var file) ? Results.File(file.Content(), file.Type, file.Name) : Results.NotFound();
                }
            });

            // The portal's content images (banner logos, the images of a client-rendered ID card): a generated PNG named by the file.
            app.MapGet("/Content/Images/{name}", (string name) => Results.File(Api.BlockImage(name, "Image", 21, 4), "image/png"));
        }

        private static string Link(HttpRequest request, string name, string type, Func<byte[]> content)
        {
            var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(12));
            lock (files)
            {
                files[token] = (name, type, content);
            }
            return Api.Absolute(request, $"/Member/Files/{token}/{Uri.EscapeDataString(name)}")!;
        }

        private static Dictionary<string, string> ParseOptions(string? options)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (options ?? "").Split('&', ';', StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split('=', 2);
                result[pair.Length == 2 ? pair[0].Trim() : ""] = Uri.UnescapeDataString(pair[^1].Trim());
            }
            return result;
        }

        private static DateTime? Date(string? text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : null;
        }

        /// <summary>
        /// A record of the user's family named by MemberID, AltMemberID or SSN; null when it is not
        /// there or (authorizedOnly) not to be viewed.
        /// </summary>
        private static JObject? Member(StandIn standIn, JObject user, string? id, bool authorizedOnly = true)
        {
            var record = EligibilityArea.Family(standIn, user).FirstOrDefault(r => id != null
                && new[] { "MemberID", "AltMemberID", "SSN" }.Any(n => string.Equals((string?)r[n], id, StringComparison.OrdinalIgnoreCase)));
            return record != null && (!authorizedOnly || Authorized(user, record, claims: false)) ? record : null;
        }

        private static bool Authorized(JObject user, JObject record, bool claims)
        {
            return (bool?)record["IsAuthorizedToView"] != false
                && (!claims || (bool?)record["ClaimsPrivate"] != true || (string?)record["MemberID"] == (string?)user["MemberID"]);
        }

        /// <summary>
        /// A one-page PDF with the lines in Helvetica.
        /// </summary>
        public static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = string.Join(" ", lines.Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '"));
            var content = $"BT /F1 12 Tf 50 750 Td 16 TL {text} ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return System.Text.Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
