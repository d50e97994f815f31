// Stand-in for the portal server: live sign-in sessions, failed-attempt locks, pending two-factor codes and login tokens, all in memory.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace ElviniaServer
{
    /// <summary>
    /// Two-factor channel numbers as the app's TwoFactorType enum has them.
    /// </summary>
    public enum TwoFactorType
    {
        NONE = 0,
        TOTP = 1,
        SMS = 2,
        EMAIL = 3,
        FIXED = 4
    }

    public sealed class Session
    {
        public const string ItemKey = "elvinia.session";

        public Guid SessionId { get; init; }

        public string SessionKey { get; init; } = "";

        public Guid UserId { get; init; }

        public string UserName { get; init; } = "";

        public DateTime LastSeen { get; set; }

        public static Session Of(HttpContext http)
        {
            return (Session)http.Items[ItemKey]!;
        }
    }

    /// <summary>
    /// A sign-in that passed the password and waits for a two-factor code.
    /// </summary>
    public sealed class PendingSignIn
    {
        public string UserName { get; init; } = "";

        public string SavedDataId { get; init; } = "";

        public DateTime Expires { get; set; }

        public Dictionary<TwoFactorType, (string Code, DateTime Expires)> Codes { get; } = new Dictionary<TwoFactorType, (string, DateTime)>();
    }

    public sealed class SessionStore
    {
        private readonly StandIn standIn;
        private readonly ConcurrentDictionary<Guid, Session> sessions = new ConcurrentDictionary<Guid, Session>();
        private readonly ConcurrentDictionary<string, PendingSignIn> pending = new ConcurrentDictionary<string, PendingSignIn>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, (int Failures, DateTime? LockedUntil)> attempts = new ConcurrentDictionary<string, (int, DateTime?)>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, (Guid SessionId, DateTime Expires)> loginTokens = new ConcurrentDictionary<string, (Guid, DateTime)>();

        public SessionStore(StandIn standIn)
        {
            this.standIn = standIn;
        }

        public Session Create(JObject user)
        {
            var session = new Session
            {
                SessionId = Guid.NewGuid(),
                SessionKey = RandomHex(16),
                UserId = (Guid)user["UserID"]!,
                UserName = (string)user["UserName"]!,
                LastSeen = DateTime.UtcNow,
            };
            sessions[session.SessionId] = session;
            return session;
        }

        /// <summary>
        /// The live session named by the X-PS-Session header ("D" format id), or by the cookies sid
        /// and skey that the web views carry. A session idle longer than SessionIdleMinutes ends.
        /// </summary>
        public Session? Find(HttpContext http)
        {
            Session? session = null;
            var header = http.Request.Headers["X-PS-Session"].ToString();
            if (Guid.TryParse(header, out var headerId))
            {
                sessions.TryGetValue(headerId, out session);
            }
            else if (Guid.TryParse(http.Request.Cookies["sid"], out var cookieId)
                && sessions.TryGetValue(cookieId, out var cookieSession)
                && cookieSession.SessionKey == http.Request.Cookies["skey"])
            {
                session = cookieSession;
            }
            if (session == null)
            {
                return null;
            }
            var idle = TimeSpan.FromMinutes(standIn.Rule("SessionIdleMinutes", 60));
            if (DateTime.UtcNow - session.LastSeen > idle)
            {
                End(session.SessionId);
                return null;
            }
            session.LastSeen = DateTime.UtcNow;
            return session;
        }

        public bool End(Guid sessionId)
        {
            foreach (var token in loginTokens.Where(t => t.Value.SessionId == sessionId).ToList())
            {
                loginTokens.TryRemove(token.Key, out _);
            }
            return sessions.TryRemove(sessionId, out _);
        }

        /// <summary>
        /// When the user is locked out by failed attempts, the time the lock ends.
        /// </summary>
        public DateTime? LockedUntil(string userName)
        {
            if (attempts.TryGetValue(userName, out var state) && state.LockedUntil > DateTime.UtcNow)
            {
                return state.LockedUntil;
            }
            return null;
        }

        public void RecordFailure(string userName)
        {
            var max = standIn.Rule("MaxFailedAttempts", 5);
            var lockMinutes = standIn.Rule("LockMinutes", 15);
            attempts.AddOrUpdate(userName, _ => (1, max <= 1 ? DateTime.UtcNow.AddMinutes(lockMinutes) : null), (_, state) =>
            {
                var failures = (state.LockedUntil != null && state.LockedUntil <= DateTime.UtcNow ? 0 : state.Failures) + 1;
                return (failures, failures >= max ? DateTime.UtcNow.AddMinutes(lockMinutes) : null);
            });
        }

        public void ClearFailures(string userName)
        {
            attempts.TryRemove(userName, out _);
        }

        /// <summary>
        /// Starts (or restarts) the code step of a sign-in that passed its password.
        /// </summary>
        public PendingSignIn BeginTwoFactor(string userName)
        {
            var signIn = new PendingSignIn
            {
                UserName = userName,
                SavedDataId = Guid.NewGuid().ToString("N"),
                Expires = DateTime.UtcNow.AddMinutes(standIn.Rule("CodeMinutes", 10)),
            };
            pending[userName] = signIn;
            return signIn;
        }

        /// <summary>
        /// The sign-in waiting for a code, found by SavedDataId or else by user name.
        /// </summary>
        public PendingSignIn? FindPending(string? savedDataId, string? userName)
        {
            var signIn = !string.IsNullOrEmpty(savedDataId)
                ? pending.Values.FirstOrDefault(p => p.SavedDataId == savedDataId)
                : userName != null && pending.TryGetValue(userName, out var byName) ? byName : null;
            if (signIn == null || signIn.Expires < DateTime.UtcNow)
            {
                return null;
            }
            if (userName != null && !string.Equals(signIn.UserName, userName, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return signIn;
        }

        /// <summary>
        /// A fresh random 6-digit code for the channel; it replaces any earlier code of that channel.
        /// </summary>
        public string NewCode(PendingSignIn signIn, TwoFactorType type)
        {
            var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
            var expires = DateTime.UtcNow.AddMinutes(standIn.Rule("CodeMinutes", 10));
            signIn.Codes[type] = (code, expires);
            signIn.Expires = expires;
            return code;
        }

        /// <summary>
        /// Checks a sent code; a right one is used up, and with it the pending sign-in.
        /// </summary>
        public bool TakeCode(string userName, TwoFactorType type, string? code)
        {
            var signIn = FindPending(null, userName);
            if (signIn == null || code == null || !signIn.Codes.TryGetValue(type, out var sent))
            {
                return false;
            }
            if (sent.Expires < DateTime.UtcNow || sent.Code != code.Trim())
            {
                return false;
            }
            pending.TryRemove(userName, out _);
            return true;
        }

        public void EndTwoFactor(string userName)
        {
            pending.TryRemove(userName, out _);
        }

        public (string Token, DateTime Expiration) CreateLoginToken(Session session)
        {
            var token = RandomHex(24);
            var expiration = DateTime.UtcNow.AddMinutes(standIn.Rule("LoginTokenMinutes", 5));
            loginTokens[token] = (session.SessionId, expiration);
            return (token, expiration);
        }

        /// <summary>
        /// The session a login token was made for; a token can be used once, before it expires.
        /// </summary>
        public Session? RedeemLoginToken(string token)
        {
            if (loginTokens.TryRemove(token, out var entry) && entry.Expires > DateTime.UtcNow
                && sessions.TryGetValue(entry.SessionId, out var session))
            {
                return session;
            }
            return null;
        }

        private static string RandomHex(int bytes)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes));
        }
    }
}
