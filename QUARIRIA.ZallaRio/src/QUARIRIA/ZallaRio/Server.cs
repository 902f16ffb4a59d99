namespace QUARIRIA.ZallaRio;

using QUARIRIA.ZallaRio.ConfigPages;
using QUARIRIA.ZallaRio.Serializers;
using QUARIRIA.ZallaRio.Transactions;
using LicenseWebAPI.Local;
using SymCamera;
using SymConfig;
using SymEvents;
using SymVideoServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using WaveVMSApi;

/// <summary>
/// COM registration for the class. With ClassInterfaceType.None, COM clients reach the object only
/// through the interfaces it implements. ICustomQueryInterface is implemented as well, but
/// GetInterface declines every request, so interface lookup falls back to the runtime's standard
/// handling.
/// </summary>
[Guid("2EB0BACB-EBF3-4A03-92AA-2A282E923FB1")]
[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
[ProgId("QUARIRIA.ZallaRio.Server")]
public class Server : IServer, ICustomQueryInterface, IConfigurableObject, IIPConnectionSettings, ISMSItemPropertyBagStorage, IVideoChannelDetailsProvider, IVideoChannelDetailsCollection, IOnlineStatusProvider, IConnect, IOnlineConfiguration, IOfflineMonitoringState, IOfflineMonitoringStateProvider, IImplementedAlarmTypes, IDeviceTxnProviderDetails, IGetDataFromServer, IDisposable
{
    /// <summary>
    /// Version string parsed from the server's Server response header by getSettings. A null or
    /// blank value means no probe has succeeded since the last reset; IsNullOrWhiteSpace treats
    /// both the same. Every online path checks it first. The IPAddress, Username and Password
    /// setters blank it, so the next online call probes again with the new settings.
    /// </summary>
    private string statisticsReportLastVersion;
    /// <summary>
    /// Read once, in the constructor. Save checks this cached value, while StartEventThread asks
    /// the license client again on each call.
    /// </summary>
    private bool _LicenseExpired = false;
    /// <summary>
    /// Background thread that runs EventsThread. It is null whenever monitoring is not running, and
    /// StopOnline resets it to null.
    /// </summary>
    private Thread m_listenThread = null;
    /// <summary>
    /// Stop flag shared between the caller's thread and the event thread. StopOnline sets it;
    /// StartEventThread clears it before starting a thread. The polling loop, the per-camera loops
    /// and the per-event loops read it so they can stop partway through.
    /// </summary>
    private bool needExit = false;
    /// <summary>
    /// A new source is created for each event-thread start. StopOnline cancels it and then drops
    /// it. The loops in EventsThread and the event monitors stop once IsCancellationRequested turns
    /// true.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource = null;
    /// <summary>
    /// Host object that receives every alarm, through GenerateSymmetryEvent. StartEventThread
    /// stores it even when it does not start a thread, and EventsThread stops looping while it is
    /// null.
    /// </summary>
    private IGenerateServerEvent _EventProvider = null;
    /// <summary>
    /// Durations in seconds. EventsThread sleeps one second per tick, so OfflineMonitorInterval
    /// counts ticks. MIN_1 = 60 is the default interval; MIN_5, MIN_10 and MIN_30 work out to 300,
    /// 600 and 1800.
    /// </summary>
    const uint MIN_1 = 60;
    const uint MIN_5 = 5 * MIN_1;
    const uint MIN_10 = 10 * MIN_1;
    const uint MIN_30 = 30 * MIN_1;

    /// <summary>
    /// Sets up the process-wide TLS setting, a default alarm collection and the cached license
    /// state, so the object is usable before Load runs.
    /// </summary>
    public Server()
    {
        // Enable TLS 1.2
        if (ServicePointManager.SecurityProtocol != SecurityProtocolType.SystemDefault)
        {
            // ORs in TLS 1.2 and keeps any protocols that are already enabled. When the setting is
            // SystemDefault it is left alone, so the operating system keeps choosing. The setting
            // belongs to ServicePointManager and applies to the whole process, not only to this
            // object.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }
        // Gives m_alarms a value before Load runs. Load replaces it with the saved or default
        // collection.
        m_alarms = new FensafenWAVEImplementedAlarmTypesCollection();
        // Captured once. If the license expires while the object is alive, Save keeps the old
        // answer until a new Server is constructed.
        _LicenseExpired = LicenseClientFile.GetInstance().IsExpired();
        DebugLog("constructor: License expired= " + _LicenseExpired.ToString());
    }

    /// <summary>
    /// Finalization goes through Dispose, so StopOnline also runs when the object is collected
    /// without an explicit Dispose call.
    /// </summary>
    ~Server()
    {
        this.Dispose();
        DebugLog("Destructor");
    }

    /// <summary>
    /// Dispose only stops monitoring. StopOnline handles a null token and a null thread, so calling
    /// Dispose again, or after the finalizer has run, goes through the same steps.
    /// </summary>
    public void Dispose()
    {
        StopOnline();
        DebugLog("Dispose");
    }

    /// <summary>
    /// Prefixes each trace line with the instance hash code as eight hex digits, so output from
    /// several Server objects can be told apart. For example, hash 255 produces
    /// "[SERVER][000000FF]" followed by the text.
    /// </summary>
    private void DebugLog(String txt)
    {
        Trace.WriteLine("[SERVER][" + this.GetHashCode().ToString("X8") + "]" + txt);
    }

    /// <summary>
    /// Server-level alarm types: online, offline, storage failure and general event. Camera-level
    /// alarms are looked up in each CameraChannel's own collection instead. Load seeds this
    /// collection, Save serializes it, and ImplementedAlarmTypeCollection exposes it to the host.
    /// </summary>
    private SymEvents.ImplementedAlarmTypesCollection m_alarms;

    /// <summary>
    /// Picks the client and the login flow. With "Bearer", WaveRESTClient or WaveSystemApiClient
    /// first fetches a session token. Any other value uses WaveServerAPIClient for camera lists.
    /// getSettings resets it to "Bearer" on each probe and switches it to "Basic" when the server's
    /// major version is "4".
    /// </summary>
    private string authType = "Bearer";

    /// <summary>
    /// Untyped list of CameraChannel objects. The code casts items with "as CameraChannel", and
    /// m_cameras.ToArray(typeof(CameraChannel)) needs every element to be that type. ChannelNumber
    /// is the 1-based position given when a channel is added, and get_Item relies on that
    /// numbering.
    /// </summary>
    private System.Collections.ArrayList m_cameras = new System.Collections.ArrayList();

    /// <summary>
    /// GUID strings of the config page classes the host should show. Entries are written in "B"
    /// format, with braces. Failed connections clear the list, and the license page is then added
    /// back.
    /// </summary>
    private List<String> m_configPages = new List<string>();

    private string m_ipaddress = string.Empty;

    private string m_password = string.Empty;

    private bool m_useonlineconfig = false;

    private string m_username = string.Empty;

    /// <summary>
    /// Starts as true. Load calls DoOnline only when the host has set this to false beforehand.
    /// </summary>
    private bool m_offline = true;


    /// <summary>
    /// Returning NotHandled with ppv set to zero makes the runtime answer the QueryInterface
    /// itself. The out parameter still has to be assigned on every path.
    /// </summary>
    public CustomQueryInterfaceResult GetInterface(ref Guid iid, out IntPtr ppv)
    {
        ppv = IntPtr.Zero;

        // return custom classic COM interface
        return CustomQueryInterfaceResult.NotHandled;
    }

    public int ConfigPageCount
    {
        get
        {
            return m_configPages.Count;
        }
    }

    /// <summary>
    /// Maps a page index to its class GUID string. An index at or past the end returns Guid.Empty
    /// in the default "D" format, which has no braces, unlike the stored entries.
    /// </summary>
    public string get_ConfigPageClass(int index)
    {
        if (index < ConfigPageCount)
        {
            return m_configPages[index];
        }
        else
        {
            return Guid.Empty.ToString();
        }
    }

    public string IPAddress
    {
        get
        {
            return m_ipaddress;
        }
        set
        {
            m_ipaddress = value;
            // A new address invalidates the cached version and auth scheme, so the next online
            // call probes again.
            statisticsReportLastVersion = "";
            DebugLog("IPAddress set:" + m_ipaddress);
        }
    }

    public bool Offline
    {
        get
        {
            // Logs every read, so the trace shows how often the host polls this property.
            DebugLog("Offline get:" + m_offline.ToString());
            return m_offline;
        }
        set
        {
            m_offline = value;
            DebugLog("Offline set:" + m_offline.ToString());
        }
    }

    public string Password
    {
        get
        {
            return m_password;
        }
        set
        {
            m_password = value;
            statisticsReportLastVersion = "";
            // Logs only whether a password is present, never its value.
            DebugLog("Password set:" + (string.IsNullOrEmpty(m_password) ? "" : "****"));
        }
    }

    public string Username
    {
        get
        {
            return m_username;
        }
        set
        {
            m_username = value;
            statisticsReportLastVersion = "";
            DebugLog("Username set:" + m_username);
        }
    }

    /// <summary>
    /// Logs only. Monitoring starts through StartEventThread, not here.
    /// </summary>
    public void StartOnline()
    {
        DebugLog("StartOnline()");
    }

    /// <summary>
    /// Shuts monitoring down. Each of the first three steps falsifies a condition of the
    /// EventsThread loop, so the loop ends at its next check even before the abort arrives.
    /// </summary>
    public void StopOnline()
    {
        needExit = true;
        DebugLog("StopOnline() Enter");
        if (cancellationTokenSource != null)
        {
            cancellationTokenSource.Cancel();
        }
        // This stays false after the stop. A later StartEventThread call therefore goes to
        // StopOnline instead of starting a thread, until the host enables monitoring again.
        OfflineMonitoringEnabled = false;
        if (m_listenThread != null)
        {
            // Raises ThreadAbortException inside the worker; EventsThread catches it and logs it.
            m_listenThread.Abort();
        }
        cancellationTokenSource = null;
        m_listenThread = null;
        DebugLog("StopOnline() Leave");
    }

    /// <summary>
    /// Starts the polling thread only when all of these hold: the license client reports not
    /// expired, UseOnlineConfiguration is false, a provider was passed, and
    /// OfflineMonitoringEnabled is true. In every other case it runs StopOnline. The provider is
    /// stored first, so it is kept even when no thread starts.
    /// </summary>
    public void StartEventThread(IGenerateServerEvent deviceAlarmProvider)
    {
        this._EventProvider = deviceAlarmProvider;
        if (!LicenseClientFile.GetInstance().IsExpired())
        { 
            // Clears any earlier stop request before the new thread checks the flag.
            needExit = false;
            DebugLog("StartEventThread");
            if (UseOnlineConfiguration == false && _EventProvider != null)
            {
                if (this.OfflineMonitoringEnabled)
                {
                    // A fresh source is needed because StopOnline sets the previous one to null,
                    // and the loop condition reads this field.
                    cancellationTokenSource = new CancellationTokenSource();
                    m_listenThread = new Thread(EventsThread);
                    m_listenThread.Start();
                }
                else
                {
                    StopOnline();
                }
            }
            else
            {
                StopOnline();
            }
        }
        else
        {
            StopOnline();
            DebugLog("StartEventThread license expired");
        }
    }

    /// <summary>
    /// Once-a-second loop with a tick counter. On tick 0 and on every tick that is a multiple of
    /// _OfflineMonitorInterval it probes the server again and polls events. With the default of 60,
    /// work runs at ticks 0, 60, 120 and so on, about once a minute plus the time the calls take.
    /// Load turns monitoring off when the interval is 0, so that path never starts the loop with a
    /// zero divisor.
    /// </summary>
    private void EventsThread(object eventObject)
    {
        DebugLog("starting events thread " + Thread.CurrentThread.GetApartmentState().ToString() + " " + Thread.CurrentThread.ManagedThreadId.ToString());
        uint nInterval = 0;
        try
        {
            // Checked once per second. Any of the four conditions ends the loop, and StopOnline
            // changes three of them.
            while (needExit == false 
                && _EventProvider != null 
                && OfflineMonitoringEnabled 
                && cancellationTokenSource.IsCancellationRequested == false)
            {
                // The interval field is read on every tick, so a change takes effect at the next
                // multiple. For example, if it changes from 60 to 30 at tick 45, the next poll
                // runs at tick 60.
                if (nInterval % _OfflineMonitorInterval == 0)
                {
                    // Probes before every poll. A failed probe blanks the version, which sends
                    // EventMonitor_ServerAlaram into its offline branch. A successful probe also
                    // refreshes authType.
                    this.getSettings(m_ipaddress, m_username, m_password);
                    // EventMonitor_ServerAlaram is async void. It hands control back to this loop
                    // at its first await that has not completed, so the loop goes on sleeping
                    // while the HTTP request is in flight.
                    EventMonitor_ServerAlaram();
                }
                nInterval++;
                // This sleep makes one tick equal one second, and that is the unit of
                // OfflineMonitorInterval.
                Thread.Sleep(1000);
            }
        }
        catch (ThreadAbortException tae)
        {
            // Reached when StopOnline aborts the thread. The finally block still logs the end of
            // the thread.
            DebugLog("THREAD ABORT");
        }
        catch (Exception e)
        {
            // Any other exception ends the loop for good. Nothing here restarts it, so monitoring
            // stays off until StartEventThread is called again.
            DebugLog("Event Exception: " + e.ToString());
        }
        finally
        {
            DebugLog("EventsThread end");
        }
    }


    uint _EventMonitorInterval = 5;
    /// <summary>
    /// Compares each local channel with the server's camera list and raises an alarm only when the
    /// channel's status changes. A channel that is missing from the list, or whose status is
    /// neither "Online" nor "Recording", becomes Offline and raises ateVIDEOSIGNALLOST. A listed
    /// "Online" or "Recording" channel becomes Online and raises ateVIDEOSIGNALRESTORED. The status
    /// is updated even when no alarm is sent. An alarm needs its type to be present and enabled in
    /// that camera's own collection and a non-null SourceObject.
    /// </summary>
    private void EventMonitor_Cameras()
    {
        // No version means no successful probe, so no request is made.
        if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
        {
            if (authType == "Bearer")
            {
                // The Bearer flow needs a session token before any data call, so
                // GetSessionTokenClient runs before the device list is requested.
                WaveRESTClient waveClient = new WaveRESTClient(m_ipaddress, m_username, m_password, "Bearer", "https");
                waveClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                waveClient.GetSessionTokenClient();
                GetDeviceRecordsResult cameras = waveClient.getDeviceRecordsClient();
                DebugLog("EventMonitor_Cameras:" + cameras.ErrorMessage);
                // If the request fails or returns no device list, every channel keeps its current
                // status. Channels are marked offline one by one only after a successful reply.
                if (cameras.Error == 0 && cameras.Devices != null)
                {
                    // needExit is checked for each camera, so a stop request cuts the scan short.
                    // Channels not yet reached keep their old status.
                    for (int i = 0; needExit == false && i < m_cameras.Count; i++)
                    {
                        CameraChannel video = m_cameras[i] as CameraChannel;
                        // Stored channel IDs have no braces (Connect trims them), while server IDs
                        // have them, so the local ID is wrapped before comparing. The comparison
                        // is case-sensitive here, whereas Connect lowercases both sides.
                        String id = video.VideoChannel.WithBrackets();
                        // SingleOrDefault returns null when no record matches and throws
                        // InvalidOperationException when two records share the same id.
                        GetDeviceRecordResponse camera = cameras.Devices.SingleOrDefault(x => x.id == id);
                        if (camera == null)
                        {
                            // Raising the alarm only on a status change means a channel that stays
                            // offline produces one ateVIDEOSIGNALLOST, not one on every poll.
                            if (video.OnlineStatus != OnlineStatusEnum.Offline)
                            {
                                video.OnlineStatus = OnlineStatusEnum.Offline;
                                IImplementedAlarmTypeInfo alarmTypeInfo = video.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    if (video.SourceObject != null)
                                    {
                                        AlarmInfo alarmInfo = new AlarmInfo();
                                        alarmInfo.AdditionalDisplayText = "";
                                        alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                        alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                        alarmInfo.ResetAlarm = true;
                                        alarmInfo.obj = video.SourceObject;
                                        alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                        alarmInfo.channelNumber = video.ChannelNumber;
                                        this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                    }
                                }
                            }
                        }
                        else if (camera.status == "Online" || camera.status == "Recording") // Online
                        {
                            // ateVIDEOSIGNALRESTORED fires only when the channel moves to Online,
                            // which pairs it with the earlier lost alarm for the same channel.
                            if (video.OnlineStatus != OnlineStatusEnum.Online)
                            {
                                video.OnlineStatus = OnlineStatusEnum.Online;
                                IImplementedAlarmTypeInfo alarmTypeInfo = video.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    if (video.SourceObject != null)
                                    {
                                        AlarmInfo alarmInfo = new AlarmInfo();
                                        alarmInfo.AdditionalDisplayText = "";
                                        alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALRESTORED;
                                        alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                        alarmInfo.ResetAlarm = true;
                                        alarmInfo.obj = video.SourceObject;
                                        alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                        alarmInfo.channelNumber = video.ChannelNumber;
                                        this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any status string other than "Online" or "Recording" counts as
                            // offline and follows the same single-transition rule as a missing
                            // camera.
                            if (video.OnlineStatus != OnlineStatusEnum.Offline)
                            {
                                video.OnlineStatus = OnlineStatusEnum.Offline;
                                IImplementedAlarmTypeInfo alarmTypeInfo = video.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    if (video.SourceObject != null)
                                    {
                                        AlarmInfo alarmInfo = new AlarmInfo();
                                        alarmInfo.AdditionalDisplayText = "";
                                        alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                        alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                        alarmInfo.ResetAlarm = true;
                                        alarmInfo.obj = video.SourceObject;
                                        alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                        alarmInfo.channelNumber = video.ChannelNumber;
                                        this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Used when authType is not "Bearer", which getSettings sets for major version 4.
                // This client sends credentials directly and needs no token step. The per-channel
                // logic below matches the Bearer branch.
                WaveServerAPIClient client = new WaveServerAPIClient(m_ipaddress, m_username, m_password, authType, "https");
                getCamerasExResult cameras = client.getCamerasEx("");
                DebugLog("EventMonitor_Cameras:" + cameras.ErrorMessage);
                if (cameras.Error == 0 && cameras.Cameras != null)
                {
                    for (int i = 0; needExit == false && i < m_cameras.Count; i++)
                    {
                        CameraChannel video = m_cameras[i] as CameraChannel;
                        String id = video.VideoChannel.WithBrackets();
                        // Same bracketed, case-sensitive id match as in the Bearer branch.
                        getCameraExDto camera = cameras.Cameras.SingleOrDefault(x => x.id == id);
                        if (camera == null)
                        {
                            // Same transition rule as the Bearer branch: only a change of status
                            // raises an alarm.
                            if (video.OnlineStatus != OnlineStatusEnum.Offline)
                            {
                                video.OnlineStatus = OnlineStatusEnum.Offline;
                                IImplementedAlarmTypeInfo alarmTypeInfo = video.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    if (video.SourceObject != null)
                                    {
                                        AlarmInfo alarmInfo = new AlarmInfo();
                                        alarmInfo.AdditionalDisplayText = "";
                                        alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                        alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                        alarmInfo.ResetAlarm = true;
                                        alarmInfo.obj = video.SourceObject;
                                        alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                        alarmInfo.channelNumber = video.ChannelNumber;
                                        this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                    }
                                }
                            }
                        }
                        else if (camera.status == "Online" || camera.status == "Recording") // Online
                        {
                            // A channel that is already Online raises nothing here.
                            if (video.OnlineStatus != OnlineStatusEnum.Online)
                            {
                                video.OnlineStatus = OnlineStatusEnum.Online;
                                IImplementedAlarmTypeInfo alarmTypeInfo = video.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    if (video.SourceObject != null)
                                    {
                                        AlarmInfo alarmInfo = new AlarmInfo();
                                        alarmInfo.AdditionalDisplayText = "";
                                        alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALRESTORED;
                                        alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                        alarmInfo.ResetAlarm = true;
                                        alarmInfo.obj = video.SourceObject;
                                        alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                        alarmInfo.channelNumber = video.ChannelNumber;
                                        this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other status, once again, counts as offline.
                            if (video.OnlineStatus != OnlineStatusEnum.Offline)
                            {
                                video.OnlineStatus = OnlineStatusEnum.Offline;
                                IImplementedAlarmTypeInfo alarmTypeInfo = video.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    if (video.SourceObject != null)
                                    {
                                        AlarmInfo alarmInfo = new AlarmInfo();
                                        alarmInfo.AdditionalDisplayText = "";
                                        alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                        alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                        alarmInfo.ResetAlarm = true;
                                        alarmInfo.obj = video.SourceObject;
                                        alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                        alarmInfo.channelNumber = video.ChannelNumber;
                                        this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void getEventsURL(String received, DateTime? dtFrom, DateTime? dtTo = null, string cameraId = null, enumEventType? eventType = null, enumEventActionType? actionType = null, string ruleId = null, int limit = 50)
    {
    }
    /// <summary>
    /// Start of the next event query window, in local time. At construction it is set 10 seconds
    /// back, so the first poll picks up recent events. After each successful poll it moves to just
    /// past the newest event seen.
    /// </summary>
    DateTime dtEventReadStart = DateTime.Now.AddSeconds(-10);
    /// <summary>
    /// End of the query window. Each poll resets it to the current time minus 1 ms before making
    /// the request.
    /// </summary>
    DateTime dtEventReadEnd = DateTime.Now.AddMilliseconds(-1);
    /// <summary>
    /// Polls the server event log for the window from dtEventReadStart to dtEventReadEnd and turns
    /// results into server-level alarms. A successful reply moves the server to Online (alarm on
    /// transition only) and handles storageFailure, cameraIpConflict and networkIssue events. An
    /// error reply moves the server to Offline. A missing version string also forces Offline.
    /// Exceptions are logged and leave both the window and the status as they were.
    /// </summary>
    private async void EventMonitor_ServerAlaram()
    {
        if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
        {
            // The end is fixed before the request goes out, so events stamped after this moment
            // fall into the next window.
            dtEventReadEnd = DateTime.Now.AddMilliseconds(-1);
            try
            {
                CameraChannel[] cameras = (CameraChannel[])m_cameras.ToArray(typeof(CameraChannel));
                WaveSystemApiClient waveSystemClient = new WaveSystemApiClient(m_ipaddress, m_username, m_password, authType, "https");
                waveSystemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);

                if (authType == "Bearer")
                {
                    // With Bearer auth, the session token has to be in place before
                    // getEventsAsync. Basic auth sends credentials with each call.
                    await waveSystemClient.GetSessionTokenAsync();
                }
                getEventsEC2Result getEventsEC2Result = await waveSystemClient.getEventsAsync(dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);
                if (getEventsEC2Result.Error == 0)
                {
                    this.getEventsURL($"Event: Size:{getEventsEC2Result.Response.reply.Length.ToString()} ", dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);
                    // No online alarm is raised during shutdown. The status field still stays as
                    // it was in that case.
                    if (m_onlineStatus != OnlineStatusEnum.Online && needExit == false)
                    {
                        m_onlineStatus = OnlineStatusEnum.Online;
                        IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVERONLINE);
                        if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                        {
                            AlarmInfo alarmInfo = new AlarmInfo();
                            alarmInfo.AdditionalDisplayText = "";
                            alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVERONLINE;
                            alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                            alarmInfo.ResetAlarm = true;
                            alarmInfo.obj = this;
                            alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                            alarmInfo.channelNumber = 0;
                            this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                        }
                    }
                    // Tracks the newest event time seen, starting from the window start converted
                    // to UTC. With no events, the start moves forward only 1 ms, so the next
                    // window still covers the same span and grows with each tick until an event
                    // arrives.
                    DateTime dtLastTime = dtEventReadStart.ToUniversalTime();
                    if (getEventsEC2Result.Response != null && getEventsEC2Result.Response.reply != null)
                    {
                        foreach (getEventDto alarm in getEventsEC2Result.Response.reply)
                        {
                            // Stops handling further events once a stop is requested. The window
                            // start is still moved to the newest event handled so far.
                            if (needExit || cancellationTokenSource.IsCancellationRequested)
                            {
                                break;
                            }
                            // A timestamp that does not parse as a long throws FormatException.
                            // The catch below then ends this poll before the window moves, so the
                            // next tick asks for the same span again.
                            DateTime DateTimeOfTxn = WaveVMSApi.Utility.UtcMsToUtcDateTime(long.Parse(alarm.eventParams.eventTimestampUsec));
                            // Keeps the maximum rather than the last value, so the order of the
                            // reply does not matter.
                            if (dtLastTime < DateTimeOfTxn)
                            {
                                dtLastTime = DateTimeOfTxn;
                            }
                            // The event type is compared with the enum member name as a string, so
                            // the match is exact and case-sensitive.
                            if (alarm.eventParams.eventType == enumEventType.storageFailure.ToString())
                            {
                                IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateSTORAGEFAILURE);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled && needExit == false)
                                {
                                    AlarmInfo alarmInfo = new AlarmInfo();
                                    alarmInfo.AdditionalDisplayText = "";
                                    // Display text is the caption, then a newline, then the
                                    // description, with the newline only when both are present.
                                    // For example, caption "Disk" and description "Full" give
                                    // "Disk" + NewLine + "Full"; description alone gives "Full".
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                    {
                                        alarmInfo.AdditionalDisplayText = alarm.eventParams.caption;
                                    }
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                    {
                                        alarmInfo.AdditionalDisplayText += ((alarmInfo.AdditionalDisplayText.Length > 0) ? System.Environment.NewLine : "") +
                                            alarm.eventParams.description;
                                    }
                                    alarmInfo.alarmType = AlarmTypeEnum.ateSTORAGEFAILURE;
                                    alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmInfo.ResetAlarm = true;
                                    alarmInfo.obj = this;
                                    // Uses the server's event time, not the current time, so
                                    // alarms that arrive late keep their real order.
                                    alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                    alarmInfo.channelNumber = 0;
                                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.cameraIpConflict.ToString())
                            {
                                // IP-conflict and network events both map to ateGENERALEVENT. Load
                                // disables that type when it seeds a new collection, so these stay
                                // silent until someone enables it.
                                IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled && needExit == false)
                                {
                                    AlarmInfo alarmInfo = new AlarmInfo();
                                    alarmInfo.AdditionalDisplayText = "";
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                    {
                                        alarmInfo.AdditionalDisplayText = alarm.eventParams.caption;
                                    }
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                    {
                                        alarmInfo.AdditionalDisplayText += ((alarmInfo.AdditionalDisplayText.Length > 0) ? System.Environment.NewLine : "") +
                                            alarm.eventParams.description;
                                    }
                                    alarmInfo.alarmType = AlarmTypeEnum.ateGENERALEVENT;
                                    alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmInfo.ResetAlarm = true;
                                    alarmInfo.obj = this;
                                    alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                    alarmInfo.channelNumber = 0;
                                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.networkIssue.ToString())
                            {
                                IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled && needExit == false)
                                {
                                    AlarmInfo alarmInfo = new AlarmInfo();
                                    alarmInfo.AdditionalDisplayText = "";
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                    {
                                        alarmInfo.AdditionalDisplayText = alarm.eventParams.caption;
                                    }
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                    {
                                        alarmInfo.AdditionalDisplayText += ((alarmInfo.AdditionalDisplayText.Length > 0) ? System.Environment.NewLine : "") +
                                            alarm.eventParams.description;
                                    }
                                    alarmInfo.alarmType = AlarmTypeEnum.ateGENERALEVENT;
                                    alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmInfo.ResetAlarm = true;
                                    alarmInfo.obj = this;
                                    alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                    alarmInfo.channelNumber = 0;
                                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                }
                            }
                        }
                    }
                    // Next start = newest event + 1 ms, converted back to local time to match
                    // DateTime.Now. For example, if the newest event is 10:00:05.250 local time,
                    // the next window starts at 10:00:05.251, so that event is not read again.
                    dtEventReadStart = dtLastTime.AddMilliseconds(1).ToLocalTime();
                }
                else
                {
                    // On an error reply the window is left as it was, so the same span is
                    // requested again on the next poll.
                    this.getEventsURL($"Event: Error={getEventsEC2Result.ErrorMessage} ", dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);
                    if (m_onlineStatus != OnlineStatusEnum.Offline)
                    {
                        // The offline alarm fires only on the transition from a different status.
                        m_onlineStatus = OnlineStatusEnum.Offline;
                        IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVEROFFLINE);
                        if (alarmTypeInfo != null && alarmTypeInfo.Enabled && needExit == false)
                        {
                            AlarmInfo alarmInfo = new AlarmInfo();
                            alarmInfo.AdditionalDisplayText = "";
                            alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVEROFFLINE;
                            alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                            alarmInfo.ResetAlarm = true;
                            alarmInfo.obj = this;
                            alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                            alarmInfo.channelNumber = 0;
                            this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Network or parsing failures end up here without changing m_onlineStatus. Only an
                // explicit error result or a missing version changes the server to Offline.
                DebugLog($"EventMonitor_EventAlarm: Error {ex.Message}");
            }
        }
        else
        {
            // A blank version means the probe in EventsThread failed just before this call, so the
            // server is reported offline without trying a request.
            if (m_onlineStatus != OnlineStatusEnum.Offline)
            {
                m_onlineStatus = OnlineStatusEnum.Offline;
                IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVEROFFLINE);
                if (alarmTypeInfo != null && alarmTypeInfo.Enabled && needExit == false)
                {
                    AlarmInfo alarmInfo = new AlarmInfo();
                    alarmInfo.AdditionalDisplayText = "";
                    alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVEROFFLINE;
                    alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                    alarmInfo.ResetAlarm = true;
                    alarmInfo.obj = this;
                    alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                    alarmInfo.channelNumber = 0;
                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                }
            }
        }
    }

    /// <summary>
    /// Same window, status and server-event handling as EventMonitor_ServerAlaram, plus camera
    /// events matched to local channels: motion start, camera disconnect, and the two analytics
    /// event kinds. Unlike that method, it does not check needExit before raising alarms and does
    /// nothing when the version is blank. It reads and advances the same dtEventReadStart and
    /// dtEventReadEnd fields, so running both would split the event stream between them.
    /// </summary>
    private async void EventMonitor_EventAlarm()
    {
        if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
        {
            dtEventReadEnd = DateTime.Now.AddMilliseconds(-1);
            try
            {
                // A snapshot of the channels, so the per-event lookups below see a fixed list
                // while the loop runs.
                CameraChannel[] cameras = (CameraChannel[])m_cameras.ToArray(typeof(CameraChannel));

                WaveSystemApiClient waveSystemClient = new WaveSystemApiClient(m_ipaddress, m_username, m_password, authType, "https");
                waveSystemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);

                if (authType == "Bearer")
                {
                    await waveSystemClient.GetSessionTokenAsync();
                }
                getEventsEC2Result getEventsEC2Result = await waveSystemClient.getEventsAsync(dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);
                if (getEventsEC2Result.Error == 0)
                {
                    this.getEventsURL($"Event: Size:{getEventsEC2Result.Response.reply.Length.ToString()} ", dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);
                    // The online alarm fires only on the transition to Online.
                    if (m_onlineStatus != OnlineStatusEnum.Online)
                    {
                        m_onlineStatus = OnlineStatusEnum.Online;
                        IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVERONLINE);
                        if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                        {
                            AlarmInfo alarmInfo = new AlarmInfo();
                            alarmInfo.AdditionalDisplayText = "";
                            alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVERONLINE;
                            alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                            alarmInfo.ResetAlarm = true;
                            alarmInfo.obj = this;
                            alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                            alarmInfo.channelNumber = 0;
                            this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                        }
                    }
                    // Same tracking of the newest event time as in EventMonitor_ServerAlaram.
                    DateTime dtLastTime = dtEventReadStart.ToUniversalTime();
                    if (getEventsEC2Result.Response != null && getEventsEC2Result.Response.reply != null)
                    {
                        foreach (getEventDto alarm in getEventsEC2Result.Response.reply)
                        {
                            if (needExit || cancellationTokenSource.IsCancellationRequested)
                            {
                                break;
                            }
                            // Same timestamp parse. A bad value ends the poll through the catch,
                            // and the window does not move.
                            DateTime DateTimeOfTxn = WaveVMSApi.Utility.UtcMsToUtcDateTime(Int64.Parse(alarm.eventParams.eventTimestampUsec));
                            if (dtLastTime < DateTimeOfTxn)
                            {
                                dtLastTime = DateTimeOfTxn;
                            }
                            if (alarm.eventParams.eventType == enumEventType.cameraMotionStarted.ToString())
                            {
                                // Server resource IDs come with braces; they are trimmed to match
                                // the stored VideoChannel form. An event for a camera that is not
                                // in the local list is skipped.
                                String id = alarm.eventParams.eventResourceId.TrimBrackets();

                                CameraChannel camera = cameras.SingleOrDefault(x => x.VideoChannel == id);
                                if (camera != null)
                                {
                                    // Camera alarms are looked up in the channel's own alarm
                                    // collection, not in the server-level m_alarms.
                                    IImplementedAlarmTypeInfo alarmTypeInfo = camera.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateMOTIONALARM);
                                    if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                    {
                                        if (camera.SourceObject != null)
                                        {
                                            DebugLog($"EventMonitor_EventAlarm: {alarm.eventParams.eventType,24}/{id}/{camera.DisplayText} alarm add");
                                            AlarmInfo alarmInfo = new AlarmInfo();
                                            alarmInfo.AdditionalDisplayText = "";
                                            alarmInfo.alarmType = AlarmTypeEnum.ateMOTIONALARM;
                                            alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                            alarmInfo.ResetAlarm = true;
                                            alarmInfo.obj = camera.SourceObject;
                                            alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                            alarmInfo.channelNumber = camera.ChannelNumber;
                                            this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                        }
                                    }
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.storageFailure.ToString())
                            {
                                // Storage failures are handled as in EventMonitor_ServerAlaram,
                                // without the needExit check.
                                IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateSTORAGEFAILURE);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    AlarmInfo alarmInfo = new AlarmInfo();
                                    alarmInfo.AdditionalDisplayText = "";
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                    {
                                        alarmInfo.AdditionalDisplayText = alarm.eventParams.caption;
                                    }
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                    {
                                        alarmInfo.AdditionalDisplayText += ((alarmInfo.AdditionalDisplayText.Length > 0) ? System.Environment.NewLine : "") +
                                            alarm.eventParams.description;
                                    }
                                    alarmInfo.alarmType = AlarmTypeEnum.ateSTORAGEFAILURE;
                                    alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmInfo.ResetAlarm = true;
                                    alarmInfo.obj = this;
                                    alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                    alarmInfo.channelNumber = 0;
                                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.cameraIpConflict.ToString())
                            {
                                // Both this branch and the networkIssue branch use the
                                // server-level ateGENERALEVENT type.
                                IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    AlarmInfo alarmInfo = new AlarmInfo();
                                    alarmInfo.AdditionalDisplayText = "";
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                    {
                                        alarmInfo.AdditionalDisplayText = alarm.eventParams.caption;
                                    }
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                    {
                                        alarmInfo.AdditionalDisplayText += ((alarmInfo.AdditionalDisplayText.Length > 0) ? System.Environment.NewLine : "") +
                                            alarm.eventParams.description;
                                    }
                                    alarmInfo.alarmType = AlarmTypeEnum.ateGENERALEVENT;
                                    alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmInfo.ResetAlarm = true;
                                    alarmInfo.obj = this;
                                    alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                    alarmInfo.channelNumber = 0;
                                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.networkIssue.ToString())
                            {
                                IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT);
                                if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                {
                                    AlarmInfo alarmInfo = new AlarmInfo();
                                    alarmInfo.AdditionalDisplayText = "";
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                    {
                                        alarmInfo.AdditionalDisplayText = alarm.eventParams.caption;
                                    }
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                    {
                                        alarmInfo.AdditionalDisplayText += ((alarmInfo.AdditionalDisplayText.Length > 0) ? System.Environment.NewLine : "") +
                                            alarm.eventParams.description;
                                    }
                                    alarmInfo.alarmType = AlarmTypeEnum.ateGENERALEVENT;
                                    alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmInfo.ResetAlarm = true;
                                    alarmInfo.obj = this;
                                    alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                    alarmInfo.channelNumber = 0;
                                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.cameraDisconnect.ToString())
                            {
                                // A disconnect raises ateVIDEOSIGNALLOST for every such event. It
                                // does not check or change the channel's OnlineStatus the way
                                // EventMonitor_Cameras does.
                                String id = alarm.eventParams.eventResourceId.TrimBrackets();
                                CameraChannel camera = cameras.SingleOrDefault(x => x.VideoChannel == id);
                                if (camera != null)
                                {
                                    IImplementedAlarmTypeInfo alarmTypeInfo = camera.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                    if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                    {
                                        if (camera.SourceObject != null)
                                        {
                                            AlarmInfo alarmInfo = new AlarmInfo();
                                            alarmInfo.AdditionalDisplayText = "";
                                            alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                            alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                            alarmInfo.ResetAlarm = true;
                                            alarmInfo.obj = camera.SourceObject;
                                            alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                            alarmInfo.channelNumber = camera.ChannelNumber;
                                            this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                        }
                                    }
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.analyticsSdkObjectDetected.ToString())  // Object
                            {
                                String id = alarm.eventParams.eventResourceId.TrimBrackets();
                                CameraChannel camera = cameras.SingleOrDefault(x => x.VideoChannel == id);
                                if (camera != null)
                                {
                                    // An object event without an inputPortId raises nothing.
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.inputPortId))
                                    {
                                        String additionalText = "";
                                        // The lowercased port id is checked against keywords in a
                                        // fixed order, and the first match sets the label. "mask"
                                        // comes before "face", so "face_mask" is labelled "Face
                                        // mask detection". An id with no keyword gives an empty
                                        // label, but the alarm is still raised.
                                        String eventType = alarm.eventParams.inputPortId.ToLower();
                                        if (eventType.Contains("person"))
                                        {
                                            additionalText = "Person";
                                        }
                                        else if (eventType.Contains("vehicle"))
                                        {
                                            additionalText = "Vehicle";
                                        }
                                        else if (eventType.Contains("car"))
                                        {
                                            additionalText = "Car";
                                        }
                                        else if (eventType.Contains("bike"))
                                        {
                                            additionalText = "Bike";
                                        }
                                        else if (eventType.Contains("bus"))
                                        {
                                            additionalText = "Bus";
                                        }
                                        else if (eventType.Contains("truck"))
                                        {
                                            additionalText = "Truck";
                                        }
                                        else if (eventType.Contains("mask"))
                                        {
                                            additionalText = "Face mask detection";
                                        }
                                        else if (eventType.Contains("face"))
                                        {
                                            additionalText = "Face";
                                        }
                                        else if (eventType.Contains("license"))
                                        {
                                            additionalText = "License Plate";
                                        }
                                        // The label, caption and description are joined with
                                        // newlines, and any empty part is skipped. For example,
                                        // label "Person" with caption "Zone A" gives "Person" +
                                        // NewLine + "Zone A".
                                        if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                        {
                                            additionalText += ((additionalText.Length > 0) ? System.Environment.NewLine : "") +
                                                alarm.eventParams.caption;
                                        }
                                        if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                        {
                                            additionalText += ((additionalText.Length > 0) ? System.Environment.NewLine : "") +
                                                alarm.eventParams.description;
                                        }
                                        if (alarm.eventParams.attributes != null)
                                        {
                                            // A newline is added before the attribute loop and
                                            // again before each attribute, which leaves a blank
                                            // line ahead of the first attribute. For example,
                                            // "Person" with one attribute color=red gives
                                            // "Person", NewLine, NewLine, "color: red".
                                            additionalText += (additionalText.Length > 0) ? System.Environment.NewLine : "";
                                            foreach (EventAttribute attributes in alarm.eventParams.attributes)
                                            {
                                                additionalText += (additionalText.Length > 0) ? System.Environment.NewLine : "";
                                                additionalText += attributes.name + ": " + attributes.value;
                                            }
                                        }
                                        // Every object detection maps to ateANALYTICALARM,
                                        // whatever the label. The label changes only the display
                                        // text.
                                        IImplementedAlarmTypeInfo alarmTypeInfo = camera.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateANALYTICALARM);
                                        if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                        {
                                            if (camera.SourceObject != null)
                                            {
                                                AlarmInfo alarmInfo = new AlarmInfo();
                                                alarmInfo.AdditionalDisplayText = additionalText;
                                                alarmInfo.alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                                alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                alarmInfo.ResetAlarm = true;
                                                alarmInfo.obj = camera.SourceObject;
                                                alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                                alarmInfo.channelNumber = camera.ChannelNumber;
                                                this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (alarm.eventParams.eventType == enumEventType.analyticsSdkEvent.ToString())  // Event
                            {
                                String id = alarm.eventParams.eventResourceId.TrimBrackets();
                                CameraChannel camera = cameras.SingleOrDefault(x => x.VideoChannel == id);
                                if (camera != null)
                                {
                                    if (!string.IsNullOrWhiteSpace(alarm.eventParams.inputPortId))
                                    {
                                        String additionalText = "";
                                        // Every branch of the keyword chain below assigns a type
                                        // other than ateNONE, including the final else. So in this
                                        // branch the check at the end always passes.
                                        AlarmTypeEnum alarmtype = AlarmTypeEnum.ateNONE;

                                        // Text assembly is the same as in the object branch,
                                        // except that no label comes first.
                                        if (!string.IsNullOrWhiteSpace(alarm.eventParams.caption))
                                        {
                                            additionalText = alarm.eventParams.caption;
                                        }
                                        if (!string.IsNullOrWhiteSpace(alarm.eventParams.description))
                                        {
                                            additionalText += ((additionalText.Length > 0) ? System.Environment.NewLine : "") +
                                                alarm.eventParams.description;
                                        }
                                        if (alarm.eventParams.attributes != null)
                                        {
                                            additionalText += (additionalText.Length > 0) ? System.Environment.NewLine : "";
                                            foreach (EventAttribute attributes in alarm.eventParams.attributes)
                                            {
                                                additionalText += (additionalText.Length > 0) ? System.Environment.NewLine : "";
                                                additionalText += attributes.name + ": " + attributes.value;
                                            }
                                        }
                                        // The first matching keyword in this order decides the
                                        // alarm type. "tamper" wins over everything else. "appear"
                                        // and "enter" both give ateOBJECTENTERAREA. "passing"
                                        // gives ateTRIPWIRE. For example, "zone.exit" matches
                                        // nothing earlier and gives ateOBJECTEXITAREA, and
                                        // "loitering" gives ateLOITERING. Because these are
                                        // substring tests, an id containing a word such as "car"
                                        // inside a longer word matches that earlier keyword.
                                        String eventType = alarm.eventParams.inputPortId.ToLower();
                                        if (eventType.Contains("tamper")) {
                                            alarmtype = AlarmTypeEnum.ateVIDEOTAMPER;
                                        }
                                        else if (eventType.Contains("person"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("vehicle"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("car"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("bike"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("bus"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("truck"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("mask"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("face"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("motion"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateMOTIONALARM;
                                        }
                                        else if (eventType.Contains("loiter"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateLOITERING;
                                        }
                                        else if (eventType.Contains("appear"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateOBJECTENTERAREA;
                                        }
                                        else if (eventType.Contains("enter"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateOBJECTENTERAREA;
                                        }
                                        else if (eventType.Contains("exit"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateOBJECTEXITAREA;
                                        }
                                        else if (eventType.Contains("intrusion"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("license"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (eventType.Contains("passing"))
                                        {
                                            alarmtype = AlarmTypeEnum.ateTRIPWIRE;
                                        }
                                        else
                                        {
                                            // Unknown port ids still raise an alarm, as a generic
                                            // analytic alarm.
                                            alarmtype = AlarmTypeEnum.ateANALYTICALARM;
                                        }

                                        if (alarmtype != AlarmTypeEnum.ateNONE)
                                        {
                                            // The chosen type must be present and enabled in this
                                            // camera's own collection. Otherwise the event is
                                            // dropped without logging.
                                            IImplementedAlarmTypeInfo alarmTypeInfo = camera.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(alarmtype);
                                            if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                                            {
                                                if (camera.SourceObject != null)
                                                {
                                                    AlarmInfo alarmInfo = new AlarmInfo();
                                                    alarmInfo.AdditionalDisplayText = additionalText;
                                                    alarmInfo.alarmType = alarmtype;
                                                    alarmInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                    alarmInfo.ResetAlarm = true;
                                                    alarmInfo.obj = camera.SourceObject;
                                                    alarmInfo.dateTimeofTxnInUTC = DateTimeOfTxn;
                                                    alarmInfo.channelNumber = camera.ChannelNumber;
                                                    this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Moves the window past the newest event, the same way as in
                    // EventMonitor_ServerAlaram.
                    dtEventReadStart = dtLastTime.AddMilliseconds(1).ToLocalTime();
                }
                else
                {
                    // Error replies leave the window unchanged and can move the server to Offline.
                    this.getEventsURL($"Event: Error={getEventsEC2Result.ErrorMessage} ", dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);
                    if (m_onlineStatus != OnlineStatusEnum.Offline)
                    {
                        m_onlineStatus = OnlineStatusEnum.Offline;
                        IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVEROFFLINE);
                        if (alarmTypeInfo != null && alarmTypeInfo.Enabled)
                        {
                            AlarmInfo alarmInfo = new AlarmInfo();
                            alarmInfo.AdditionalDisplayText = "";
                            alarmInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVEROFFLINE;
                            alarmInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                            alarmInfo.ResetAlarm = true;
                            alarmInfo.obj = this;
                            alarmInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                            alarmInfo.channelNumber = 0;
                            this._EventProvider.GenerateSymmetryEvent(alarmInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog($"EventMonitor_EventAlarm: Error {ex.Message}");
            }
        }
    }

    /// <summary>
    /// Restores state from the host's property bag in a fixed order: monitor interval, alarm types,
    /// then the channel list. It then either goes online (when Offline is false) or adds the
    /// license page (when online configuration is on). It returns at once for a null bag, leaving
    /// the current state untouched.
    /// </summary>
    public void Load(ISMSItemPropertyBag propertyBag)
    {
        DebugLog("Load Start" + ((propertyBag == null) ? "propertyBag null" : ""));
        if (propertyBag == null)
        {
            return;
        }
        // Logs every stored property by position before any of them is interpreted.
        for (int i = 0; i < propertyBag.Count; i++)
        {
            string name = propertyBag[i];
            object value = propertyBag.get_PropertyValue(i);
            DebugLog($"Load: {name}={value.ToString()}");
        }
        // LOAD OfflineMonitorInterval From Propertybag, value is Secs
        dynamic objOfflineMonitorInterval = propertyBag.Read("OfflineMonitorInterval");
        if (objOfflineMonitorInterval != null)
        {
            // A missing entry keeps the current interval, which is 60 seconds unless it was set
            // earlier.
            OfflineMonitorInterval = (uint)objOfflineMonitorInterval;
        }
        // Zero turns monitoring off. StartEventThread then calls StopOnline instead of starting a
        // thread, so EventsThread never divides by zero on this path.
        if (OfflineMonitorInterval == 0)
        {
            OfflineMonitoringEnabled = false;
        }
        // LOAD ALERTS FROM PROPERTY BAG
        dynamic typeMap = propertyBag.Read("Alarms");
        if (typeMap != null)
        {
            // Deserializes into a new FensafenWAVEImplementedAlarmTypesCollection. The null check
            // after it covers a deserializer that returns nothing.
            this.m_alarms = ListSerializer<AlarmTypeInfoListSerializer, SymEvents.IImplementedAlarmTypesCollection>.Deserialize(typeMap, new FensafenWAVEImplementedAlarmTypesCollection());
        }
        if (this.m_alarms == null)
        {   // Not found, use default values
            this.m_alarms = new FensafenWAVEImplementedAlarmTypesCollection();
        }
        DebugLog("AlarmsCount=" + this.m_alarms.Count);
        // An empty collection is seeded with the four server-level types the event monitors look
        // up. ateGENERALEVENT is disabled, so IP-conflict and network events stay silent by
        // default.
        if (this.m_alarms.Count == 0)
        {
            this.m_alarms.Add(AlarmTypeEnum.ateVIDEOSERVERONLINE);
            this.m_alarms.Add(AlarmTypeEnum.ateVIDEOSERVEROFFLINE);
            this.m_alarms.Add(AlarmTypeEnum.ateSTORAGEFAILURE);
            this.m_alarms.Add(AlarmTypeEnum.ateGENERALEVENT);
            IImplementedAlarmTypeInfo alarmTypeInfo = this.m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT);
            if (alarmTypeInfo != null)
            {
                alarmTypeInfo.Enabled = false;
            }
        }
        //Load VidChannel
        m_cameras.Clear();
        // Channels are stored as one colon-separated string of IDs. Each ID starts out Offline and
        // gets ChannelNumber equal to its position from 1. For example, "a:b:c" gives channels 1,
        // 2 and 3. The list is cleared just before this, so the saved value replaces any channels
        // already held.
        dynamic VideoChannels = propertyBag.Read("VideoChannels");
        if (VideoChannels != null)
        {
            string channels = VideoChannels;
            if (channels != null && channels != "")
            {
                string[] vc = channels.Split(':');
                DebugLog("LoadVidChannels: " + channels + " => " + vc.Length);
                foreach (string vid in vc)
                {
                    CameraChannel val = new CameraChannel();
                    val.VideoChannel = vid;
                    val.DisplayText = vid;
                    val.ChannelNumber = m_cameras.Count + 1;
                    val.OnlineStatus = OnlineStatusEnum.Offline;
                    m_cameras.Add(val);
                }
            }
        }

        DebugLog("Load End");
        // Offline is usually set by the host before Load. When it is false, DoOnline contacts the
        // server at once, updates channel names and status, and rebuilds the page list.
        if (m_offline == false)
        {
            DoOnline();
        }
        else if (m_useonlineconfig && !m_configPages.Contains(ConfigPage.LicenseManagePage))
        {
            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
        }
        // Logs the final enable state of each server-level alarm type after loading or seeding.
        for (int i = 0; i < m_alarms.Count; i++)
        {
            IImplementedAlarmTypeInfo alarmTypeInfo = m_alarms[i];
            DebugLog($"{alarmTypeInfo.ImplementedAlarmType} enable={alarmTypeInfo.Enabled}");
        }
    }

    /// <summary>
    /// Needs an address, a username and a password; otherwise it marks the server Offline and
    /// clears the pages. If the probe succeeds, it marks the server Online and uses the camera list
    /// to update names and status of channels already held. It adds no channels; Connect does that.
    /// A failed camera request sets Offline and clears the pages. Every path ends by making sure
    /// the license page is listed.
    /// </summary>
    private void DoOnline()
    {
        if ((!string.IsNullOrWhiteSpace(m_ipaddress)) && (!string.IsNullOrWhiteSpace(m_username)) && (!string.IsNullOrWhiteSpace(m_password)))
        {
            // Probes only when no version is cached, so repeated calls with unchanged settings
            // skip the extra request.
            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                this.getSettings(m_ipaddress, m_username, m_password);
            }
            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                // In the Bearer path, ServerInfoPage is added before the camera request and
                // removed again by the Clear call if that request fails.
                if (UseOnlineConfiguration && !m_configPages.Contains(ConfigPage.ServerInfoPage))
                {
                    m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                }
                // Set before the camera request. The failure branches below reset it to Offline.
                m_onlineStatus = OnlineStatusEnum.Online;
                if (authType == "Bearer")
                {
                    WaveRESTClient waveClient = new WaveRESTClient(m_ipaddress, m_username, m_password, "Bearer", "https");
                    waveClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    waveClient.GetSessionTokenClient();
                    GetDeviceRecordsResult cameras = waveClient.getDeviceRecordsClient();
                    DebugLog("DoOnline: getDeviceRecordsClient()" + cameras.ErrorMessage);
                    if (cameras.Error == 0)
                    {
                        if (cameras.Devices != null)
                        {
                            foreach (Object camera in m_cameras)
                            {
                                CameraChannel val = camera as CameraChannel;
                                String id = val.VideoChannel.WithBrackets();
                                // Unknown server cameras are ignored, and local channels missing
                                // from the reply keep their current status and name.
                                GetDeviceRecordResponse cam = cameras.Devices.SingleOrDefault(x => x.id == id);
                                if (cam != null)
                                {
                                    val.DisplayText = cam.name;
                                    // Only "Online" and "Recording" count as online. Any other
                                    // server status marks the channel Offline, and no alarm is
                                    // raised here.
                                    if (cam.status == "Online" || cam.status == "Recording")
                                    {
                                        val.OnlineStatus = OnlineStatusEnum.Online;
                                    }
                                    else
                                    {
                                        val.OnlineStatus = OnlineStatusEnum.Offline;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        m_onlineStatus = OnlineStatusEnum.Offline;
                        m_configPages.Clear();
                    }
                }
                else
                {
                    WaveServerAPIClient client = new WaveServerAPIClient(m_ipaddress, m_username, m_password, authType, "https");
                    getCamerasExResult cameras = client.getCamerasEx("");
                    DebugLog("DoOnline: getCamerasEx()" + cameras.ErrorMessage);
                    if (cameras.Error == 0)
                    {
                        // In the Basic path, the page is added only after the camera request has
                        // succeeded.
                        if (UseOnlineConfiguration && !m_configPages.Contains(ConfigPage.ServerInfoPage))
                        {
                            m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                        }
                        if (cameras.Cameras != null)
                        {
                            foreach (Object camera in m_cameras)
                            {
                                CameraChannel val = camera as CameraChannel;
                                String id = val.VideoChannel.WithBrackets();
                                // Same bracketed id match and status rule as the Bearer branch.
                                getCameraExDto cam = cameras.Cameras.SingleOrDefault(x => x.id == id);
                                if (cam != null)
                                {
                                    val.DisplayText = cam.name;
                                    if (cam.status == "Online" || cam.status == "Recording")
                                    {
                                        val.OnlineStatus = OnlineStatusEnum.Online;
                                    }
                                    else
                                    {
                                        val.OnlineStatus = OnlineStatusEnum.Offline;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        m_onlineStatus = OnlineStatusEnum.Offline;
                        m_configPages.Clear();
                    }
                }
            }
            else
            {
                // A blank version after the probe means the server did not answer, or answered
                // with an error.
                DebugLog($"DoOnline: connection fail");
                if (m_onlineStatus != OnlineStatusEnum.Offline)
                {
                    m_onlineStatus = OnlineStatusEnum.Offline;
                }
                m_configPages.Clear();
            }
        }
        else
        {
            // The log shows address and username but only whether a password is present.
            DebugLog($"DoOnline: {m_ipaddress}/{m_username}/{(string.IsNullOrWhiteSpace(m_password) ? "" : "****")}");
            if (m_onlineStatus != OnlineStatusEnum.Offline)
            {
                m_onlineStatus = OnlineStatusEnum.Offline;
            }
            m_configPages.Clear();
        }
        // The license page is listed on every exit, including after the Clear calls above.
        if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
        {
            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
        }
        return;
    }

    /// <summary>
    /// Same checks and page handling as DoOnline, but with the asynchronous probe and no camera
    /// refresh. Unlike DoOnline, it adds ServerInfoPage without first checking whether it is
    /// already listed.
    /// </summary>
    private async void DoOnlineAync()
    {
        if ((!string.IsNullOrWhiteSpace(m_ipaddress)) && (!string.IsNullOrWhiteSpace(m_username)) && (!string.IsNullOrWhiteSpace(m_password)))
        {
            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                this.getSettingsAsync(m_ipaddress, m_username, m_password);
            }
            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                if (UseOnlineConfiguration)
                {
                    m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                }
                m_onlineStatus = OnlineStatusEnum.Online;
            }
            else
            {
                DebugLog($"DoOnlineAync: connection fail");
                if (m_onlineStatus != OnlineStatusEnum.Offline)
                {
                    m_onlineStatus = OnlineStatusEnum.Offline;
                }
                m_configPages.Clear();
            }
        }
        else
        {
            DebugLog($"DoOnlineAync: {m_ipaddress}/{m_username}/{(string.IsNullOrWhiteSpace(m_password) ? "" : "****")}");
            if (m_onlineStatus != OnlineStatusEnum.Offline)
            {
                m_onlineStatus = OnlineStatusEnum.Offline;
            }
            m_configPages.Clear();
        }
        if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
        {
            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
        }
        return;
    }

    //Used to store alarm settings
    public void Save(ISMSItemPropertyBag propertyBag)
    {
        // Writes nothing for a null bag or when the license was expired at construction, so the
        // saved values from before stay in the bag.
        if (propertyBag == null)
        {
            return;
        }
        else if (_LicenseExpired == true)
        {
            DebugLog("Save: License expired");
            return;
        }
        for (int i = 0; i < propertyBag.Count; i++)
        {
            string name = propertyBag[i];
            object value = propertyBag.get_PropertyValue(i);
            DebugLog($"Save: {name}={value.ToString()}");
        }
        DebugLog("Save Start");
        // SAVE ALERTS TO PROPERTY BAG
        String typeMap = ListSerializer<AlarmTypeInfoListSerializer, SymEvents.IImplementedAlarmTypesCollection>.Serialize(this.m_alarms);
        propertyBag.Write("Alarms", typeMap);

        //SAVE VIDEOCHANNELS TO PROPERTY BAG
        String VideoChannels = "";
        // Joins the channel IDs with ':' in list order, mirroring Load. For example, channels "a"
        // and "b" give "a:b". Keeping the order means Load gives each channel the same
        // ChannelNumber again, as long as numbers were handed out in list order.
        foreach (CameraChannel camera in m_cameras)
        {
            if (VideoChannels != "")
            {
                VideoChannels += ":" + camera.VideoChannel;
            }
            else
            {
                VideoChannels = camera.VideoChannel;
            }
        }
        DebugLog("vidchannels: " + VideoChannels);
        propertyBag.Write("VideoChannels", VideoChannels);

        DebugLog("Save End");
        return;
    }

    /// <summary>
    /// The class implements the collection interface itself, so it returns itself instead of a
    /// separate object.
    /// </summary>
    public IVideoChannelDetailsCollection VideoChannelDetails
    {
        get
        {
            DebugLog("VidChanDetails");
            return this;
        }
    }

    public int Count
    {
        get
        {
            DebugLog("Count:" + m_cameras.Count.ToString());
            return m_cameras.Count;
        }
    }

    /// <summary>
    /// The explicit interface indexer forwards to get_Item, so both entry points use the same
    /// 1-based mapping.
    /// </summary>
    IVideoChannelDetails IVideoChannelDetailsCollection.this[int index] => get_Item(index);
    /// <summary>
    /// Channel indexes are 1-based, to match ChannelNumber. Index 0 returns null, and index n
    /// returns m_cameras[n-1]. For example, index 1 gives the first channel. An index above Count
    /// makes the ArrayList throw ArgumentOutOfRangeException.
    /// </summary>
    public IVideoChannelDetails get_Item(int index)
    {
        DebugLog("VidChanDet Get:" + index.ToString());
        if (index == 0)
        {
            return null;
        }
        int n = index - 1;
        return (IVideoChannelDetails)m_cameras[n];
    }

    /// <summary>
    /// Server-level status. DoOnline, Connect, ServerConnect and the event monitors write it;
    /// OnlineStatus reads it. The monitors raise online and offline alarms only when it changes.
    /// </summary>
    private SymConfig.OnlineStatusEnum m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;

    public OnlineStatusEnum OnlineStatus
    {
        get
        {
            DebugLog("OnlineStatus: " + m_onlineStatus.ToString());     // Prints Online or Offline
            return m_onlineStatus;
        }
    }

    /// <summary>
    /// Merges the server's camera list into m_cameras. Cameras already held, matched by lowercased
    /// bracketed id, get their display name updated. New cameras are added as Online with the next
    /// channel number. Local channels the server no longer lists are kept. A failed probe or camera
    /// request sets Offline and leaves only the license page in the list.
    /// </summary>
    public void Connect()
    {
        DebugLog("Connect:" + m_ipaddress + "/" + m_username + "/" + (string.IsNullOrWhiteSpace(m_password) ? "" : "****"));
        if (!string.IsNullOrWhiteSpace(m_ipaddress) && !string.IsNullOrWhiteSpace(m_username) && !string.IsNullOrWhiteSpace(m_password))
        {
            // Discover camera list from Wave 
            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                this.getSettings(m_ipaddress, m_username, m_password);
            }
            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                if (authType == "Bearer")
                {
                    WaveRESTClient waveClient = new WaveRESTClient(m_ipaddress, m_username, m_password, "Bearer", "https");
                    waveClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    waveClient.GetSessionTokenClient();
                    GetDeviceRecordsResult cameras = waveClient.getDeviceRecordsClient();
                    DebugLog("Connect:" + cameras.ErrorMessage);
                    if (cameras.Error != 0)
                    {
                        m_onlineStatus = OnlineStatusEnum.Offline;
                        m_configPages.Clear();
                        if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
                        {
                            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
                        }
                        return;
                    }
                    bool bExists = false;
                    foreach (GetDeviceRecordResponse cam in cameras.Devices)
                    {
                        CameraChannel val = null;
                        bExists = false;
                        // Both sides are lowercased, so IDs that differ only in letter case match
                        // here, unlike the exact matches in DoOnline and the monitors.
                        String id = cam.id.ToLower();
                        foreach (Object obj in m_cameras)
                        {
                            CameraChannel camera = obj as CameraChannel;
                            if (camera.VideoChannel.WithBrackets().ToLower() == id)
                            {
                                val = camera;
                                bExists = true;
                                break;
                            }
                        }
                        // A matched channel keeps its ChannelNumber and OnlineStatus; only its
                        // name changes.
                        if (bExists && val != null)
                        {
                            val.DisplayText = cam.name;
                        }
                        else
                        {
                            val = new CameraChannel();
                            val.VideoChannel = cam.id.TrimBrackets();
                            val.DisplayText = cam.name;
                            // Numbers continue after the existing channels. For example, with
                            // three loaded channels the first new camera gets 4.
                            val.ChannelNumber = m_cameras.Count + 1;
                            val.OnlineStatus = OnlineStatusEnum.Online;
                            m_cameras.Add(val);
                            DebugLog($"New Camera:{val.DisplayText}[{val.ChannelNumber}] {val.VideoChannel} ");
                        }
                    }
                    // ServerInfoPage is added only on the change to Online, so a repeated Connect
                    // while already online does not add it a second time.
                    if (m_onlineStatus != OnlineStatusEnum.Online)
                    {
                        m_onlineStatus = OnlineStatusEnum.Online;
                        if (UseOnlineConfiguration)
                        {
                            m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                        }
                    }
                    m_onlineStatus = OnlineStatusEnum.Online;
                }
                else
                {
                    WaveServerAPIClient client = new WaveServerAPIClient(m_ipaddress, m_username, m_password, authType, "https");
                    getCamerasExResult cameras = client.getCamerasEx("");
                    DebugLog("Connect:" + cameras.ErrorMessage);
                    // The non-Bearer path handles errors the same way: Offline, pages cleared,
                    // license page added back, then return.
                    if (cameras.Error != 0)
                    {
                        m_onlineStatus = OnlineStatusEnum.Offline;
                        m_configPages.Clear();
                        if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
                        {
                            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
                        }
                        return;
                    }
                    bool bExists = false;
                    foreach (getCameraExDto cam in cameras.Cameras)
                    {
                        CameraChannel val = null;
                        bExists = false;
                        // Same lowercased, bracketed match as the Bearer branch.
                        String id = cam.id.ToLower();
                        foreach (Object obj in m_cameras)
                        {
                            CameraChannel camera = obj as CameraChannel;
                            if (camera.VideoChannel.WithBrackets().ToLower() == id)
                            {
                                val = camera;
                                bExists = true;
                                break;
                            }
                        }
                        if (bExists && val != null)
                        {
                            val.DisplayText = cam.name;
                        }
                        else
                        {
                            // New cameras get the next channel number and start Online, as in the
                            // Bearer branch.
                            val = new CameraChannel();
                            val.VideoChannel = cam.id.TrimBrackets();
                            val.DisplayText = cam.name;
                            val.ChannelNumber = m_cameras.Count + 1;
                            val.OnlineStatus = OnlineStatusEnum.Online;
                            m_cameras.Add(val);
                            DebugLog($"New Camera:{val.DisplayText}[{val.ChannelNumber}] {val.VideoChannel} ");
                        }
                    }
                    if (m_onlineStatus != OnlineStatusEnum.Online)
                    {
                        m_onlineStatus = OnlineStatusEnum.Online;
                        if (UseOnlineConfiguration)
                        {
                            m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                        }
                    }
                    m_onlineStatus = OnlineStatusEnum.Online;
                }
            }
            else
            {
                // The probe failed, so no camera request is made.
                DebugLog("Connect: connection fail");
                m_onlineStatus = OnlineStatusEnum.Offline;
                m_configPages.Clear();
                if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
                {
                    m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
                }
            }
        }
        else
        {
            m_onlineStatus = OnlineStatusEnum.Offline;
            m_configPages.Clear();
            if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
            {
                m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
            }
        }
        // Makes sure the license page is listed whichever branch ran.
        if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
        {
            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
        }
    }

    /// <summary>
    /// Rebuilds m_cameras from the server's list instead of merging, so channels the server does
    /// not return are dropped. ChannelNumber and OnlineStatus are not set on the new channels,
    /// unlike in Load and Connect. The version probe runs synchronously; only the token and camera
    /// requests are awaited.
    /// </summary>
    private async void ServerConnectAsync()
    {
        m_cameras.Clear();
        if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
        {
            this.getSettings(m_ipaddress, m_username, m_password);
        }
        if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
        {
            if (authType == "Bearer")
            {
                WaveRESTClient waveClient = new WaveRESTClient(m_ipaddress, m_username, m_password, "Bearer", "https");
                waveClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                await waveClient.GetSessionTokenAsync();
                GetDeviceRecordsResult cameras = await waveClient.getDeviceRecordsAsync();
                DebugLog("ServerConnectAsync:" + cameras.ErrorMessage);
                if (cameras.Error != 0)
                {
                    m_onlineStatus = OnlineStatusEnum.Offline;
                    m_configPages.Clear();
                    if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
                    {
                        m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
                    }
                    return;
                }
                // The reply's order decides the order of the new list.
                for (int i = 0; i < cameras.Devices.Length; i++)
                {
                    CameraChannel val = new CameraChannel();
                    val.VideoChannel = cameras.Devices[i].id.TrimBrackets();
                    val.DisplayText = cameras.Devices[i].name;
                    m_cameras.Add(val);
                }
                if (m_onlineStatus != OnlineStatusEnum.Online)
                {
                    m_onlineStatus = OnlineStatusEnum.Online;
                    if (UseOnlineConfiguration)
                    {
                        m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                    }
                }
                m_onlineStatus = OnlineStatusEnum.Online;
            }
            else
            {
                WaveServerAPIClient client = new WaveServerAPIClient(m_ipaddress, m_username, m_password, authType, "https");
                getCamerasExResult cameras = await client.getCamerasExAsync("");
                DebugLog("ServerConnectAsync:" + cameras.ErrorMessage);
                if (cameras.Error != 0)
                {
                    m_onlineStatus = OnlineStatusEnum.Offline;
                    m_configPages.Clear();
                    if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
                    {
                        m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
                    }
                    return;
                }
                for (int i = 0; i < cameras.Cameras.Length; i++)
                {
                    CameraChannel val = new CameraChannel();
                    val.VideoChannel = cameras.Cameras[i].id.TrimBrackets();
                    val.DisplayText = cameras.Cameras[i].name;
                    m_cameras.Add(val);
                }
                if (m_onlineStatus != OnlineStatusEnum.Online)
                {
                    m_onlineStatus = OnlineStatusEnum.Online;
                    if (UseOnlineConfiguration)
                    {
                        m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                    }
                }
                m_onlineStatus = OnlineStatusEnum.Online;
            }
        }
        else
        {
            DebugLog("ServerConnectAsync: connection fail");
            m_onlineStatus = OnlineStatusEnum.Offline;
            m_configPages.Clear();
        }
        if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
        {
            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
        }
    }

    /// <summary>
    /// Synchronous form of ServerConnectAsync. It clears and rebuilds the channel list from the
    /// server reply, with the same page handling and without setting channel numbers or status.
    /// </summary>
    private void ServerConnect()
    {
        m_cameras.Clear();
        if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
        {
            this.getSettings(m_ipaddress, m_username, m_password);
        }
        if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
        {
            if (authType == "Bearer")
            {
                WaveRESTClient waveClient = new WaveRESTClient(m_ipaddress, m_username, m_password, "Bearer", "https");
                waveClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                waveClient.GetSessionTokenClient();
                GetDeviceRecordsResult cameras = waveClient.getDeviceRecordsClient();
                DebugLog("ServerConnect:" + cameras.ErrorMessage);
                if (cameras.Error != 0)
                {
                    m_onlineStatus = OnlineStatusEnum.Offline;
                    m_configPages.Clear();
                    if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
                    {
                        m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
                    }
                    return;
                }
                // Each device becomes a channel with its trimmed id and its name. Any previous
                // channel names are lost because of the Clear call above.
                for (int i = 0; i < cameras.Devices.Length; i++)
                {
                    CameraChannel val = new CameraChannel();
                    val.VideoChannel = cameras.Devices[i].id.TrimBrackets();
                    val.DisplayText = cameras.Devices[i].name;
                    m_cameras.Add(val);
                }
                if (m_onlineStatus != OnlineStatusEnum.Online)
                {
                    m_onlineStatus = OnlineStatusEnum.Online;
                    if (UseOnlineConfiguration)
                    {
                        m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                    }
                }
                m_onlineStatus = OnlineStatusEnum.Online;
            }
            else
            {
                WaveServerAPIClient client = new WaveServerAPIClient(m_ipaddress, m_username, m_password, authType, "https");
                getCamerasExResult cameras = client.getCamerasEx("");
                DebugLog("ServerConnect:" + cameras.ErrorMessage);
                if (cameras.Error != 0)
                {
                    m_onlineStatus = OnlineStatusEnum.Offline;
                    m_configPages.Clear();
                    if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
                    {
                        m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
                    }
                    return;
                }
                for (int i = 0; i < cameras.Cameras.Length; i++)
                {
                    CameraChannel val = new CameraChannel();
                    val.VideoChannel = cameras.Cameras[i].id.TrimBrackets();
                    val.DisplayText = cameras.Cameras[i].name;
                    m_cameras.Add(val);
                }
                if (m_onlineStatus != OnlineStatusEnum.Online)
                {
                    m_onlineStatus = OnlineStatusEnum.Online;
                    if (UseOnlineConfiguration)
                    {
                        m_configPages.Add(typeof(ServerInfoPage).GUID.ToString("B"));
                    }
                }
                m_onlineStatus = OnlineStatusEnum.Online;
            }
        }
        else
        {
            DebugLog("ServerConnect: connection fail");
            m_onlineStatus = OnlineStatusEnum.Offline;
            m_configPages.Clear();
        }
        if (!m_configPages.Contains(ConfigPage.LicenseManagePage))
        {
            m_configPages.Add(typeof(LicenseManagePage).GUID.ToString("B"));
        }
    }

    /// <summary>
    /// When true, StartEventThread does not start polling, and the connect paths add ServerInfoPage
    /// on success.
    /// </summary>
    public bool UseOnlineConfiguration
    {
        get
        {
            DebugLog("UseOnlineConfiguration get: " + m_useonlineconfig.ToString());
            return m_useonlineconfig;
        }
        set
        {
            m_useonlineconfig = value;
            DebugLog("UseOnlineConfiguration set: " + m_useonlineconfig.ToString());
        }
    }

    public ImplementedAlarmTypesCollection ImplementedAlarmTypeCollection
    {
        get
        {
            DebugLog("ImplAlarmTypeCollection");
            return m_alarms;
        }
    }

    /// <summary>
    /// Always reports that configuration is required.
    /// </summary>
    public bool RequireConfiguration
    {
        get
        {
            DebugLog("RequireConfiguration: true");
            return true;
        }
    }

    public void RefreshOfflineMonitoringState()
    {
        DebugLog("RefreshOfflineMonitoringState");
    }

    /// <summary>
    /// Always returns omONLINE, whatever m_onlineStatus holds; the real server status is reported
    /// through OnlineStatus.
    /// </summary>
    public omState OfflineMonitoringState
    {
        get
        {
            DebugLog("get_OfflineMonitoringState omONLINE");
            return omState.omONLINE;
        }
    }

    /// <summary>
    /// Seconds between polls, counted in EventsThread ticks. The default is MIN_1, which is 60.
    /// </summary>
    uint _OfflineMonitorInterval = MIN_1;
    /// <summary>
    /// The setter does not restart anything. The running loop picks up the new value on its next
    /// tick, and a value of 0 is handled only by Load turning monitoring off.
    /// </summary>
    public uint OfflineMonitorInterval
    {
        get
        {
            return _OfflineMonitorInterval;
        }
        set
        {
            _OfflineMonitorInterval = value;
            DebugLog("OfflineMonitorInterval Set: " + _OfflineMonitorInterval.ToString());
        }
    }

    /// <summary>
    /// Starts as false. Load sets it to false for a zero interval, and StopOnline sets it to false
    /// when stopping.
    /// </summary>
    private bool m_bOfflineMonitoringEnabled = false;

    /// <summary>
    /// Read on every EventsThread iteration, so setting it to false ends a running loop within
    /// about a second.
    /// </summary>
    public bool OfflineMonitoringEnabled 
    {
        get
        {
            return m_bOfflineMonitoringEnabled;
        }
        set
        {
            m_bOfflineMonitoringEnabled = value;
            DebugLog("OfflineMonitoringEnabled set: " + m_bOfflineMonitoringEnabled.ToString());
        }
    }

    /// <summary>
    /// Returns the provider class identifier with braces added; the log line shows it without them.
    /// </summary>
    public String TxnProviderClass
    {
        get
        {
            DebugLog("TxnProviderClass get: " + QUARIRIAFensafenWAVEWrapper.ServerEventProvider);
            return QUARIRIAFensafenWAVEWrapper.ServerEventProvider.WithBrackets();
        }
    }

    /// <summary>
    /// Returns the current local time on each read instead of a value from the server.
    /// OldestTaggedDate and OldestUntaggedDate below do the same.
    /// </summary>
    public DateTime LatestVideoRecordedDate
    {
        get
        {
            DebugLog("get_LatestVideoRecordedDate");
            return DateTime.Now;
        }
    }

    public DateTime OldestTaggedDate
    {
        get
        {
            DebugLog("get_OldestTaggedDate");
            return DateTime.Now;
        }
    }

    public DateTime OldestUntaggedDate
    {
        get
        {
            DebugLog("get_OldestUntaggedDate");
            return DateTime.Now;
        }
    }

    public void Refresh()
    {
        DebugLog("Refresh()");
    }

    /// <summary>
    /// Fixed placeholder values; this and the next three properties return an empty string or 0 and
    /// only log the read.
    /// </summary>
    public string AdditionalStatusInfo
    {
        get
        {
            DebugLog("get_AdditionalStatusInfo");
            return "";
        }
    }

    public object Repositories
    {
        get
        {
            DebugLog("get_Repositories");
            return "";
        }
    }

    public object PerformanceInfo
    {
        get
        {
            DebugLog("get_PerformanceInfo");
            return "";
        }
    }

    public int NetworkLatency
    {
        get
        {
            DebugLog("get_NetworkLatency");
            return 0;
        }
    }

    /// <summary>
    /// A null settings object leaves the cached version and authType unchanged.
    /// </summary>
    private void getSettings(IIPConnectionSettings iPConnectionSettings)
    {
        if (iPConnectionSettings == null)
        {
            return;
        }
        this.getSettings(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
    }

    /// <summary>
    /// Fetches the server's home response with a Bearer client and reads the version from its
    /// Server header. A version whose first dot-separated part is exactly "4" switches authType to
    /// "Basic"; anything else stays "Bearer". For example, "4.2.1" gives Basic, while "14.0" splits
    /// to "14" and stays Bearer. authType is reset before the request, so a failed probe leaves it
    /// at "Bearer".
    /// </summary>
    private void getSettings(string hostaddress, string username, string password)
    {
        WaveVMSApi.WaveResult response;
        authType = "Bearer";
        response = new WaveRESTClient(hostaddress, username, password, "Bearer", "https").getWebHome();
        if (response.Error == 0)
        {
            DebugLog("getSettings: " + response.Server);
            this.statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(response.Server);
            if (statisticsReportLastVersion.Split('.')[0] == "4")
            {
                authType = "Basic";
            }
        }
        else
        {
            // Blanking the version is how callers learn the probe failed: each online path treats
            // a blank value as "not connected".
            this.statisticsReportLastVersion = "";
            DebugLog("getSettings: " + response.Error.ToString() + ": " + response.ErrorMessage);
        }
    }

    /// <summary>
    /// A null settings object does nothing, matching the synchronous overload.
    /// </summary>
    private void getSettingsAsync(IIPConnectionSettings iPConnectionSettings)
    {
        if (iPConnectionSettings == null)
        {
            return;
        }
        this.getSettingsAsync(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
    }

    /// <summary>
    /// Same probe as getSettings, awaited. authType becomes "Bearer" before the await, and
    /// statisticsReportLastVersion changes only after the reply arrives, so code that reads them in
    /// between sees Bearer together with the old version.
    /// </summary>
    private async void getSettingsAsync(string hostaddress, string username, string password)
    {
        WaveVMSApi.WaveResult response;
        authType = "Bearer";
        response = await new WaveRESTClient(hostaddress, username, password, "Bearer", "https").getWebHomeAsync();
        if (response.Error == 0)
        {
            DebugLog("getSettingsAsync: " + response.Server);
            this.statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(response.Server);
            if (statisticsReportLastVersion.Split('.')[0] == "4")
            {
                authType = "Basic";
            }
        }
        else
        {
            // A failed asynchronous probe also blanks the version, so later online calls probe
            // again.
            this.statisticsReportLastVersion = "";
            DebugLog("getSettingsAsync: " + response.Error.ToString() + ": " + response.ErrorMessage);
        }
    }
}
