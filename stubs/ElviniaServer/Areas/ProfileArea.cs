// Stand-in for the portal server: the profile routes (UserV1 user and side menu, ServiceV1 service by URL, ProfileV1 basic/contact/security, personas and responsible party) on data/users.json and data/site.json.
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class ProfileArea
    {
        private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            // Every private route here works on the session's user, under the data lock.
            void Get(string path, Func<HttpContext, JObject, IResult> handler) => privateApi.MapGet(path, (HttpContext http) => Run(http, null, handler));
            void Post(string path, Func<HttpContext, JObject, JObject?, IResult> handler) => privateApi.MapPost(path, async (HttpContext http) =>
            {
                var body = await Api.ReadBody(http.Request);
                return Run(http, body, (h, user) => handler(h, user, body));
            });
            IResult Run(HttpContext http, JObject? body, Func<HttpContext, JObject, IResult> handler)
            {
                lock (standIn.Sync)
                {
                    if (Api.CheckSite(http.Request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    var user = Api.User(http, standIn);
                    return user == null ? Api.Error(StatusCodes.Status404NotFound, "UserNotFound", "The session's user no longer exists.") : handler(http, user);
                }
            }

            Get("/UserV1/JSON/GetUser", (http, user) => Api.Json(new JObject(user.Properties()
                .Where(p => p.Name is "UserID" or "UserName" or "FirstName" or "MiddleName" or "LastName" or "Status" or "Settings"))));

            Get("/UserV1/JSON/GetUserNav", (http, user) =>
            {
                var absolute = string.Equals(http.Request.Query["absoluteUrls"], "true", StringComparison.OrdinalIgnoreCase);
                var services = (JObject)standIn.Site["SystemServices"]!;
                var order = 0;
                return Api.Json(new JArray(((JArray)standIn.Site["Programs"]!).Select(program => new JObject
                {
                    ["ProgramID"] = program["ProgramID"],
                    ["DisplayText"] = program["DisplayText"],
                    ["HideSingleService"] = false,
                    ["IsActive"] = true,
                    ["Order"] = (++order).ToString(),
                    ["Items"] = new JArray(program["Services"]!.Select(key => services[(string)key!]).OfType<JObject>().Select(service => new JObject
                    {
                        ["DisplayText"] = service["ServiceName"],
                        ["IsActive"] = (string?)service["ServiceStatus"] == "Active",
                        ["Disabled"] = false,
                        ["Order"] = (++order).ToString(),
                        ["ServiceID"] = service["ServiceId"],
                        ["ServiceTypeID"] = service["ServiceTypeId"],
                        // NavSubItemStatus (Normal = 0) and ServiceStatusType (Active = 0) as numbers.
                        ["Status"] = 0,
                        ["MobileStatus"] = Array.IndexOf(new[] { "Active", "InactiveInvisible", "InactiveGrayOut", "InactiveMessage" }, (string?)service["ServiceMobileStatus"]),
                        ["Url"] = absolute ? Api.Absolute(http.Request, (string?)service["Url"]) : service["Url"],
                    })),
                })));
            });

            // The public or system service whose URL (absolute or site-relative, any query) is the one asked.
            publicApi.MapGet("/ServiceV1/JSON/GetService", (HttpRequest request, string? url) =>
            {
                lock (standIn.Sync)
                {
                    var path = Uri.TryCreate(url, UriKind.Absolute, out var absolute) ? absolute.AbsolutePath : (url ?? "").Split('?')[0];
                    var service = new[] { "PublicServices", "SystemServices" }.SelectMany(group => ((JObject)standIn.Site[group]!).Properties())
                        .Select(p => (JObject)p.Value).FirstOrDefault(s => string.Equals(((string?)s["Url"])?.TrimEnd('/'), path.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
                    if (service == null)
                    {
                        return Api.Error(StatusCodes.Status404NotFound, "ServiceNotFound", $"No service at '{url}'.");
                    }
                    var copy = (JObject)service.DeepClone();
                    copy["Url"] = Api.Absolute(request, (string?)copy["Url"]);
                    return Api.Json(copy);
                }
            });

            Get("/ProfileV1/JSON/Profile/Basic", (http, user) =>
            {
                var record = Record(standIn, user);
                return Api.Json(new JObject
                {
                    ["Username"] = user["UserName"], ["FirstName"] = user["FirstName"], ["LastName"] = user["LastName"], ["EmailAddress"] = user["EmailAddress"],
                    ["Address1"] = record?["Address"], ["Address2"] = record?["Addr2"], ["City"] = record?["City"], ["State"] = record?["State"], ["ZipCode"] = record?["Zip"],
                });
            });

            Post("/ProfileV1/JSON/Profile/Basic", (http, user, body) =>
            {
                var profile = body?["profile"] as JObject;
                var email = Api.Text(profile, "EmailAddress");
                var userName = Api.Text(profile, "Username");
                if (email == null || !Email.IsMatch(email))
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "InvalidProfile", "Enter a valid e-mail address.");
                }
                if (userName != null && (userName.Length < 4 || standIn.FindUser(userName) is JObject other && other != user))
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "InvalidProfile", $"The username '{userName}' is not available.");
                }
                user["EmailAddress"] = email;
                user["UserName"] = userName ?? user["UserName"];
                return Results.Ok();
            });

            Get("/ProfileV1/JSON/Contact", (http, user) => Api.Json(Contact(standIn, user)));

            Post("/ProfileV1/JSON/Contact/Update", (http, user, body) =>
            {
                var update = body?["contactProfile"] as JObject;
                if (update == null)
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "BadRequest", "The request has no contactProfile.");
                }
                // An e-mail that is not one is not saved: the reply carries it with EmailAddressException.
                var email = Api.Text(update, "EmailAddress");
                var badEmail = !string.IsNullOrEmpty(email) && !Email.IsMatch(email);
                var contact = (JObject)(user["Contact"] ??= new JObject());
                var phones = new[] { "VoiceNumber", "MobileNumber", "FaxNumber" }.ToDictionary(name => name, name => new string((Api.Text(update, name) ?? "").Where(char.IsDigit).ToArray()));
                if (phones.FirstOrDefault(p => p.Value.Length != 0 && p.Value.Length != 10).Key is string wrong)
                {
                    return Api.Error(StatusCodes.Status400BadRequest, "InvalidContact", $"{wrong} must have 10 digits.");
                }
                foreach (var (name, digits) in phones)
                {
                    (name == "MobileNumber" ? user : contact)[name] = digits.Length == 0 ? null : digits;
                }
                user["EmailAddress"] = string.IsNullOrEmpty(email) || badEmail ? user["EmailAddress"] : email;
                foreach (var name in new[] { "Email", "Voice", "Mobile", "Fax", "USMail" })
                {
                    contact[name + "ContactPermission"] = (bool?)update.GetValue(name + "ContactPermission", StringComparison.OrdinalIgnoreCase) ?? false;
                }
                var reply = Contact(standIn, user);
                if (badEmail)
                {
                    reply["EmailAddress"] = email;
                    reply["EmailAddressException"] = "Enter a valid e-mail address.";
                }
                return Api.Json(reply);
            });

            Get("/ProfileV1/JSON/Profile/Security", (http, user) => Api.Json(standIn.Site["SecurityQuestions"]!.DeepClone()));

            Get("/ProfileV1/JSON/Profile/Security/Answered", (http, user) =>
            {
                var answered = ((JObject?)user["SecurityAnswers"] ?? new JObject()).Properties().Select(p => p.Name).ToList();
                return Api.Json(new JArray(((JArray)standIn.Site["SecurityQuestions"]!).Where(q => answered.Contains((string)q["QuestionID"]!, StringComparer.OrdinalIgnoreCase))));
            });

            // Every change needs the current password; a new password needs a confirmation and 8+ characters
            // with a letter and a digit; answers need a known question, a text (or an answer kept from
            // before) and no question twice. Refusals come in the portal's error shape; success answers a text.
            Post("/ProfileV1/JSON/Security/Update", (http, user, body) =>
            {
                IResult Refuse(string message) => Api.Error(StatusCodes.Status400BadRequest, "SecurityUpdateRefused", message);
                var newPassword = Api.Text(body, "newpass");
                if (Api.Text(body, "oldpass") != (string?)user["Password"])
                {
                    return Refuse("The current password is incorrect.");
                }
                if (!string.IsNullOrEmpty(newPassword))
                {
                    if (newPassword != Api.Text(body, "confpass"))
                    {
                        return Refuse("The new password and its confirmation do not match.");
                    }
                    if (newPassword.Length < 8 || !newPassword.Any(char.IsLetter) || !newPassword.Any(char.IsDigit))
                    {
                        return Refuse("The new password must have at least 8 characters, with letters and digits.");
                    }
                }
                var answers = (body?["answers"] as JArray ?? new JArray()).OfType<JObject>()
                    .Select(a => (Id: Api.Text(a, "QuestionId") ?? "", Answer: Api.Text(a, "Answer")?.Trim())).ToList();
                var questions = ((JArray)standIn.Site["SecurityQuestions"]!).Select(q => (string)q["QuestionID"]!).ToList();
                if (answers.Any(a => !questions.Contains(a.Id, StringComparer.OrdinalIgnoreCase)))
                {
                    return Refuse("Choose a security question from the list.");
                }
                if (answers.Select(a => a.Id.ToLowerInvariant()).Distinct().Count() != answers.Count)
                {
                    return Refuse("Choose a different question for each answer.");
                }
                // A question answered before and sent without a text keeps its answer (the app shows it
                // masked); a newly chosen question needs one.
                var previous = (JObject?)user["SecurityAnswers"] ?? new JObject();
                answers = answers.Select(a => string.IsNullOrEmpty(a.Answer) ? (a.Id, (string?)previous[a.Id.ToLowerInvariant()]) : a).ToList();
                if (answers.Any(a => string.IsNullOrEmpty(a.Answer)))
                {
                    return Refuse("Answer each chosen security question.");
                }
                if (!string.IsNullOrEmpty(newPassword))
                {
                    user["Password"] = newPassword;
                }
                if (answers.Count > 0)
                {
                    user["SecurityAnswers"] = new JObject(answers.Select(a => new JProperty(a.Id.ToLowerInvariant(), a.Answer)));
                }
                return Results.Text("Your security settings were saved.", "text/plain");
            });

            // Personas: each names an eligibility record; _gdValue is the summary of that record's family
            // as JSON text: its subscriber, with the others as dependents.
            Get("/GlobalDetailsV1/json/RetrieveUserProfiles", (http, user) => Api.Json(new JArray(Personas(user).Select(persona =>
            {
                var record = FindRecord(standIn, (string?)persona["MemberID"]);
                var family = ((JArray)standIn.Data["eligibility"]).OfType<JObject>().Where(r => (string?)r["EligId"] == (string?)record?["EligId"]).ToList();
                var subscriber = family.FirstOrDefault(r => (bool?)r["IsDependent"] != true) ?? record;
                return new JObject
                {
                    ["_personaID"] = persona["PersonaID"],
                    ["_gdName"] = "PersonaEligibility",
                    ["_modDateTime"] = record?["OrigEffDte"],
                    ["_gdValue"] = Summary(subscriber, family.Where(r => r != subscriber)).ToString(Formatting.None),
                };
            }))));

            Post("/SessionV1/JSON/Profile/Change", (http, user, body) =>
            {
                var persona = Personas(user).FirstOrDefault(p => string.Equals((string?)p["PersonaID"], Api.Text(body, "personaID"), StringComparison.OrdinalIgnoreCase));
                var record = FindRecord(standIn, (string?)persona?["MemberID"]);
                if (record == null)
                {
                    return Api.Json(new JValue(false));
                }
                user["EligId"] = record["EligId"];
                user["MemberID"] = record["MemberID"];
                if ((bool?)body?["setDefault"] == true)
                {
                    user["DefaultPersona"] = persona!["PersonaID"];
                }
                Console.WriteLine($"[elvinia] {user["UserName"]} now acts as {record["FullName"]} ({record["MemberID"]})");
                return Api.Json(new JValue(true));
            });

            Get("/EligibilityV1/json/ResponsibleParty/Get", (http, user) => Api.Json(new JObject
            {
                ["members"] = new JArray((user["ResponsibleParty"] as JArray ?? new JArray()).Select(member =>
                {
                    var record = FindRecord(standIn, (string?)member["MemberID"]);
                    return new JObject
                    {
                        ["id"] = member["Id"], ["personaId"] = member["PersonaId"], ["memberId"] = member["MemberID"],
                        ["firstName"] = record?["FirstName"], ["lastName"] = record?["LastName"], ["dob"] = record?["DOB"], ["group"] = record?["GroupName"],
                        ["isSelected"] = (string?)member["MemberID"] == (string?)user["MemberID"],
                    };
                })),
            }));

            Post("/EligibilityV1/JSON/ResponsibleParty/Set", (http, user, body) =>
            {
                var member = (user["ResponsibleParty"] as JArray ?? new JArray()).FirstOrDefault(m => string.Equals((string?)m["Id"], Api.Text(body, "authRecId"), StringComparison.OrdinalIgnoreCase));
                if (member == null)
                {
                    return Api.Error(StatusCodes.Status404NotFound, "MemberNotFound", "That member is not one you are responsible for.");
                }
                user["MemberID"] = member["MemberID"];
                return Results.Ok();
            });
        }

        private static IEnumerable<JObject> Personas(JObject user) => (user["Personas"] as JArray ?? new JArray()).OfType<JObject>();

        public static JObject? FindRecord(StandIn standIn, string? memberId)
        {
            return ((JArray)standIn.Data["eligibility"]).OfType<JObject>().FirstOrDefault(r => memberId != null && string.Equals((string?)r["MemberID"], memberId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The user's own eligibility record (MemberID).
        /// </summary>
        public static JObject? Record(StandIn standIn, JObject user) => FindRecord(standIn, (string?)user["MemberID"]);

        private static JObject Summary(JObject? record, IEnumerable<JObject>? family)
        {
            return new JObject
            {
                ["ProfileType"] = record?["Relation"], ["Name"] = record?["FullName"], ["FirstName"] = record?["FirstName"], ["LastName"] = record?["LastName"],
                ["Group"] = record?["GroupName"], ["MemberID"] = record?["MemberID"], ["IsDependent"] = ((bool?)record?["IsDependent"] ?? false).ToString(),
                ["Coverages"] = string.Join(", ", (record?["Coverages"] as JArray ?? new JArray()).Select(c => (string?)c["CoverageName"])),
                ["EffectiveDate"] = record?["OrigEffDte"], ["TermDate"] = record?["ToDt"],
                ["Dependents"] = new JArray((family ?? Enumerable.Empty<JObject>()).Select(r => Summary(r, null))),
            };
        }

        private static JObject Contact(StandIn standIn, JObject user)
        {
            var record = Record(standIn, user);
            var contact = (JObject)(user["Contact"]?.DeepClone() ?? new JObject());
            contact["EmailAddress"] = user["EmailAddress"];
            contact["MobileNumber"] = user["MobileNumber"];
            contact["Address1"] = record?["Address"];
            contact["Address2"] = record?["Addr2"];
            contact["City"] = record?["City"];
            contact["State"] = record?["State"];
            contact["ZipCode"] = record?["Zip"];
            return contact;
        }
    }
}
