// Stand-in for the portal server: starts the minimal API, loads the sample data and maps the /API routes of every area.
using ElviniaServer;
using ElviniaServer.Areas;
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(args);

// HTTPS certificate from PEM files (ELVINIA_CERT, ELVINIA_KEY), handed to Kestrel as its default certificate.
var certFile = Environment.GetEnvironmentVariable("ELVINIA_CERT");
if (!string.IsNullOrEmpty(certFile))
{
    builder.Configuration["Kestrel:Certificates:Default:Path"] = certFile;
    var keyFile = Environment.GetEnvironmentVariable("ELVINIA_KEY");
    if (!string.IsNullOrEmpty(keyFile))
    {
        builder.Configuration["Kestrel:Certificates:Default:KeyPath"] = keyFile;
    }
}

builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

var standIn = StandIn.FromEnvironment();
builder.Services.AddSingleton(standIn);

var app = builder.Build();

// One line per request in the log: verb, path, query and status.
app.Use(async (http, next) =>
{
    await next(http);
    Console.WriteLine($"[elvinia] {http.Request.Method} {http.Request.Path}{http.Request.QueryString} -> {http.Response.StatusCode}");
});

// Public routes answer anyone; private routes need the X-PS-Session header (or the sid/skey cookies) of a live session.
var publicApi = app.MapGroup("/API");
var privateApi = app.MapGroup("/API").AddEndpointFilter(async (context, next) =>
{
    var session = standIn.Sessions.Find(context.HttpContext);
    if (session == null)
    {
        return Api.Error(StatusCodes.Status401Unauthorized, "Unauthorized", "A live session is required (X-PS-Session header).");
    }
    context.HttpContext.Items[Session.ItemKey] = session;
    return await next(context);
});

SitesArea.Map(publicApi, privateApi, standIn);
MobileConfigArea.Map(publicApi, privateApi, standIn);
SessionArea.Map(publicApi, privateApi, standIn);
ProgramArea.Map(publicApi, privateApi, standIn);
EligibilityArea.Map(publicApi, privateApi, standIn);
MessagingArea.Map(publicApi, privateApi, standIn);
ProfileArea.Map(publicApi, privateApi, standIn);
MemberArea.Map(publicApi, privateApi, standIn);
MemberArea.MapFiles(app);
ProviderDirectoryArea.Map(publicApi, privateApi, standIn);
PortalArea.Map(app, standIn);

// The stand-in's own settings (ELVINIA_MOBILEX, ELVINIA_LOGIN, ELVINIA_MESSAGING, ELVINIA_EXR, an app service's setting), changed for the rest of the
// run; the tests switch the web-page interface on and off with it. Answers the settings now in force, in the same query form.
app.MapPost("/StandIn/Settings", (string? mobilex, string? login, string? profiles, string? messaging, string? exr, string? service, string? setting, string? value) =>
{
    lock (standIn.Sync)
    {
        // service=ProfileV2&setting=NAME&value=V sets an app service's setting (an empty value removes it).
        if (((JArray)standIn.Data["appservices"]).FirstOrDefault(s => (string?)s["ServiceType"] == service)?["Service"]?["Settings"] is JArray settings && setting != null)
        {
            settings.Where(s => (string?)s["Name"] == setting).ToList().ForEach(s => s.Remove());
            if (!string.IsNullOrEmpty(value))
            {
                settings.Add(new JObject { ["Name"] = setting, ["Value"] = value });
            }
        }
        standIn.MobileXOff = mobilex == null ? standIn.MobileXOff : mobilex == "off";
        standIn.WebSignIn = login == null ? standIn.WebSignIn : login == "web";
        standIn.ProfileSetting = profiles == null ? standIn.ProfileSetting : StandIn.ProfileSettingFor(profiles);
        standIn.MessagingV2 = messaging == null ? standIn.MessagingV2 : messaging == "v2";
        standIn.ExrProcessOff = exr == null ? standIn.ExrProcessOff : exr == "off";
        return Results.Text($"mobilex={(standIn.MobileXOff ? "off" : "on")}&login={(standIn.WebSignIn ? "web" : "password")}"
            + $"&messaging={(standIn.MessagingV2 ? "v2" : "v3")}&exr={(standIn.ExrProcessOff ? "off" : "on")}");
    }
});

app.Run();
