// Stand-in for the portal server: the portal's web pages that the app's web views open (service pages, the sign-in page that sets the sid/skey cookies, login steps, the RedirectV3 frame), as simple HTML.
using System.Net;
using Newtonsoft.Json.Linq;

namespace ElviniaServer.Areas
{
    public static class PortalArea
    {
        public static void Map(WebApplication app, StandIn standIn)
        {
            IResult Page(string title, string body) => Results.Content(
                $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{Html(title)}</title></head>"
                + $"<body><h1>{Html(title)}</h1>{body}<p><a href=\"/Home\">Home</a> | <a href=\"/Messaging\">Messages</a> | <a href=\"/Profile\">Profile</a> | <a href=\"/Logout\">Sign out</a></p></body></html>",
                "text/html; charset=utf-8");
            // A private page: without a live session (the sid/skey cookies) it sends the browser to the sign-in page.
            void Private(string path, Func<HttpContext, JObject, IResult> content) => app.MapGet(path, (HttpContext http) =>
            {
                lock (standIn.Sync)
                {
                    var session = standIn.Sessions.Find(http);
                    var user = session == null ? null : standIn.FindUser(session.UserId);
                    return user == null ? Results.Redirect("/Login?returnUrl=" + Uri.EscapeDataString(http.Request.Path + http.Request.QueryString)) : content(http, user);
                }
            });

            foreach (var path in new[] { "/Login", "/Login/Mobile3" })
            {
                app.MapGet(path, (string? returnUrl, string? error) => SignInPage(returnUrl, error));
                app.MapPost(path, async (HttpContext http) =>
                {
                    var form = await http.Request.ReadFormAsync();
                    var (userName, returnUrl) = (form["username"].ToString(), form["returnUrl"].ToString());
                    lock (standIn.Sync)
                    {
                        var user = standIn.FindUser(userName);
                        if (standIn.Sessions.LockedUntil(userName) != null || user == null || (string?)user["Password"] != form["password"].ToString())
                        {
                            standIn.Sessions.RecordFailure(userName);
                            return SignInPage(returnUrl, "The username or password is incorrect.");
                        }
                        standIn.Sessions.ClearFailures(userName);
                        var session = standIn.Sessions.Create(user);
                        var cookie = new CookieOptions { Path = "/", HttpOnly = true, Secure = http.Request.IsHttps };
                        http.Response.Cookies.Append("sid", session.SessionId.ToString("D"), cookie);
                        http.Response.Cookies.Append("skey", session.SessionKey, cookie);
                        Console.WriteLine($"[elvinia] {session.UserName} signed in on the web page, session {session.SessionId:D}");
                        return Results.Redirect(returnUrl.StartsWith('/') ? returnUrl : "/Home");
                    }
                });
            }

            app.MapGet("/Logout", (HttpContext http) =>
            {
                if (standIn.Sessions.Find(http) is Session session)
                {
                    standIn.Sessions.End(session.SessionId);
                }
                http.Response.Cookies.Delete("sid");
                http.Response.Cookies.Delete("skey");
                return Results.Content("<!DOCTYPE html><html><body><h1>Signed out</h1><p><a href=\"/Login\">Sign in again</a></p></body></html>", "text/html; charset=utf-8");
            });

            app.MapGet("/Account/Forgot", () => Page("Forgot username or password", "<p>Call Member Services at 1-800-555-0142 to reset your password.</p><p><a href=\"/Login\">Back to sign-in</a></p>"));
            app.MapGet("/Account/Signup", () => Page("Register", "<p>Registration is closed in this portal; ask Member Services for an account.</p><p><a href=\"/Login\">Sign in</a></p>"));
            app.MapGet("/Splash", () => Page("Welcome", "<p>Welcome to the Elvinia Health Plan member portal.</p><p><a href=\"/Login\">Sign in</a></p>"));

            Private("/Home", (http, user) => Page($"Welcome, {user["FirstName"]}", "<h2>Your family</h2><ul>"
                + string.Concat(EligibilityArea.Family(standIn, user).Select(r => $"<li>{Html(r["FullName"])} ({Html(r["Relation"])}), {Html(r["MemberID"])}, {Html(r["BnftPlan"])}</li>")) + "</ul>"));

            Private("/Messaging", (http, user) => Page("Secure messages", "<ul>" + string.Concat(((JArray)standIn.Data["messaging"]).Where(t => (string?)t["Owner"] == (string?)user["UserName"])
                .Select(t => $"<li>{Html(t["Folder"])}: {Html(t["Subject"])} ({Html(t["Status"])}{((bool?)t["IsRead"] == true ? "" : ", unread")})</li>")) + "</ul>"));

            Private("/Profile", (http, user) => Page("My profile", $"<p>{Html(user["FirstName"])} {Html(user["LastName"])}<br>Username: {Html(user["UserName"])}<br>E-mail: {Html(user["EmailAddress"])}<br>Mobile: {Html(user["MobileNumber"])}</p>"));

            // Steps after sign-in (us = the user's status at sign-in): a user whose status is not 1 (active) accepts
            // the terms of use first; with no step pending, or once accepted, the page goes on to Home.
            Private("/publicservice/loginv1/loginsteps.aspx", (http, user) => (int?)user["Status"] == 1 ? Results.Redirect("/Home")
                : Page("Terms of use", $"<p>Status {Html(http.Request.Query["us"].ToString())}: {Html(user["FirstName"])}, please accept the member terms of use to go on.</p>"
                    + "<form method=\"post\"><button type=\"submit\">Accept</button></form>"));
            app.MapPost("/publicservice/loginv1/loginsteps.aspx", (HttpContext http) =>
            {
                lock (standIn.Sync)
                {
                    var session = standIn.Sessions.Find(http);
                    if (session == null || standIn.FindUser(session.UserId) is not JObject user)
                    {
                        return Results.Redirect("/Login");
                    }
                    user["Status"] = 1;
                    Console.WriteLine($"[elvinia] {user["UserName"]} accepted the terms of use");
                    return Results.Redirect("/Home");
                }
            });

            // The frame of a service named by serviceid: the service's own page inside an iframe. A system service's
            // frame needs a session; a public service's (Forgot, Signup) does not.
            app.MapGet("/SubscriptionService/RedirectV3/Frame.aspx", (HttpContext http) =>
            {
                lock (standIn.Sync)
                {
                    var serviceId = http.Request.Query["serviceid"].ToString();
                    var (group, service) = new[] { "PublicServices", "SystemServices" }.SelectMany(g => ((JObject)standIn.Site[g]!).Properties().Select(p => (g, p.Value)))
                        .FirstOrDefault(s => string.Equals((string?)s.Value["ServiceId"], serviceId, StringComparison.OrdinalIgnoreCase));
                    if (group != "PublicServices" && standIn.Sessions.Find(http) == null)
                    {
                        return Results.Redirect("/Login?returnUrl=" + Uri.EscapeDataString(http.Request.Path + http.Request.QueryString));
                    }
                    return service == null ? Page("Service not found", $"<p>No service {Html(serviceId)}.</p>")
                        : Page((string)service["ServiceName"]!, $"<iframe src=\"{Html(service["Url"])}\" style=\"width:100%;height:80vh;border:0\"></iframe><p><a href=\"{Html(service["Url"])}\">Open {Html(service["ServiceName"])}</a></p>");
                }
            });

            IResult SignInPage(string? returnUrl, string? error) => Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Sign in</title></head><body><h1>Sign in</h1>"
                + (error == null ? "" : $"<p class=\"error\">{Html(error)}</p>")
                + $"<form method=\"post\"><input type=\"hidden\" name=\"returnUrl\" value=\"{Html(returnUrl)}\"><label>Username <input name=\"username\"></label>"
                + "<label>Password <input name=\"password\" type=\"password\"></label><button type=\"submit\">Sign in</button></form>"
                + "<p><a href=\"/Account/Forgot\">Forgot username or password</a> | <a href=\"/Account/Signup\">Register</a></p></body></html>", "text/html; charset=utf-8");
        }

        private static string Html(object? value) => WebUtility.HtmlEncode(value?.ToString() ?? "");
    }
}
