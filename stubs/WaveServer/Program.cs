// Stand-in for a WAVE video server (not part of the product): HTTPS on localhost, serving each
// endpoint that the WaveVMSApi clients and the plug-in call. Its data (version, user and
// password, cameras, events, rules, presets, recorded periods, ...) comes from the JSON file named
// on its command line; it keeps what it is sent (sessions, layouts, presets, recording flags and
// status, created events, PTZ commands) and answers later reads from that.
// Usage: WaveServer <data.json> [port]   (certificate: stubs/certs/localhost.pfx, from stubs/setup.sh)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

// Parses the JSON data file named by the first argument, then serves HTTPS on localhost at the
// port given second (7001 by default), using the certificate path given third or the default one.
// A middleware first adds a Server header carrying the data's version. Requests outside a short
// list of open paths get a 401 unless they bring a bearer token issued by the login route or Basic
// credentials equal to the file's user and password; requests that pass are logged to the console.
// Every route reads and changes one WaveState that wraps the parsed tree, so layouts, recording
// flags, presets and created events show up in later replies. Events without a timestamp and all
// recorded periods are placed by their offsetSec, counted from the moment the process started.
// createEvent only accepts an auth key built on a nonce that getNonce has handed out before.
var data = JsonNode.Parse(File.ReadAllText(args[0]))!.AsObject();
int port = args.Length > 1 ? int.Parse(args[1]) : 7001;
string pfx = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "../../../../certs/localhost.pfx");
var server = new WaveState(data);

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(port, o => o.UseHttps(pfx, "")));
var app = builder.Build();

app.Use(async (ctx, next) =>
{
    ctx.Response.Headers["Server"] = "WAVE/" + server.Version + " (stand-in)";
    string path = ctx.Request.Path.Value!.TrimEnd('/');
    bool open = path == "" || path.EndsWith("/login/sessions") || path == "/api/getNonce" || path == "/api/ping" || path == "/api/getTime" || path == "/api/createEvent";
    if (!open && !server.Authorized(ctx.Request.Headers.Authorization.ToString()))
    {
        ctx.Response.StatusCode = 401;
        await ctx.Response.WriteAsJsonAsync(new { error = 401, errorString = "Unauthorized" });
        return;
    }
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString}");
    await next();
});

// ---- server identity and sessions
app.MapGet("/", () => Results.Text("<html>WAVE " + server.Version + "</html>", "text/html"));
app.MapPost("/rest/{v}/login/sessions", async (HttpRequest req) =>
{
    var body = (await JsonNode.ParseAsync(req.Body))!;
    if ((string?)body["username"] != server.User || (string?)body["password"] != server.Password)
        return Results.Json(new { error = 401, errorString = "Wrong user name or password" }, statusCode: 401);
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
    server.Tokens.Add(token);
    return Results.Json(new { token, username = server.User });
});
app.MapGet("/api/getNonce", () => Results.Json(Reply(new { realm = server.Realm, nonce = server.NewNonce() })));
app.MapGet("/api/ping", () => Results.Json(Reply(new { moduleGuid = server.Id, localSystemId = server.Id })));
app.MapGet("/api/getTime", () => Results.Json(Reply(new { timeZoneId = "UTC", timezoneOffset = 0, utcTime = Now() })));
app.MapGet("/api/systemSettings", () => Results.Json(Reply(new { systemName = (string?)data["systemName"] ?? "WAVE", settings = data["settings"] ?? new JsonObject() })));

// ---- devices and cameras
app.MapGet("/rest/{v}/devices", () => Results.Json(server.Cameras.Select(server.Device)));
app.MapGet("/rest/{v}/devices/{id}", (string id) => server.Camera(id) is JsonObject c ? Results.Json(server.Device(c)) : Results.NotFound(new { error = 404, errorString = "Not found" }));
app.MapMethods("/rest/{v}/devices/{id}", new[] { "PATCH" }, async (string id, HttpRequest req) =>
{
    if (server.Camera(id) is not JsonObject c) return Results.NotFound(new { error = 404, errorString = "Not found" });
    var body = (await JsonNode.ParseAsync(req.Body))!;
    if (body["schedule"]?["isEnabled"] is JsonNode on) c["recording"] = (bool)on;
    if (body["status"] is JsonNode status) c["status"] = (string)status!;
    if (body["name"] is JsonNode name) c["name"] = (string)name!;
    return Results.Json(server.Device(c));
});
app.MapGet("/ec2/getCamerasEx", (string? id) => Results.Json(server.Cameras.Where(c => string.IsNullOrEmpty(id) || WaveState.SameId((string)c["id"]!, id)).Select(server.CameraEx)));
app.MapPost("/ec2/saveCameraUserAttributes", async (HttpRequest req) =>
{
    var body = (await JsonNode.ParseAsync(req.Body))!;
    if (server.Camera((string)body["cameraId"]!) is not JsonObject c) return Results.Json(new { error = 404, errorString = "Camera not found" });
    c["recording"] = (bool)body["scheduleEnabled"]!;
    return Results.Json(new { error = 0, errorString = "" });
});

// ---- servers, bookmarks, licences, layouts
app.MapGet("/rest/{v}/servers", () => Results.Json(server.List("servers")));
app.MapGet("/rest/{v}/servers/{id}", (string id) => server.Find("servers", id) is JsonNode s ? Results.Json(s) : Results.NotFound());
app.MapGet("/rest/{v}/devices/{id}/bookmarks", (string id, string? deviceId, long? startTimeMs, long? endTimeMs, int? limit) =>
{
    string device = id != "*" ? id : deviceId ?? "*";
    return Results.Json(server.List("bookmarks").Where(b => (device == "*" || WaveState.SameId((string)b!["deviceId"]!, device))
        && (startTimeMs == null || (long)b!["startTimeMs"]! >= startTimeMs) && (endTimeMs == null || (long)b!["startTimeMs"]! <= endTimeMs)).Take(limit ?? int.MaxValue));
});
app.MapGet("/rest/{v}/licenses", () => Results.Json(server.List("licenses")));
app.MapGet("/rest/{v}/layouts", () => Results.Json(server.List("layouts")));
app.MapGet("/rest/{v}/layouts/{id}", (string id) => server.Find("layouts", id) is JsonNode l ? Results.Json(l) : Results.NotFound());
app.MapPost("/rest/{v}/layouts", async (HttpRequest req) =>
{
    var layout = (await JsonNode.ParseAsync(req.Body))!.AsObject();
    layout["id"] = "{" + Guid.NewGuid() + "}";
    server.List("layouts").Add(layout);
    return Results.Json(layout);
});
app.MapDelete("/rest/{v}/layouts/{id}", (string id) =>
{
    var layout = server.Find("layouts", id);
    if (layout == null) return Results.NotFound();
    server.List("layouts").Remove(layout);
    return Results.Json(new { });
});

// ---- events
app.MapGet("/api/getEvents", (HttpRequest req) => Results.Json(Reply(server.Events(req.Query))));
app.MapGet("/ec2/getEvents", (HttpRequest req) => Results.Json(Reply(server.Events(req.Query))));
app.MapGet("/ec2/getEventRules", (string? id) => Results.Json(server.List("rules").Where(r => string.IsNullOrEmpty(id) || (string)r!["id"]! == id)));
app.MapMethods("/api/createEvent", new[] { "GET", "POST" }, async (HttpRequest req) =>
{
    if (!server.CheckAuthKey(req.Method, req.Query["auth"]))
        return Results.Json(new { error = "401", errorString = "Unauthorized", errorId = "" }, statusCode: 401);
    JsonObject e = new JsonObject();
    if (req.Method == "POST")
        e = (await JsonNode.ParseAsync(req.Body))!.AsObject();
    else
        foreach (var q in req.Query.Where(q => q.Key != "auth")) e[q.Key] = q.Value.ToString();
    server.CreateEvent(e);
    return Results.Json(new { error = "0", errorString = "", errorId = "" });
});
app.MapGet("/ec2/recordedTimePeriods", (string cameraId, long startTime, long endTime) =>
    server.Camera(cameraId) is JsonObject c
        ? Results.Json(Reply(new[] { new { guid = (string)c["id"]!, periods = server.Periods(c, startTime, endTime).Select(p => new { p.startTimeMs, p.durationMs }) } }))
        : Results.Json(new { error = 404, errorString = "Camera not found", reply = Array.Empty<object>() }));

// ---- PTZ
app.MapMethods("/api/ptz", new[] { "GET", "POST" }, (HttpRequest req) => Results.Json(server.Ptz(req.Query)));

// ---- export
app.MapGet("/hls/{file}", (string file, long pos, int duration) =>
{
    string id = Path.GetFileNameWithoutExtension(file);
    if (server.Camera(id) is not JsonObject c) return Results.NotFound();
    return Results.Bytes(server.Export(c, pos, duration), "video/x-matroska");
});

app.Run();

static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
static object Reply(object reply) => new { error = 0, errorString = "", reply };

/// <summary>
/// The server's data and what it has been sent.
/// </summary>
class WaveState
{
    private readonly JsonObject m_data;
    private readonly long m_started = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    public readonly HashSet<string> Tokens = new();
    private readonly HashSet<string> m_nonces = new();
    public readonly string Id = "{" + Guid.NewGuid() + "}";

    public WaveState(JsonObject data)
    {
        m_data = data;
        // Events of the data file are placed relative to the start: "offsetSec" seconds after it.
        foreach (var e in List("events").Select(x => x!.AsObject()))
            if (e["eventTimestampUsec"] == null) e["eventTimestampUsec"] = (m_started + (long)((double?)e["offsetSec"] ?? 0) * 1000).ToString();
    }

    public string Version => (string)m_data["version"]!;
    public string User => (string)m_data["user"]!;
    public string Password => (string)m_data["password"]!;
    public string Realm => "VMS";

    public JsonArray List(string name) => (m_data[name] ??= new JsonArray()).AsArray();
    public IEnumerable<JsonObject> Cameras => List("cameras").Select(x => x!.AsObject());
    public static bool SameId(string a, string b) => string.Equals(a.Trim('{', '}'), b.Trim('{', '}'), StringComparison.OrdinalIgnoreCase);
    public JsonObject? Camera(string id) => Cameras.FirstOrDefault(c => SameId((string)c["id"]!, id));
    public JsonNode? Find(string list, string id) => List(list).FirstOrDefault(x => SameId((string)x!["id"]!, id));

    public bool Authorized(string authorization)
    {
        if (authorization.StartsWith("Bearer ")) return Tokens.Contains(authorization.Substring(7));
        if (!authorization.StartsWith("Basic ")) return false;
        try { return Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))) == User + ":" + Password; }
        catch (FormatException) { return false; }
    }

    public string NewNonce()
    {
        string nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
        lock (m_nonces) m_nonces.Add(nonce);
        return nonce;
    }

    /// <summary>
    /// The "auth" key of createEvent: Base64 of user:nonce:MD5(MD5(user:realm:password):nonce:MD5(method:)).
    /// </summary>
    public bool CheckAuthKey(string method, string? key)
    {
        try
        {
            string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(key ?? "")).Split(':');
            if (parts.Length != 3 || parts[0] != User) return false;
            lock (m_nonces) if (!m_nonces.Contains(parts[1])) return false;
            string expected = Md5(Md5(User + ":" + Realm + ":" + Password) + ":" + parts[1] + ":" + Md5(method + ":"));
            return parts[2] == expected;
        }
        catch (FormatException) { return false; }
    }

    private static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();

    public object Device(JsonObject c) => new
    {
        id = (string)c["id"]!,
        name = (string?)c["name"],
        status = Status(c),
        vendor = (string?)c["vendor"],
        model = (string?)c["model"],
        url = "rtsp://localhost/" + ((string)c["id"]!).Trim('{', '}'),
        options = new { isAudioEnabled = (bool?)c["audio"] == true },
        parameters = new { ptzCapabilities = (int?)c["ptzCapabilities"] ?? 0, ptzActiveObject = c["ptzActiveObject"]?.DeepClone() },
        schedule = new { isEnabled = (bool?)c["recording"] == true },
        lastPtzCommand = c["lastPtzCommand"]?.DeepClone(),
        activePreset = (string?)c["activePreset"],
        activeTour = (string?)c["activeTour"],
    };

    public object CameraEx(JsonObject c)
    {
        var addParams = new List<object>
        {
            new { name = "audioEnabled", value = ((bool?)c["audio"] == true) ? "true" : "false" },
            new { name = "ptzCapabilities", value = ((int?)c["ptzCapabilities"] ?? 0).ToString() },
        };
        if (c["ptzActiveObject"] != null) addParams.Add(new { name = "ptzActiveObject", value = c["ptzActiveObject"]!.ToJsonString() });
        return new { id = (string)c["id"]!, name = (string?)c["name"], status = Status(c), vendor = (string?)c["vendor"], model = (string?)c["model"], addParams };
    }

    /// <summary>
    /// An online camera whose recording is on reports "Recording".
    /// </summary>
    private static string? Status(JsonObject c) => (bool?)c["recording"] == true && (string?)c["status"] == "Online" ? "Recording" : (string?)c["status"];

    /// <summary>
    /// The event log between from and to (UTC ms), for a camera and an event type, newest last.
    /// </summary>
    public IEnumerable<object> Events(IQueryCollection q)
    {
        long from = long.TryParse(q["from"], out var f) ? f : 0, to = long.TryParse(q["to"], out var t) ? t : long.MaxValue;
        string? cameraId = q["cameraId"], type = q["event_type"];
        int limit = int.TryParse(q["limit"], out var l) && l > 0 ? l : int.MaxValue;
        lock (m_data)
        {
            return List("events").Select(e => e!.AsObject())
                .Where(e => long.Parse((string)e["eventTimestampUsec"]!) is long ts && ts >= from && ts <= to)
                .Where(e => string.IsNullOrEmpty(cameraId) || SameId((string?)e["eventResourceId"] ?? "", cameraId))
                .Where(e => string.IsNullOrEmpty(type) || (string?)e["eventType"] == type)
                .OrderBy(e => long.Parse((string)e["eventTimestampUsec"]!)).Take(limit)
                .Select(e => (object)new { actionType = "showPopupAction", businessRuleId = (string?)e["ruleId"] ?? "", eventParams = e.DeepClone() }).ToList();
        }
    }

    /// <summary>
    /// An event sent with createEvent, kept in the log as a generic (user-defined) event.
    /// </summary>
    public void CreateEvent(JsonObject e)
    {
        long ts = DateTime.TryParse((string?)e["timestamp"], null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var dt)
            ? new DateTimeOffset(dt, TimeSpan.Zero).ToUnixTimeMilliseconds() : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        string? resource = null;
        try { resource = (string?)JsonNode.Parse((string?)e["metadata"] ?? "{}")?["cameraRefs"]?[0]; } catch (JsonException) { }
        lock (m_data)
        {
            List("events").Add(new JsonObject
            {
                ["eventType"] = (string?)e["event_type"] ?? "userDefinedEvent",
                ["eventTimestampUsec"] = ts.ToString(),
                ["eventResourceId"] = resource ?? (string?)e["eventResourceId"] ?? "",
                ["caption"] = (string?)e["caption"] ?? "",
                ["description"] = (string?)e["description"] ?? "",
                ["inputPortId"] = (string?)e["inputPortId"] ?? "",
            });
        }
    }

    /// <summary>
    /// The camera's recorded periods that overlap [start, end]; a duration of -1 is still recording.
    /// </summary>
    public List<(long startTimeMs, long durationMs)> Periods(JsonObject c, long start, long end)
    {
        return (c["recordedPeriods"]?.AsArray() ?? new JsonArray()).Select(p => p!.AsObject())
            .Select(p => (startTimeMs: m_started + (long)((double?)p["offsetSec"] ?? 0) * 1000, durationMs: (long?)p["durationMs"] ?? -1))
            .Where(p => p.startTimeMs <= end && (p.durationMs < 0 || p.startTimeMs + p.durationMs >= start)).ToList();
    }

    /// <summary>
    /// api/ptz: every command but the lists is kept as the camera's last command; presets are created,
    /// renamed, removed, activated and listed; tours are listed and activated.
    /// </summary>
    public object Ptz(IQueryCollection q)
    {
        if (Camera(q["cameraId"].ToString()) is not JsonObject c) return new { error = 404, errorString = "Camera not found" };
        string command = q["command"].ToString();
        JsonArray presets = (c["presets"] ??= new JsonArray()).AsArray();
        JsonNode? preset = presets.FirstOrDefault(p => (string?)p!["id"] == q["presetId"].ToString());
        if (!command.StartsWith("Get")) c["lastPtzCommand"] = JsonSerializer.SerializeToNode(q.ToDictionary(x => x.Key, x => x.Value.ToString()));
        switch (command)
        {
            case "ContinuousMovePtzCommand":
            case "ContinuousFocusPtzCommand":
            case "AbsoluteDeviceMovePtzCommand":
                return new { error = 0, errorString = "" };
            case "CreatePresetPtzCommand":
                if (preset != null) return new { error = 1, errorString = "Preset already exists" };
                presets.Add(new JsonObject { ["id"] = q["presetId"].ToString(), ["name"] = q["presetName"].ToString() });
                return new { error = 0, errorString = "" };
            case "UpdatePresetPtzCommand":
            case "ActivatePresetPtzCommand":
            case "RemovePresetPtzCommand":
                if (preset == null) return new { error = 2, errorString = "Preset not found" };
                if (command == "UpdatePresetPtzCommand") preset["name"] = q["presetName"].ToString();
                if (command == "RemovePresetPtzCommand") presets.Remove(preset);
                if (command == "ActivatePresetPtzCommand") c["activePreset"] = (string?)preset["id"];
                return new { error = 0, errorString = "" };
            case "GetPresetsPtzCommand":
                return new { error = 0, errorString = "", reply = presets.DeepClone() };
            case "GetToursPtzCommand":
                return new { error = 0, errorString = "", reply = (c["tours"] ?? new JsonArray()).DeepClone() };
            case "ActivateTourPtzCommand":
                if (c["tours"]?.AsArray().Any(t => (string?)t!["id"] == q["tourId"].ToString()) != true) return new { error = 2, errorString = "Tour not found" };
                c["activeTour"] = q["tourId"].ToString();
                return new { error = 0, errorString = "" };
            default:
                return new { error = 3, errorString = "Unknown command" };
        }
    }

    /// <summary>
    /// The exported range as a Matroska file: its EBML header and one byte a millisecond of
    /// recorded time in the range (the stand-in has no video to encode).
    /// </summary>
    public byte[] Export(JsonObject c, long pos, int duration)
    {
        long end = pos + duration * 1000L;
        long recorded = Periods(c, pos, end)
            .Sum(p => Math.Min(end, p.durationMs < 0 ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : p.startTimeMs + p.durationMs) - Math.Max(pos, p.startTimeMs));
        byte[] header = { 0x1A, 0x45, 0xDF, 0xA3 };
        return header.Concat(new byte[Math.Max(0, recorded)]).ToArray();
    }
}
