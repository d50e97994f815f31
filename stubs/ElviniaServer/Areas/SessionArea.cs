// Stand-in for the portal server: the SessionV1 routes (sign-in with password and two-factor code, sending codes, two-factor setup, sign-out, login tokens) checked against data/users.json.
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
            // Two-factor setup of the session's user: TOTP answers a new key and a QR image URL; SMS
            // and EMAIL send a code (printed like the login codes). VerifyTwoFactor checks the code.
            privateApi.MapPost("/SessionV1/JSON/SetTwoFactorConfig", async (HttpContext http) =>
            {
                var body = await Api.ReadBody(http.Request);
                lock (standIn.Sync)
                {
                    return Api.CheckSite(http.Request, standIn) ?? Api.Json(Configure(http, standIn, body));
                }
            });

            privateApi.MapPost("/SessionV1/JSON/VerifyTwoFactor", async (HttpContext http) =>
            {
                var body = await Api.ReadBody(http.Request);
                lock (standIn.Sync)
                {
                    return Api.CheckSite(http.Request, standIn) ?? Api.Json(Verify(http, standIn, body));
                }
            });

            // The QR image of a TOTP setup in progress (the image view loads it without a session).
            publicApi.MapGet("/SessionV1/JSON/TwoFactorQr/{key}", (string key) =>
            {
                var setup = setups.Values.FirstOrDefault(s => s.Type == TwoFactorType.TOTP && s.Secret == key);
                return setup.UserName == null ? Results.NotFound()
                    : Results.Bytes(Api.BlockImage($"otpauth://totp/Elvinia:{setup.UserName}?secret={key}&issuer=Elvinia", "otpauth"), "image/png");
            });
        }

        /// <summary>
        /// Setups waiting for their verification, per user: the channel, its address and the key
        /// (TOTP) or the sent code (SMS, EMAIL).
        /// </summary>
        private static readonly Dictionary<string, (string UserName, TwoFactorType Type, string? Channel, string Secret, DateTime Expires)> setups
            = new Dictionary<string, (string, TwoFactorType, string?, string, DateTime)>(StringComparer.OrdinalIgnoreCase);

        private static JObject Answer(bool success, string message, string? key = null, string? imageUrl = null)
        {
            return new JObject { ["Success"] = success, ["Message"] = message, ["TwoFactorKey"] = key, ["ImageUrl"] = imageUrl };
        }

        private static JObject Configure(HttpContext http, StandIn standIn, JObject? body)
        {
            var user = Api.User(http, standIn)!;
            var userName = (string)user["UserName"]!;
            if (!TryType(Api.Text(body, "twoFactorType"), out var type) || type == TwoFactorType.FIXED)
            {
                return Answer(false, "Choose a verification method: TOTP, SMS or EMAIL.");
            }
            var expires = DateTime.UtcNow.AddMinutes(standIn.Rule("CodeMinutes", 10));
            if (type == TwoFactorType.TOTP)
            {
                var key = Base32(System.Security.Cryptography.RandomNumberGenerator.GetBytes(10));
                setups[userName] = (userName, type, null, key, expires);
                Console.Error.WriteLine($"[elvinia] two-factor TOTP key for {userName}: {key} (code now {Totp(key, 0)})");
                return Answer(true, "Scan the QR code or type the key into your authenticator app.", key,
                    Api.Absolute(http.Request, $"/API/SessionV1/JSON/TwoFactorQr/{key}"));
            }
            var channel = type == TwoFactorType.EMAIL ? (string?)user["EmailAddress"] : new string((Api.Text(body, "phoneNumber") ?? "").Where(char.IsDigit).ToArray());
            if (type == TwoFactorType.SMS && channel!.Length != 10)
            {
                return Answer(false, "Enter a 10-digit mobile phone number.");
            }
            if (string.IsNullOrEmpty(channel))
            {
                return Answer(false, "There is no e-mail address on your profile.");
            }
            var code = System.Security.Cryptography.RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
            setups[userName] = (userName, type, channel, code, expires);
            Console.Error.WriteLine($"[elvinia] two-factor code for {userName} via {type}: {code}");
            return Answer(true, $"A verification code was sent to {Mask(type, channel)}.");
        }

        private static JObject Verify(HttpContext http, StandIn standIn, JObject? body)
        {
            var user = Api.User(http, standIn)!;
            var userName = (string)user["UserName"]!;
            var code = Api.Text(body, "twoFactorVerifyCode")?.Trim();
            if (!setups.TryGetValue(userName, out var setup) || setup.Expires < DateTime.UtcNow
                || !TryType(Api.Text(body, "twoFactorType"), out var type) || type != setup.Type)
            {
                return Answer(false, "Start the setup of this verification method first.");
            }
            var right = type == TwoFactorType.TOTP
                ? Api.Text(body, "twoFactorVerifyKey") == setup.Secret && TotpIsRight(setup.Secret, code)
                : code == setup.Secret;
            if (!right)
            {
                return Answer(false, "The verification code is not valid.");
            }
            setups.Remove(userName);
            var factors = user["TwoFactor"] as JArray ?? new JArray();
            factors.Where(f => (string?)f["Type"] == type.ToString()).ToList().ForEach(f => f.Remove());
            factors.Add(new JObject { ["Type"] = type.ToString(), ["Channel"] = setup.Channel, ["Key"] = type == TwoFactorType.TOTP ? setup.Secret : null });
            user["TwoFactor"] = factors;
            user["PromptForSetup"] = false;
            Console.WriteLine($"[elvinia] {userName} set up two-factor {type}");
            return Answer(true, "Two-step verification is on.");
        }

        private static string Base32(byte[] bytes)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            var text = new System.Text.StringBuilder();
            for (var bit = 0; bit < bytes.Length * 8; bit += 5)
            {
                var value = 0;
                for (var k = 0; k < 5; k++)
                {
                    var i = bit + k;
                    value = value << 1 | (i < bytes.Length * 8 ? bytes[i / 8] >> (7 - i % 8) & 1 : 0);
                }
                text.Append(alphabet[value]);
            }
            return text.ToString();
        }

        /// <summary>
        /// The RFC 6238 code (30-second steps, HMAC-SHA1, 6 digits) of a base32 key, offset steps from now.
        /// </summary>
        private static string Totp(string key, int offset)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            var bits = string.Concat(key.Select(c => Convert.ToString(alphabet.IndexOf(c), 2).PadLeft(5, '0')));
            var secret = Enumerable.Range(0, bits.Length / 8).Select(i => Convert.ToByte(bits.Substring(i * 8, 8), 2)).ToArray();
            var counter = new byte[8];
            System.Buffers.Binary.BinaryPrimitives.WriteInt64BigEndian(counter, DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30 + offset);
            var hash = System.Security.Cryptography.HMACSHA1.HashData(secret, counter);
            var at = hash[^1] & 0x0F;
            var number = (hash[at] & 0x7F) << 24 | hash[at + 1] << 16 | hash[at + 2] << 8 | hash[at + 3];
            return (number % 1_000_000).ToString("D6");
        }

        private static bool TotpIsRight(string key, string? code)
        {
            return code != null && new[] { -1, 0, 1 }.Any(offset => Totp(key, offset) == code);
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
            var promptForSetup = factors.Count == 0 && (bool?)user["PromptForSetup"] == true;
            var cookie = new CookieOptions { Path = "/", HttpOnly = true, Secure = http.Request.IsHttps };
            http.Response.Cookies.Append("sid", session.SessionId.ToString("D"), cookie);
            http.Response.Cookies.Append("skey", session.SessionKey, cookie);
            Console.WriteLine($"[elvinia] {session.UserName} signed in, session {session.SessionId:D}");
            return Api.Json(new JObject
            {
                ["Success"] = true,
                ["TwoFactorNeeded"] = false,
                ["PromptForSetup"] = promptForSetup,
                ["SessionID"] = session.SessionId.ToString("D"),
                ["SessionKey"] = session.SessionKey,
                ["UserId"] = session.UserId.ToString("D"),
                // A user who must set up two-factor is offered the channels to choose from.
                ["TwoFactorTypes"] = !promptForSetup ? new JArray() : new JArray(
                    Configuration(new JObject { ["Type"] = "TOTP" }),
                    Configuration(new JObject { ["Type"] = "SMS", ["Channel"] = user["MobileNumber"] }),
                    Configuration(new JObject { ["Type"] = "EMAIL", ["Channel"] = user["EmailAddress"] })),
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
            if ((string?)factor["Key"] is string key)
            {
                return TotpIsRight(key, code?.Trim());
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
