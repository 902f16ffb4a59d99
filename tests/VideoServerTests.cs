using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QUARIRIA.ZallaRio;
using QUARIRIA.ZallaRio.ConfigPages;
using SymCamera;
using SymConfig;
using SymEvents;
using SymmetryHost;
using WaveVMSApi;
using Xunit;
using static WaveServerFixture;

[Collection("wave")]
public class VideoServerTests
{
    /// <summary>
    /// Channel details are read at indexes 1 to Count and turned into "channel=display text"
    /// strings; the theory below expects index 0 to hold null.
    /// </summary>
    static string[] Channels(object server)
    {
        IVideoChannelDetailsCollection channels = ((IVideoChannelDetailsProvider)server).VideoChannelDetails;
        return Enumerable.Range(1, channels.Count).Select(i => channels[i].VideoChannel + "=" + channels[i].DisplayText).ToArray();
    }

    [Theory]
    [InlineData(Host5, User5, Password5)]
    [InlineData(Host4, User4, Password4)]
    public void ServerConnectsListsCamerasAndKeepsThemInItsPropertyBag(string host, string user, string password)
    {
        object server = SymmetryHost.Program.ConnectServer(host, user, password);
        Assert.Equal(OnlineStatusEnum.Online, ((IOnlineStatusProvider)server).OnlineStatus);
        // Channels are reported as GUIDs without braces, so the fixture's braced camera IDs are
        // trimmed before comparing.
        Assert.Equal(new[] { Ptz.Trim('{', '}') + "=Entrance PTZ", Parking.Trim('{', '}') + "=Parking" }, Channels(server));
        Assert.Null(((IVideoChannelDetailsProvider)server).VideoChannelDetails[0]);
        Assert.Equal(new[] { typeof(ServerInfoPage).GUID.ToString("B"), typeof(LicenseManagePage).GUID.ToString("B") }, SymmetryHost.Program.ConfigPages(server));

        var bag = new PropertyBag();
        ((ISMSItemPropertyBagStorage)server).Save(bag);
        // The reloaded server is a fresh instance set offline before Load, so its channels can
        // only have come from the bag. Only channel IDs are compared, not display text.
        object loaded = SymmetryHost.Program.Create(SymmetryHost.Program.ServerClass);
        ((IIPConnectionSettings)loaded).Offline = true;
        ((ISMSItemPropertyBagStorage)loaded).Load(bag);
        Assert.Equal(Channels(server).Select(x => x.Split('=')[0]), Channels(loaded).Select(x => x.Split('=')[0]));
        // After reloading, general event alarms are off and storage failure alarms are on.
        Assert.False(((IImplementedAlarmTypes)loaded).ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT).Enabled);
        Assert.True(((IImplementedAlarmTypes)loaded).ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateSTORAGEFAILURE).Enabled);
    }

    [Fact]
    public void ConfigPagesShowTheServer()
    {
        object server = SymmetryHost.Program.ConnectServer(Host5, User5, Password5);
        using (var page = new ServerInfoPage())
        {
            ((IConfigPage)page).ConfigurableObject = server;
            ((IConfigPage)page).LoadPage();
            // The page must be given its object before LoadPage, which fills its first control
            // with text that includes the camera names.
            Assert.Contains("Entrance PTZ", page.Controls[0].Text);
            Assert.Equal("Fensafen Video Server", ((IConfigPage)page).Caption);
        }
    }

    [Fact]
    public void TxnProvidersRaiseEnabledAlarmsOncePerChange()
    {
        var rest = new WaveRESTClient(Host5, User5, Password5, "Basic", "https");
        // Parking is set online first, so the later switch to offline is a change the alarm run
        // can observe.
        rest.patchDeviceRecord(Parking, new DeviceRecordData { status = "Online" });
        var api = new WaveServerAPIClient(Host5, User5, Password5, "Basic", "https");
        // The operator task waits three seconds, then posts motion, loitering analytics and
        // storage failure events. After nine more seconds it marks Parking offline. Waiting on it
        // afterwards rethrows any failure from that task.
        Task operatorActions = Task.Run(() =>
        {
            Thread.Sleep(3000);
            string now = DateTime.UtcNow.ToString("s") + "Z";
            api.postCreateEvent(new CreateEventRequest { event_type = "cameraMotionEvent", eventResourceId = Ptz, timestamp = now, caption = "Motion" });
            api.postCreateEvent(new CreateEventRequest { event_type = "analyticsEvent", eventResourceId = Ptz, timestamp = now, inputPortId = "loiter", caption = "Loiter" });
            api.postCreateEvent(new CreateEventRequest { event_type = "storageFailureEvent", timestamp = now, caption = "Storage" });
            Thread.Sleep(9000);
            rest.patchDeviceRecord(Parking, new DeviceRecordData { status = "Offline" });
        });

        // Motion is enabled on the cameras; loitering stays disabled.
        AlarmSink sink = SymmetryHost.Program.RunAlarms(Host5, User5, Password5, 22, TextWriter.Null, (server, cameras) =>
        {
            foreach (object camera in cameras)
                ((IImplementedAlarmTypes)camera).ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateMOTIONALARM).Enabled = true;
        });
        operatorActions.Wait();

        var raised = sink.Alarms.Select(a => a.alarmType).ToList();
        // Once per change: one server-online alarm and two signal-restored alarms, matching the
        // two cameras. Parking going offline gives one signal-lost alarm.
        Assert.Equal(1, raised.Count(a => a == AlarmTypeEnum.ateVIDEOSERVERONLINE));
        Assert.Equal(2, raised.Count(a => a == AlarmTypeEnum.ateVIDEOSIGNALRESTORED));
        Assert.Equal(1, raised.Count(a => a == AlarmTypeEnum.ateVIDEOSIGNALLOST));
        Assert.Contains(AlarmTypeEnum.ateMOTIONALARM, raised);
        Assert.Contains(AlarmTypeEnum.ateSTORAGEFAILURE, raised);
        Assert.DoesNotContain(AlarmTypeEnum.ateLOITERING, raised);
        // Motion alarms are attributed to a camera device. Storage failure, posted without a
        // resource ID, is attributed to the video server.
        Assert.Equal(DeviceTypeEnum.dteCAMERA, sink.Alarms.First(a => a.alarmType == AlarmTypeEnum.ateMOTIONALARM).deviceType);
        Assert.Equal(DeviceTypeEnum.dteVIDEO_SERVER, sink.Alarms.First(a => a.alarmType == AlarmTypeEnum.ateSTORAGEFAILURE).deviceType);
    }
}
