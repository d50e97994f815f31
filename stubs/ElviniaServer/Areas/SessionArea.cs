// Stand-in for the portal server: the SessionV1 routes (sign-in with password and two-factor code, sending codes, sign-out, login tokens) checked against data/users.json.
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class SessionArea
    {
        public static void Map(RouteGroupBuilder publicApi, RouteGroupBuilder privateApi, StandIn standIn)
        {
            publicApi.MapPost("/SessionV1/JSON/Login", async (HttpContext http) =>
            {
                var body = await Api.ReadBody(http.Request);
                lock (standIn.Sync)
                {
                    if (Api.CheckSite(http.Request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    if (body == null)
                    {
                        return Api.Error(StatusCodes.Status400BadRequest, "BadRequest", "The sign-in request has no body.");
                    }
                    return Login(http, standIn, body);
                }
            });

            publicApi.MapPost("/SessionV1/JSON/SendCode", async (HttpContext http) =>
            {
                var body = await Api.ReadBody(http.Request);
                lock (standIn.Sync)
                {
                    if (Api.CheckSite(http.Request, standIn) is IResult wrongSite)
                    {
                        return wrongSite;
                    }
                    return SendCode(standIn, body);
                }
            });

            // A private route: without a live session the filter answers 401; the session ends and is refused afterwards.
            privateApi.MapPost("/SessionV1/JSON/Logout", (HttpContext http) =>
            {
                var session = Session.Of(http);
                standIn.Sessions.End(session.SessionId);
                Console.WriteLine($"[elvinia] session of {session.UserName} ended");
                http.Response.Cookies.Delete("sid");
                http.Response.Cookies.Delete("skey");
                return Results.Ok();
            });

            privateApi.MapGet("/SessionV1/JSON/LoginToken", (HttpContext http) =>
            {
                var (token, expiration) = standIn.Sessions.CreateLoginToken(Session.Of(http));
                return Api.Json(new JObject { ["Token"] = token, ["Expiration"] = expiration });
            });
        }

        private static IResult Login(HttpContext http, StandIn standIn, JObject body)
        {
            var userName = Api.Text(body, "username") ?? "";
            var password = Api.Text(body, "password");
            var typeText = Api.Text(body, "twoFactorType");
            var code = Api.Text(body, "twoFactorCode");

            var lockedUntil = standIn.Sessions.LockedUntil(userName);
            if (lockedUntil != null)
            {
                return Api.Json(new JObject
                {
                    ["Success"] = false,
                    ["ErrorMessage"] = "Too many failed attempts; the account is locked for now.",
                    ["LockedUntil"] = lockedUntil.Value.ToString("o"),
                });
            }

            var user = standIn.FindUser(userName);
            if (user == null || (string?)user["Password"] != password)
            {
                standIn.Sessions.RecordFailure(userName);
                return Api.Json(FailureBody("The username or password is incorrect."));
            }

            var factors = (user["TwoFactor"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (factors.Count > 0)
            {
                if (string.IsNullOrEmpty(typeText))
                {
                    var signIn = standIn.Sessions.BeginTwoFactor((string)user["UserName"]!);
                    var needed = FailureBody(null);
                    needed["TwoFactorNeeded"] = true;
                    needed["SavedDataId"] = signIn.SavedDataId;
                    needed["TwoFactorTypes"] = new JArray(factors.Select(Configuration));
                    return Api.Json(needed);
                }
                if (!TryType(typeText, out var type) || FindFactor(factors, type) is not JObject factor
                    || !CodeIsRight(standIn, user, factor, type, code))
                {
                    standIn.Sessions.RecordFailure(userName);
                    var wrong = FailureBody("The verification code is not valid.");
                    wrong["TwoFactorNeeded"] = true;
                    wrong["TwoFactorTypes"] = new JArray(factors.Select(Configuration));
                    return Api.Json(wrong);
                }
            }

            standIn.Sessions.ClearFailures(userName);
            standIn.Sessions.EndTwoFactor(userName);
            var session = standIn.Sessions.Create(user);
            var cookie = new CookieOptions { Path = "/", HttpOnly = true, Secure = http.Request.IsHttps };
            http.Response.Cookies.Append("sid", session.SessionId.ToString("D"), cookie);
            http.Response.Cookies.Append("skey", session.SessionKey, cookie);
            Console.WriteLine($"[elvinia] {session.UserName} signed in, session {session.SessionId:D}");
            return Api.Json(new JObject
            {
                ["Success"] = true,
                ["TwoFactorNeeded"] = false,
                ["PromptForSetup"] = false,
                ["SessionID"] = session.SessionId.ToString("D"),
                ["SessionKey"] = session.SessionKey,
                ["UserId"] = session.UserId.ToString("D"),
                ["TwoFactorTypes"] = new JArray(),
            });
        }

        private static JObject FailureBody(string? message)
        {
            return new JObject
            {
                ["Success"] = false,
                ["ErrorMessage"] = message,
                ["TwoFactorNeeded"] = false,
                ["PromptForSetup"] = false,
                ["TwoFactorTypes"] = new JArray(),
            };
        }

        /// <summary>
        /// SMS and EMAIL codes are the last one SendCode made for the sign-in; FIXED and TOTP channels
        /// carry their code in the user's data.
        /// </summary>
        private static bool CodeIsRight(StandIn standIn, JObject user, JObject factor, TwoFactorType type, string? code)
        {
            if (SendCodeRequired(type))
            {
                return standIn.Sessions.TakeCode((string)user["UserName"]!, type, code);
            }
            var stored = (string?)factor["Code"];
            return stored != null && code != null && stored == code.Trim();
        }

        private static IResult SendCode(StandIn standIn, JObject? body)
        {
            var userName = Api.Text(body, "username");
            var savedDataId = Api.Text(body, "savedDataId");
            if (!TryType(Api.Text(body, "twoFactorType"), out var type) || !SendCodeRequired(type))
            {
                return Api.Error(StatusCodes.Status400BadRequest, "BadRequest", "The two-factor type does not take a sent code.");
            }
            var signIn = standIn.Sessions.FindPending(savedDataId, userName);
            if (signIn == null)
            {
                return Api.Error(StatusCodes.Status400BadRequest, "BadRequest", "No sign-in is waiting for a code.");
            }
            var user = standIn.FindUser(signIn.UserName)!;
            var factors = (user["TwoFactor"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            if (FindFactor(factors, type) == null)
            {
                return Api.Error(StatusCodes.Status400BadRequest, "BadRequest", $"{type} is not set up for this user.");
            }
            var code = standIn.Sessions.NewCode(signIn, type);
            // The code goes to standard error, which run.sh shows to the user and keeps in the log.
            Console.Error.WriteLine($"[elvinia] two-factor code for {signIn.UserName} via {type}: {code}");
            return Results.Ok();
        }

        private static JObject Configuration(JObject factor)
        {
            TryType((string?)factor["Type"], out var type);
            return new JObject
            {
                ["MaskedChannel"] = Mask(type, (string?)factor["Channel"]),
                ["SendCodeRequired"] = SendCodeRequired(type),
                ["Type"] = (int)type,
            };
        }

        private static JObject? FindFactor(IEnumerable<JObject> factors, TwoFactorType type)
        {
            return factors.FirstOrDefault(f => TryType((string?)f["Type"], out var t) && t == type);
        }

        private static bool SendCodeRequired(TwoFactorType type)
        {
            return type == TwoFactorType.SMS || type == TwoFactorType.EMAIL;
        }

        /// <summary>
        /// A type given by name ("SMS") or number ("2"); NONE and unknown values do not count.
        /// </summary>
        private static bool TryType(string? text, out TwoFactorType type)
        {
            return Enum.TryParse(text, true, out type) && Enum.IsDefined(type) && type != TwoFactorType.NONE;
        }

        /// <summary>
        /// A phone shows its last four digits, an e-mail its first letter and domain.
        /// </summary>
        private static string? Mask(TwoFactorType type, string? channel)
        {
            if (string.IsNullOrEmpty(channel))
            {
                return channel;
            }
            if (type == TwoFactorType.EMAIL && channel.IndexOf('@') is int at && at > 0)
            {
                return channel[0] + new string('*', Math.Max(at - 1, 3)) + channel[at..];
            }
            if (type == TwoFactorType.SMS)
            {
                var digits = new string(channel.Where(char.IsDigit).ToArray());
                return "(***) ***-" + (digits.Length >= 4 ? digits[^4..] : digits);
            }
            return channel;
        }
    }
}
