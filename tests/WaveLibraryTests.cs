/*
 * Runs integration tests of the Wave client library against the hosts, credentials and device ids
 * imported from WaveServerFixture. Rest and Api build Bearer-authenticated clients for Host5 and
 * fail the calling test if no session token comes back, while Host4 is reached with Basic
 * credentials and no token call. The tests cover login and server info, devices and recording,
 * layouts, servers and licences, events, PTZ control and presets, and failure reporting. Results
 * are checked through the Error code and Response object each call returns.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using WaveVMSApi;
using Xunit;
using static WaveServerFixture;

/// <summary>
/// xUnit runs tests in the same collection one at a time, so these tests do not run in parallel
/// with each other against the shared hosts.
/// </summary>
[Collection("wave")]
public class WaveLibraryTests
{
    /// <summary>
    /// An empty token marks a failed login, as the wrong-password test shows, so a test using this
    /// helper stops here when the login fails.
    /// </summary>
    static WaveRESTClient Rest()
    {
        var rest = new WaveRESTClient(Host5, User5, Password5, "Bearer", "https") { Version = new[] { "5", "1" } };
        Assert.NotEqual("", rest.GetSessionTokenClient());
        return rest;
    }

    static WaveServerAPIClient Api()
    {
        var api = new WaveServerAPIClient(Host5, User5, Password5, "Bearer", "https") { Version = new[] { "5", "1" } };
        Assert.NotEqual("", api.GetSessionToken());
        return api;
    }

    [Fact]
    public void IdentityAndAccess()
    {
        // The home page is requested with empty credentials, and the server version is parsed from
        // the response's Server header.
        WaveResult home = new WaveRESTClient(Host5, "", "", "Bearer", "https").getWebHomeAsync().Result;
        Assert.Equal("5.1.0.37133", Utility.GetVersionFromHeaderServer(home.Server));
        CreateSessionResult session = new WaveRESTClient(Host5, User5, Password5, "Bearer", "https") { Version = new[] { "5", "1" } }.GetCreateSessionTokenClient();
        Assert.Equal(32, session.Response.token.Length);

        WaveServerAPIClient api = Api();
        Assert.Equal("VMS", api.getNonce().Response.reply.realm);
        Assert.Equal(0, api.getPing().Error);
        // The server clock must lie within one minute either side of the local UTC time, in Unix
        // milliseconds.
        Assert.InRange(api.getTime().Response.reply.utcTime, DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeMilliseconds(), DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeMilliseconds());
        Assert.Equal("Lobby", api.getSystemSettingsAsync().Result.Response.reply.systemName);
    }

    [Fact]
    public void DevicesAndRecording()
    {
        WaveRESTClient rest = Rest();
        Assert.Equal(2, rest.getDeviceRecordsAsync().Result.Devices.Length);
        // Recording is enabled first and then disabled, with the status read back after each step,
        // so the PTZ device ends the test no longer recording.
        Assert.Equal(0, rest.CameraRecordingEnableAsync(Ptz, true).Result.Error);
        Assert.Equal("Recording", rest.getDeviceRecord(Ptz).Response.status);
        Assert.Equal(0, rest.CameraRecordingEnable(Ptz, false).Error);
        Assert.Equal("Online", rest.getDeviceRecordClient(Ptz).Response.status);

        // The Host4 client uses Basic authentication and is never given a Version or a session
        // token.
        getCamerasExResult cameras = new WaveServerAPIClient(Host4, User4, Password4, "Basic", "https").getCamerasEx(Parking);
        Assert.Equal("Parking", cameras.Cameras.Single().name);
    }

    [Fact]
    public void Layouts()
    {
        WaveRESTClient rest = Rest();
        GetLayoutRecordResult created = rest.CreateLayoutRecordAsync(new CreateLayoutDto { name = "Hall" }).Result;
        Assert.Equal("Hall", rest.getLayoutRecord(created.Response.id).Response.name);
        Assert.Contains(rest.getLayoutRecordsClient().Layouts, l => l.id == created.Response.id);
        // The two checks below depend on this delete succeeding: the layout must be gone from the
        // list, and fetching it directly must give 404.
        Assert.Equal(0, rest.DeleteLayoutRecordClient(created.Response.id).Error);
        Assert.DoesNotContain(rest.getLayoutRecordsAsync().Result.Layouts, l => l.id == created.Response.id);
        Assert.Equal(404, rest.getLayoutRecordAsync(created.Response.id).Result.Error);
    }

    [Fact]
    public void ServersBookmarksAndLicences()
    {
        WaveRESTClient rest = Rest();
        Assert.Equal("Lobby server", rest.getServerRecordsAsync().Result.Servers.Single().name);
        Assert.Single(rest.getBookmarkRecordsClient(Ptz).Bookmarks);
        Assert.Empty(rest.getBookmarkRecords(Parking).Bookmarks);
        Assert.Equal(4, rest.getLicensesAsync().Result.Licenses.Single().channels);
    }

    [Fact]
    public void EventsCreatedAndRead()
    {
        WaveServerAPIClient api = Api();
        // The "s" format gives a sortable timestamp with no zone part, and the appended Z marks it
        // as UTC.
        string stamp = DateTime.UtcNow.ToString("s") + "Z";
        Assert.Equal("0", api.getCreateEventAsync(new CreateEventRequest { caption = "Get", timestamp = stamp }).Result.Response.error);
        // The quoted caption here and the backslash path below are read back from the event log,
        // which checks that these characters survive the round trip.
        Assert.Equal(0, api.postCreateEventAsync(new CreateEventRequest { caption = "Post \"A\"", timestamp = stamp }).Result.Error);
        Assert.Equal(0, api.postCreateEvent(new CreateEventRequest { caption = "Post", description = @"C:\clips", timestamp = stamp }).Error);
        // The window spans one minute either side of now, so the three events just posted fall
        // inside it.
        var log = api.getEvents(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Contains(log.Response.reply, e => e.eventParams.caption == "Get");
        Assert.Contains(log.Response.reply, e => e.eventParams.caption == "Post \"A\"");
        Assert.Contains(log.Response.reply, e => e.eventParams.description == @"C:\clips");
        // The same call with a wrong password must return a nonzero Error instead of throwing.
        var wrongPassword = new WaveServerAPIClient(Host5, User5, "wrong", "Basic", "https");
        Assert.NotEqual(0, wrongPassword.postCreateEvent(new CreateEventRequest { caption = "Refused", timestamp = stamp }).Error);

        var system = new WaveSystemApiClient(Host5, User5, Password5, "Bearer", "https") { Version = new[] { "5", "1" } };
        // The returned token is discarded, but the call is made before any of the queries on this
        // client.
        system.GetSessionTokenClient();
        Assert.Equal(2, system.getEventRules("").Response.Length);
        var periods = system.getRecordedTimePeriods(Ptz, DateTime.Now.AddHours(-2), DateTime.Now, null).Response.reply.Single().periods;
        Assert.Equal(3, periods.Length);
        Assert.Equal(-1, periods.Last().durationMs);
        // Only one reply is expected here, although three events were posted above.
        var events = system.getEventsAsync(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1), "", enumEventType.userDefinedEvent, null, null, 1).Result;
        Assert.Single(events.Response.reply);
        Assert.Equal(0, new WaveSystemApiClient(Host4, User4, Password4, "Basic", "https").CameraRecordingEnableAsync(Parking, false).Result.Error);
    }

    [Fact]
    public void PtzCommandsAndPresets()
    {
        WaveServerAPIClient api = Api();
        // The PTZ calls take the device id with its braces stripped, while DeviceState still takes
        // Ptz as it is.
        string id = Ptz.Trim('{', '}');
        Assert.Equal(0, api.postContinuousMovePtzAsync(id, 0.5, -0.5, 0).Result.Error);
        // DeviceState exposes the last command the device received, so the parameters sent can be
        // checked; the speed is compared as the string "-0.5".
        JObject last = (JObject)DeviceState(Ptz)["lastPtzCommand"];
        Assert.Equal("ContinuousMovePtzCommand", (string)last["command"]);
        Assert.Equal("-0.5", (string)last["ySpeed"]);
        Assert.Equal(0, api.ContinuousFocusPtzAsync(id, 1).Result.Error);
        Assert.Equal("ContinuousFocusPtzCommand", (string)DeviceState(Ptz)["lastPtzCommand"]["command"]);
        Assert.Equal(0, api.AbsoluteDeviceMovePtzAsync(id, 1, 2, 3, 0.5).Result.Error);

        Assert.Equal(0, api.postCreatePresetPtz(id, "p-new", "New").Error);
        Assert.Equal(0, api.postUpdatePresetPtz(id, "p-new", "Renamed").Error);
        Assert.Contains(api.GetPresetsPtzAsync(id).Result.Response.reply, p => p.id == "p-new" && p.name == "Renamed");
        Assert.Equal(0, api.postActivatePresetPtz(id, "p-new", 1).Error);
        Assert.Equal("p-new", (string)DeviceState(Ptz)["activePreset"]);
        Assert.Equal(0, api.postRemovePresetPtz(id, "p-new").Error);
        // Removing the preset a second time must not return 0; the test expects error code 2.
        Assert.Equal(2, api.RemovePresetPtzAsync(id, "p-new").Result.Error);
        Assert.Equal("t-round", api.GetToursPtzAsync(id).Result.Response.reply.Single().id);
        Assert.Equal(0, api.ActivateTourPtzAsync(id, "t-round").Result.Error);
    }

    [Fact]
    public void WrongPasswordUnknownDeviceAndAbsentServer()
    {
        // The initializer sets the minor version to "0", but after the failed login the test
        // expects Version[1] to be "1".
        var api = new WaveServerAPIClient(Host5, User5, "wrong", "Bearer", "https") { Version = new[] { "5", "0" } };
        Assert.Equal("", api.GetSessionTokenClient());
        Assert.Equal("1", api.Version[1]);
        Assert.Equal(401, new WaveRESTClient(Host5, User5, "wrong", "Basic", "https").getDeviceRecords().Error);

        Assert.Equal(404, Rest().getDeviceRecordAsync("{00000000-0000-0000-0000-000000000000}").Result.Error);
        // Nothing is expected to listen on port 1, so the failed connection is reported through
        // Error as the WebExceptionStatus value rather than as an HTTP status code like the 401
        // and 404 above.
        Assert.Equal((int)WebExceptionStatus.ConnectFailure, new WaveRESTClient("localhost:1", "", "", "Bearer", "https").getWebHome().Error);
    }
}
