/*
 * Checks a camera object built by the host program against a shared Wave server. Each test
 * connects with host credentials and creates the camera from a channel id with its braces trimmed.
 * It then drives the camera only through the interfaces it is cast to. Results are read back from
 * the camera itself and from server state via DeviceState or the Wave API client. Eventually polls
 * for changes the server applies later. Saving into a PropertyBag and passing that bag to a new
 * camera checks that settings survive a reload.
 */
using System;
using System.Linq;
using System.Threading;
using SymCamera;
using SymConfig;
using SymEvents;
using SymmetryHost;
using WaveVMSApi;
using Xunit;
using static WaveServerFixture;

/// <summary>
/// The shared xUnit collection keeps these classes from running in parallel with each other, since
/// they change the same server channel.
/// </summary>
[Collection("wave")]
public class CameraTests
{
    /// <summary>
    /// A null bag gives a camera with its default settings; a filled bag carries saved settings
    /// into the new camera. The channel goes in without braces, the same form used for server ids
    /// and the RTSP path.
    /// </summary>
    static object Camera(string channel = Ptz, string host = Host5, string user = User5, string password = Password5, PropertyBag bag = null)
    {
        return SymmetryHost.Program.CreateCamera(SymmetryHost.Program.ConnectServer(host, user, password), channel.Trim('{', '}'), bag);
    }

    [Theory]
    [InlineData(Host5, User5, Password5)]
    [InlineData(Host4, User4, Password4)]
    public void CameraLooksItselfUpAndKeepsItsSettings(string host, string user, string password)
    {
        // Each InlineData row runs the same checks, so the camera must behave alike against both
        // hosts.
        object camera = Camera(Ptz, host, user, password);
        Assert.Equal("Entrance PTZ", ((IVideoChannelDetails)camera).DisplayText);
        Assert.Equal(OnlineStatusEnum.Online, ((IOnlineStatusProvider)camera).OnlineStatus);
        Assert.True(((IAudioSettings)camera).EnableAudio);
        Assert.True(((IPTZPresetSettings)camera).PTZPresetsSupported);
        // Preset descriptions are gathered by index from 0 to PTZPresetCount - 1, and one of them
        // must be "Door".
        Assert.Contains("Door", Enumerable.Range(0, ((IPTZPresetSettings)camera).PTZPresetCount).Select(i => ((IPTZPresetSettings)camera).get_PTZPreset(i).Description));
        ImplementedAlarmTypesCollection types = ((IImplementedAlarmTypes)camera).ImplementedAlarmTypeCollection;
        // Motion alarms start disabled; the enabling below is what the reloaded camera must then
        // carry.
        Assert.False(types.FindAlarmTypeInfo(AlarmTypeEnum.ateMOTIONALARM).Enabled);
        Assert.NotNull(types.FindAlarmTypeInfo(AlarmTypeEnum.ateANALYTICALARM));
        Assert.Equal("{508C3C71-9679-45BD-93C0-F3F20254ABA9}", ((IDeviceTxnProviderDetails)camera).TxnProviderClass);
        Assert.Equal("rtsp://" + user + ":" + password + "@" + host + "/" + Ptz.Trim('{', '}'), ((IStreamingMediaURL)camera).StreamingMediaURL());
        Assert.Equal(2, SymmetryHost.Program.ConfigPages(camera).Count);

        types.FindAlarmTypeInfo(AlarmTypeEnum.ateMOTIONALARM).Enabled = true;
        ((IAudioSettings)camera).EnableAudio = false;
        var bag = new PropertyBag();
        ((ISMSItemPropertyBagStorage)camera).Save(bag);
        // The disabled audio flag is stored under "EnableAudio" as 0.
        Assert.Equal(0, bag.Read("EnableAudio"));
        // The bag is loaded into a camera on another channel that the server reports offline. The
        // motion alarm still comes back enabled, so saved settings apply there too.
        object offline = Camera(Parking, host, user, password, bag);
        Assert.Equal(OnlineStatusEnum.Offline, ((IOnlineStatusProvider)offline).OnlineStatus);
        Assert.True(((IImplementedAlarmTypes)offline).ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateMOTIONALARM).Enabled);
    }

    [Fact]
    public void PtzCommandsReachTheServerWithTheirDirectionSigns()
    {
        object camera = Camera();
        // sent returns Eventually's result for polling the channel's last PTZ command until the
        // named field equals the expected string.
        Func<string, string, bool> sent = (key, value) => Eventually(() => (string)DeviceState(Ptz)["lastPtzCommand"][key] == value);
        ((IPTZController)camera).Pan(0.5, PanDirectionEnum.PTZ_PAN_LEFT);
        // Left pan is sent as a negative xSpeed: speed 0.5 to the left becomes "-0.5".
        Assert.True(sent("xSpeed", "-0.5"));
        ((IPTZController)camera).Tilt(0.5, TiltDirectionEnum.PTZ_TILT_UP);
        Assert.True(sent("ySpeed", "0.5"));
        ((IPTZZoomController)camera).Zoom(0.5, ZoomDirectionEnum.PTZ_ZOOM_OUT);
        // Zoom out and focus near are also negative; focus uses the field "speed" rather than an
        // axis name.
        Assert.True(sent("zSpeed", "-0.5"));
        ((IPTZFocusController)camera).Focus(1, FocusDirectionEnum.PTZ_FOCUS_NEAR);
        Assert.True(sent("speed", "-1"));
        ((IPTZVariable)camera).PanTilt(0.5, PanDirectionEnum.PTZ_PAN_RIGHT, 0.5, TiltDirectionEnum.PTZ_TILT_DOWN);
        Assert.True(sent("ySpeed", "-0.5"));
        Assert.Equal("0.5", (string)DeviceState(Ptz)["lastPtzCommand"]["xSpeed"]);

        var culture = Thread.CurrentThread.CurrentCulture;
        // German formatting uses a comma as the decimal separator, so "-0.25" with a point shows
        // the value is not written with the thread culture.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            ((IPTZController)camera).Pan(0.25, PanDirectionEnum.PTZ_PAN_LEFT);
            Assert.True(sent("xSpeed", "-0.25"));
        }
        finally
        {
            // Restored so later tests on this thread don't inherit the German culture.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void PresetsAreFoundByNumberAndByReference()
    {
        string id = Ptz.Trim('{', '}');
        var api = new WaveServerAPIClient(Host5, User5, Password5, "Basic", "https");
        // The preset is created on the server before the camera exists, so it has to show up in
        // the camera's list.
        api.CreatePresetPtz(id, "p-extra", "Extra");
        object camera = Camera();
        IPTZPresetSettings presets = (IPTZPresetSettings)camera;
        // Single fails if no preset, or more than one, has the reference "p-extra".
        int extra = Enumerable.Range(0, presets.PTZPresetCount).Single(i => presets[i].UniqueReference == "p-extra");
        Assert.Equal(extra, presets.get_PTZPreset(extra).Number);

        presets.SendPreset(extra);
        Assert.Equal("p-extra", (string)DeviceState(Ptz)["activePreset"]);
        ((IActivatePTZPreset)camera).ActivatePresetReference("p-door");
        Assert.Equal("p-door", (string)DeviceState(Ptz)["activePreset"]);
        // Removing by index deletes the preset on the server as well, which also undoes the
        // creation above.
        presets.RemovePreset(extra);
        Assert.DoesNotContain(api.GetPresetsPtz(id).Response.reply, p => p.id == "p-extra");
    }

    [Fact]
    public void RecordingAndTaggingSwitchTheRecordingFlagAndLeaveMarkerEvents()
    {
        object camera = Camera();
        ((IVideoChannelDetails)camera).DisplayText = "Entrance & exit #1";
        var api = new WaveServerAPIClient(Host5, User5, Password5, "Basic", "https");
        // markers counts events within one minute either side of now whose caption matches and
        // whose resource is this channel.
        Func<string, int> markers = caption => api.getEvents(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)).Response.reply.Count(e => e.eventParams.caption == caption && e.eventParams.eventResourceId == Ptz.Trim('{', '}'));
        // Baselines are taken first, so marker events already in the window from earlier runs
        // don't upset the +1 and +2 checks.
        int started = markers("StartRecording"), stopped = markers("StopRecording");

        ((IRecordingControl)camera).StartRecording();
        Assert.True(Eventually(() => (bool)DeviceState(Ptz)["schedule"]["isEnabled"] && markers("StartRecording") == started + 1));
        Assert.Contains(api.getEvents(DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1)).Response.reply, e => e.eventParams.description == "Entrance & exit #1 StartRecording");
        ((IRecordingControl)camera).StopRecording();
        Assert.True(Eventually(() => !(bool)DeviceState(Ptz)["schedule"]["isEnabled"] && markers("StopRecording") == stopped + 1));
        ((ITagVideoControl)camera).TagVideo(DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        // Tagging switches recording on and leaves a second StartRecording marker, but it does not
        // stop recording again; hence the explicit stop after it.
        Assert.True(Eventually(() => (bool)DeviceState(Ptz)["schedule"]["isEnabled"] && markers("StartRecording") == started + 2));
        ((IRecordingControl)camera).StopRecording();
        Assert.True(Eventually(() => !(bool)DeviceState(Ptz)["schedule"]["isEnabled"]));
    }

    [Fact]
    public void ClipSearchMergesRecordedPeriods()
    {
        IClipCollection clips = ((IClipSearch)Camera()).Search(DateTime.UtcNow.AddHours(-3), DateTime.UtcNow, false);
        // The stand-in's periods: 10 min, then 5 min right after (one clip), and one still recording.
        Assert.Equal(2, clips.ClipCount);
        IClip first = clips.get_Clip(0), open = clips.get_Clip(1);
        Assert.Equal(TimeSpan.FromMinutes(15), first.EndDateTime - first.StartDateTime);
        // The clip of the period that is still recording ends 20 to 40 seconds before now, not at
        // the moment of the search.
        Assert.InRange(open.EndDateTime, DateTime.UtcNow.AddSeconds(-40), DateTime.UtcNow.AddSeconds(-20));
    }
}

[Collection("wave")]
public class TourPageTests
{
    [Fact]
    public void ToursPageEditsPresetsOnTheServerAndToursInTheCamera()
    {
        object server = SymmetryHost.Program.ConnectServer(Host5, User5, Password5);
        object camera = SymmetryHost.Program.CreateCamera(server, Ptz.Trim('{', '}'));
        var output = new System.IO.StringWriter();
        // RunTours works the camera's tours page and writes what it shows to output; the server
        // checks below describe what the page left behind.
        SymmetryHost.Program.RunTours(camera, output);

        var presets = new WaveServerAPIClient(Host5, User5, Password5, "Basic", "https").GetPresetsPtz(Ptz.Trim('{', '}')).Response.reply;
        string lobby = presets.Single(p => p.name == "Lobby door").id;
        Assert.DoesNotContain(presets, p => p.name == "Temporary");
        // After the page run, the "Lobby door" preset is active, "Temporary" has been deleted and
        // the last PTZ command was a continuous move.
        Assert.Equal(lobby, (string)DeviceState(Ptz)["activePreset"]);
        Assert.Equal("ContinuousMovePtzCommand", (string)DeviceState(Ptz)["lastPtzCommand"]["command"]);

        // Tours are kept in the camera, not on the server, so they must survive saving to a bag
        // and building a new camera from it.
        Assert.Equal("Round trip", ((IPTZPresetTours)camera)[0].Description);
        var bag = new PropertyBag();
        ((ISMSItemPropertyBagStorage)camera).Save(bag);
        IPTZPresetTours loaded = (IPTZPresetTours)SymmetryHost.Program.CreateCamera(server, Ptz.Trim('{', '}'), bag);
        SymmetryHost.Program.ReopenTours(loaded, output);
        Assert.Contains("tours: Round trip with Lobby door", output.ToString());
        Assert.Equal(1, loaded.PTZPresetTourCount);
        Assert.Equal("Lobby door", loaded[0][0].PTZPresetData.Description);
        // Deleting the created preset keeps a rerun from finding two "Lobby door" presets, which
        // would make Single throw.
        new WaveServerAPIClient(Host5, User5, Password5, "Basic", "https").RemovePresetPtz(Ptz.Trim('{', '}'), lobby);
    }
}
