/*
 * Polls a video management server on a timer and turns what it reports into alarms for the host.
 * CreateTxnProvider captures the calling thread's Dispatcher, the connection settings and the
 * enabled alarm types, then Start arms a System.Timers.Timer that fires first after 10 s and then
 * 5 s after each pass ends. Each pass asks getSettings for the server version. An empty version
 * marks the server offline. Otherwise the server is marked online, EventMonitor_Cameras compares
 * camera status, and EventMonitor_EventAlarm reads the event log from where the last read stopped.
 * Every alarm goes through GenerateSymmetryEvent, which queues it on the captured Dispatcher,
 * where EventReceivedCallback hands it to the IDeviceAlarmProvider. BeginDestroy, Dispose and the
 * finalizer all stop the timer and drop that provider.
 */
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using System.Diagnostics.Eventing;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using System.Security.Authentication;
using System.Linq.Expressions;
using System.Management;
using System.Web.Script.Serialization;
using System.Timers;
using SymEvents;
using SymConfig;
using SymVideoServer;
using WaveVMSApi;
using QUARIRIA.ZallaRio.Transactions;

namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// Exposed to COM with a fixed class id and ProgId and with no generated class interface, so a
    /// COM client creates it by ProgId and reaches it only through the interfaces listed on the
    /// class.
    /// </summary>
    [Guid("540D6B7D-C254-4F18-BC23-4AAC312CD114")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("QUARIRIA.ZallaRio.ServerTxnProvider")]
    [ComVisible(true)]

    public class ServerTxnProvider : IDeviceTxnProvider, IDeviceTxnProviderDestroy, IGenerateServerEvent, IDisposable
    {
        /// <summary>
        /// Called by the host with its server object and the alarm sink. obj is dynamic and is read
        /// through casts to IIPConnectionSettings, IOfflineMonitoringStateProvider and
        /// IImplementedAlarmTypes. The Dispatcher current at this call becomes the thread that
        /// alarms are delivered on, so the call must be made from the thread that should receive
        /// them. Polling starts only when offline monitoring is enabled and the object supplies
        /// connection settings.
        /// </summary>
        public void CreateTxnProvider(dynamic obj, SymEvents.IDeviceAlarmProvider deviceAlarmProvider)
        {
            // Captured first, before any early return. The timer threads started later use it in
            // GenerateSymmetryEvent to send alarms back to this thread.
            m_dispatcher = Dispatcher.CurrentDispatcher;

            DeviceAlarmProvider = deviceAlarmProvider;

            m_object = obj;

            // A failed cast leaves null here, and the null check further down then skips copying
            // credentials and starting the timer.
            connectionSettings = m_object as IIPConnectionSettings;

            // Its OfflineMonitoringEnabled flag decides whether polling starts at all.
            var offlineMonitoringStateProvider = m_object as IOfflineMonitoringStateProvider;

            DebugLog($"CreateTxnProvider: {connectionSettings.IPAddress} OfflineMonitoringEnabled={offlineMonitoringStateProvider.OfflineMonitoringEnabled}");

            // With offline monitoring off, the method returns before credentials are copied or the
            // timer exists, so the instance stays idle. BeginDestroy still runs through, because
            // Stop checks for a null timer.
            if (offlineMonitoringStateProvider.OfflineMonitoringEnabled == false)
            {
                return;
            }

            if (connectionSettings != null)
            {
                // Credentials and address are copied into fields because every timer pass hands
                // them to the REST clients. Nothing in this class re-reads the settings object
                // afterwards.
                m_username = connectionSettings.Username;
                m_password = connectionSettings.Password;
                m_ipaddress = connectionSettings.IPAddress;

                var implementedAlarmTypes = m_object as IImplementedAlarmTypes;

                // Merges the host's implemented alarm types into m_alarms. A type already present
                // only has its Enabled flag overwritten; a new type is added and then looked up
                // again to set the flag. If the host lists a type twice, the last entry's Enabled
                // value wins, because the second occurrence takes the overwrite path.
                if (implementedAlarmTypes != null)
                {
                    ImplementedAlarmTypesCollection supportedAlarmTypeCollection = implementedAlarmTypes.ImplementedAlarmTypeCollection;

                    for (int i = 0; i < supportedAlarmTypeCollection.Count; i++)
                    {
                        var alarmtype = supportedAlarmTypeCollection[i];
                        var setting = m_alarms.FindAlarmTypeInfo(alarmtype.ImplementedAlarmType);
                        if (setting != null)
                        {
                            setting.Enabled = alarmtype.Enabled;
                            DebugLog($"Exist Alarm: {alarmtype.ImplementedAlarmType.ToString()}={alarmtype.Enabled.ToString()}");
                        }
                        else
                        {
                            // Add takes only the type, so the entry is fetched back to copy
                            // Enabled. If that lookup returns null, the type keeps whatever state
                            // Add gave it and no log line is written.
                            m_alarms.Add(alarmtype.ImplementedAlarmType);
                            setting = m_alarms.FindAlarmTypeInfo(alarmtype.ImplementedAlarmType);
                            if (setting != null)
                            {
                                setting.Enabled = alarmtype.Enabled;
                                DebugLog($"New Alarm: {alarmtype.ImplementedAlarmType.ToString()}={alarmtype.Enabled.ToString()}");
                            }
                        }
                    }
                }

                // Reached only when settings are present. Start returns early if the timer already
                // exists, so a repeated CreateTxnProvider call refreshes the alarm flags without
                // creating a second poller.
                Start();
            }
        } //CreateTxnProvider

        /// <summary>
        /// Receives alarms in EventReceivedCallback. BeginDestroy sets it to null, after which
        /// alarms still queued on the Dispatcher are dropped by the null check there.
        /// </summary>
        private IDeviceAlarmProvider DeviceAlarmProvider { get; set; }

        public string ServerId { get; set; }

        /// <summary>
        /// Server version string that getSettings writes on every pass. Empty or whitespace means
        /// the last probe failed. Every monitoring step checks this value before contacting the
        /// server, and it is the offline signal for the whole pass.
        /// </summary>
        private string statisticsReportLastVersion;
        private bool _LicenseExpired;
        /// <summary>
        /// Authentication scheme handed to every client. getSettings resets it to "Bearer" on each
        /// pass and switches it to "Basic" when the version's first part is "4".
        /// EventMonitor_Cameras picks its client class by this value, and EventMonitor_EventAlarm
        /// requests a session token only for "Bearer".
        /// </summary>
        private string authType = "Bearer";

        /// <summary>
        /// m_alarms is created here, so the lookups in CreateTxnProvider and in the timer handlers
        /// always have a collection, even when the host supplies no alarm types.
        /// </summary>
        public ServerTxnProvider()
        {
            DebugLog("Constructor");
            m_alarms = new FensafenWAVEImplementedAlarmTypesCollection();
        }

        /// <summary>
        /// Runs Dispose so the timer is stopped even when the host never calls BeginDestroy. Stop
        /// tolerates a timer that is already null, so a second pass through BeginDestroy does no
        /// harm to the timer state.
        /// </summary>
        ~ServerTxnProvider()
        {
            Dispose();
            DebugLog("Destructor");
        }
        /// <summary>
        /// Delegates to BeginDestroy, so Dispose, the finalizer and the host's destroy call all
        /// share one stop path.
        /// </summary>
        public void Dispose()
        {
            BeginDestroy();

            DebugLog("Dispose");
        } //Dispose


        /// <summary>
        /// Rebuilt at the start of every pass from the channels that ServerTxnHandler lists for
        /// this IP address. It holds CameraChannel entries or nulls, and both EventMonitor_Cameras
        /// and EventMonitor_EventAlarm read it.
        /// </summary>
        private ArrayList m_cameras = new ArrayList();

        /// <summary>
        /// BeginInvoke takes a Delegate, so a concrete delegate type is needed to queue
        /// EventReceivedCallback; a bare method group would not convert.
        /// </summary>
        private delegate void EventReceivedCallbackDelegate(object obj);

        /// <summary>
        /// Runs on the Dispatcher thread. The argument arrives as object and is cast back to
        /// IAlarmsInfo. An object of another type, or a provider that BeginDestroy has already
        /// cleared, makes the call do nothing.
        /// </summary>
        public void EventReceivedCallback(object obj)
        {
            var txnEvent = obj as IAlarmsInfo;
            if (DeviceAlarmProvider != null && txnEvent != null)
            {
                DeviceAlarmProvider.RaiseDeviceAlarm(txnEvent);
            }
        }

        /// <summary>
        /// Queues the alarm on the Dispatcher captured in CreateTxnProvider at Normal priority and
        /// returns at once; the provider sees it later, on that thread. When the Dispatcher's
        /// thread has ended, or the caller is already on that thread, the alarm is not queued and
        /// only a log line is written.
        /// </summary>
        public void GenerateSymmetryEvent(IAlarmsInfo2 alarmsInfo)
        {
            if (m_dispatcher.Thread.IsAlive && !m_dispatcher.CheckAccess())
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventReceivedCallbackDelegate(EventReceivedCallback), alarmsInfo);
            }
            else
            {
                // Takes the same lock that BeginDestroy holds while it clears the provider.
                lock (m_lockingObject)
                {
                    DebugLog("GenerateSymmetryEvent OFF");

                }
            }
        }

        /// <summary>
        /// Set in CreateTxnProvider and dereferenced in GenerateSymmetryEvent. Alarms are raised
        /// only from timer passes, and the timer starts only after this is set.
        /// </summary>
        Dispatcher m_dispatcher;

        /// <summary>
        /// The server-level lookups in this class (online, offline, storage failure, general event)
        /// use this collection. Camera alarms are looked up in each CameraChannel's own
        /// ImplementedAlarmTypeCollection instead.
        /// </summary>
        ImplementedAlarmTypesCollection m_alarms;

        /// <summary>
        /// The host object given to CreateTxnProvider. Server-level alarms carry it in obj; camera
        /// alarms carry the channel's SourceObject instead.
        /// </summary>
        object m_object;

        IIPConnectionSettings connectionSettings;

        /// <summary>
        /// Held by BeginDestroy while it clears DeviceAlarmProvider and by the logging branch of
        /// GenerateSymmetryEvent. EventReceivedCallback reads the provider without it.
        /// </summary>
        private object m_lockingObject = new object();

        /// <summary>
        /// Stops polling first so no new pass starts, then clears the provider so alarms already
        /// queued on the Dispatcher are dropped in EventReceivedCallback. connectionSettings is
        /// read with ?. because this can run when CreateTxnProvider never set it, for example from
        /// the finalizer of an instance the host only constructed.
        /// </summary>
        public void BeginDestroy()
        {
            DebugLog($"BeginDestroy: {connectionSettings?.IPAddress} ");

            Stop();

            lock (m_lockingObject)
            {
                DeviceAlarmProvider = null;
            }
            DebugLog("BeginDestroy End");

        } //BeginDestroy

        /// <summary>
        /// Only writes a log line; all teardown is done in BeginDestroy.
        /// </summary>
        public void WaitForDestroy()
        {
            DebugLog("WaitForDestroy");
        }

        private ManualResetEvent stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Start sets it and Stop clears it. The timer handler checks it before re-enabling the
        /// timer, and the camera and event loops check it between items, so a stop cuts a running
        /// pass short.
        /// </summary>
        private bool isContinue = true;

        /// <summary>
        /// Last known server state. It starts Offline, so the first pass that reaches the server
        /// raises the online alarm. It changes only on a transition, so online and offline alarms
        /// are raised once per change, not on every pass.
        /// </summary>
        private OnlineStatusEnum m_onlineStatus = OnlineStatusEnum.Offline;
        private string m_ipaddress = "";  //ipaddress to camera.
        private string m_username = "";
        private string m_password = "";

        /// <summary>
        /// Local-time start of the next event query. Its initial value is 10 s before construction,
        /// so the first read covers recent events. After each successful read it moves to 1 ms past
        /// the newest event seen.
        /// </summary>
        DateTime dtEventReadStart = DateTime.Now.AddSeconds(-10);
        /// <summary>
        /// Local-time end of the event query, reset to 1 ms before now at every read.
        /// </summary>
        DateTime dtEventReadEnd = DateTime.Now.AddMilliseconds(-1);


        private OnlineStatusEnum OnlineStatus
        {
            get
            {
                DebugLog("OnlineStatus: " + m_onlineStatus.ToString());
                return m_onlineStatus;
            }
        }

        /// <summary>
        /// Non-null while polling. Start uses that as its already-running check, and Stop sets it
        /// back to null.
        /// </summary>
        private System.Timers.Timer workTimer = null;   //stream timer.

        /// <summary>
        /// The first pass comes 10 s after Start, and OnTimedEvent then shortens the interval to 5
        /// s. AutoReset is on, but each pass disables the timer on entry and re-enables it at the
        /// end, so passes follow one another and each gap is counted from the end of the previous
        /// pass.
        /// </summary>
        private void Start()
        {
            DebugLog("Start");

            if (workTimer != null)
            {
                return;
            }

            // Reset here because Stop clears it. Without this, a Start after Stop would run one
            // pass with its loops cut short and would never re-arm.
            isContinue = true;

            workTimer = new System.Timers.Timer();

            workTimer.Interval = 10000; //ms
            workTimer.Elapsed += OnTimedEvent; //on vent.
            workTimer.AutoReset = true;
            workTimer.Enabled = true;
        }

        /// <summary>
        /// Clears isContinue before disposing the timer, so a pass already running on a pool thread
        /// stops its loops and skips re-arming.
        /// </summary>
        private void Stop()
        {
            DebugLog("Stop");

            isContinue = false;

            if (workTimer != null)
            {
                workTimer.Enabled = false;
                workTimer.Stop();
                workTimer.Dispose();
                workTimer = null;
            }
        }

        /// <summary>
        /// One polling pass on a thread-pool thread. It refreshes the camera list, probes the
        /// server version, raises an online or offline alarm on a change, and, when the server
        /// answered, checks camera status and reads new events. Exceptions from these steps are
        /// logged and swallowed, so one failed pass still re-arms the timer.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Turned off on entry so the timer does not fire again while this pass runs; the end
            // of the method turns it back on.
            workTimer.Enabled = false;

            try
            {
                // Cleared and refilled on each pass, so channels added or removed in
                // ServerTxnHandler for this address are picked up on the next pass. When there is
                // no entry for the address, the list stays empty and the camera checks do nothing.
                m_cameras.Clear();

                List<QUARIRIA.ZallaRio.CameraChannel> chanelList;
                if (ServerTxnHandler.Instance().Cameras.TryGetValue(m_ipaddress, out chanelList))
                {
                    foreach (QUARIRIA.ZallaRio.CameraChannel channel in chanelList)
                    {
                        m_cameras.Add(channel);
                    }
                }

                // Sets statisticsReportLastVersion and authType for the rest of this pass. A
                // failed probe empties the version, which selects the offline branch below.
                getSettings(m_ipaddress, m_username, m_password);

                // Offline branch. The alarm is raised only on a transition from another state and
                // only if the host enabled the offline type. Camera and event checks are skipped,
                // since the server did not answer the probe.
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    if (m_onlineStatus != OnlineStatusEnum.Offline)
                    {
                        m_onlineStatus = OnlineStatusEnum.Offline;

                        var alarmInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVEROFFLINE);
                        if (alarmInfo != null)
                        {
                            if (alarmInfo.Enabled)
                            {
                                // Server-level alarm: channel 0, the host object as source, and
                                // the current UTC time, because no server event time exists for
                                // this change.
                                var alarmsInfo = new AlarmInfo();

                                alarmsInfo.AdditionalDisplayText = "";
                                alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVEROFFLINE;
                                alarmsInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                alarmsInfo.ResetAlarm = true;
                                alarmsInfo.obj = m_object;
                                alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                alarmsInfo.channelNumber = 0;

                                GenerateSymmetryEvent(alarmsInfo);
                            }
                        }
                    }
                }
                else
                {
                    // Online branch. The online alarm fires once per transition, while the camera
                    // and event checks below run on every pass that reached the server.
                    if (m_onlineStatus != OnlineStatusEnum.Online)
                    {
                        m_onlineStatus = OnlineStatusEnum.Online;

                        var alarmInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVERONLINE);
                        if (alarmInfo != null)
                        {
                            if (alarmInfo.Enabled)
                            {
                                // Built the same way as the offline alarm above; only the alarm
                                // type differs.
                                var alarmsInfo = new AlarmInfo();

                                alarmsInfo.AdditionalDisplayText = "";
                                alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVERONLINE;
                                alarmsInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                alarmsInfo.ResetAlarm = true;
                                alarmsInfo.obj = m_object;
                                alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                alarmsInfo.channelNumber = 0;

                                GenerateSymmetryEvent(alarmsInfo);
                            }
                        }
                    }

                    // EventMonitor_EventAlarm is async void, so this call returns at its first
                    // await and the rest of the event read finishes on another thread, possibly
                    // after the timer is re-armed. It copies m_cameras into a local list before
                    // that await.
                    EventMonitor_Cameras();

                    EventMonitor_EventAlarm();
                }
            }
            catch (Exception ex)
            {
                DebugLog("[OnTimedEvent]" + ex.ToString());
            }

            // Skipped once Stop has run, which leaves the timer off. Otherwise the next pass
            // starts 5 s after this one ends.
            if (isContinue)
            {
                workTimer.Interval = 5000;
                workTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Compares each known channel with the server's device list and raises a signal-lost or
        /// signal-restored alarm when the channel's stored OnlineStatus changes. Bearer servers are
        /// asked through WaveRESTClient with the version and a session token, Basic servers through
        /// WaveServerAPIClient; both branches apply the same status rules. A failed request returns
        /// without touching any channel, so stored states stay as they were.
        /// </summary>
        private void EventMonitor_Cameras()
        {
            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                if (authType == "Bearer")
                {
                    // The version from this pass's probe is set before the token and device
                    // requests, which are called without await and used directly.
                    WaveRESTClient ws = new WaveRESTClient(m_ipaddress, m_username, m_password, authType, "https");

                    ws.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);

                    ws.GetSessionTokenClient();

                    var devices = ws.getDeviceRecordsClient();

                    DebugLog("EventMonitor_Cameras:" + devices.ErrorMessage);

                    // An error or a missing list leaves every channel's state unchanged. A channel
                    // is marked offline only when the server answers and omits it or reports
                    // another status.
                    if (devices.Error != 0 || devices.Devices == null)
                    {
                        return;
                    }

                    // Having isContinue in the loop condition lets Stop end the scan between
                    // channels.
                    for (int i = 0; isContinue && i < m_cameras.Count; i++)
                    {
                        if (m_cameras[i] == null)
                        {
                            continue;
                        }

                        if (m_cameras[i] is CameraChannel channelInfo)
                        {
                            // The channel id is converted with WithBrackets before it is compared
                            // with device ids. The event path goes the other way and converts
                            // resource ids with TrimBrackets before comparing them with
                            // VideoChannel.
                            string cameraid = channelInfo.VideoChannel.WithBrackets();

                            // SingleOrDefault throws when two devices share the id. This method
                            // has no try, so the exception ends the scan and is logged by
                            // OnTimedEvent.
                            var device = devices.Devices.SingleOrDefault(x => x.id == cameraid);

                            // A channel missing from the server's list counts as lost signal, the
                            // same as a status other than online.
                            if (device == null) //not exist
                            {
                                DebugLog(string.Format("EventMonitor_Cameras {0}/{1} not exist", channelInfo.VideoChannel, channelInfo.DisplayText));

                                // Alarm only on a transition into Offline. The state is updated
                                // even when the alarm type is disabled or the channel has no
                                // SourceObject, so enabling the type later does not replay the
                                // missed change.
                                if (channelInfo.OnlineStatus != OnlineStatusEnum.Offline)
                                {
                                    channelInfo.OnlineStatus = OnlineStatusEnum.Offline;

                                    var alarmInfo = channelInfo.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                    if (alarmInfo != null)
                                    {
                                        if (alarmInfo.Enabled)
                                        {
                                            if (channelInfo.SourceObject != null)
                                            {
                                                // Camera alarm: the channel's SourceObject and
                                                // ChannelNumber identify it, and the time is the
                                                // moment of this check.
                                                var alarmsInfo = new AlarmInfo();

                                                alarmsInfo.AdditionalDisplayText = "";
                                                alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                                alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                alarmsInfo.ResetAlarm = true;
                                                alarmsInfo.obj = channelInfo.SourceObject;
                                                alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                                alarmsInfo.channelNumber = channelInfo.ChannelNumber;

                                                GenerateSymmetryEvent(alarmsInfo);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                DebugLog(string.Format("EventMonitor_Cameras {0}/{1} {2}", channelInfo.VideoChannel, channelInfo.DisplayText, device.status));

                                // Only "Online" and "Recording" count as signal present. The
                                // comparison is exact and case-sensitive, so any other status
                                // string takes the lost-signal path.
                                if (device.status == "Online" || device.status == "Recording")
                                {
                                    // Restored is raised only when the channel moves into Online,
                                    // mirroring the lost-signal rule.
                                    if (channelInfo.OnlineStatus != OnlineStatusEnum.Online)
                                    {
                                        channelInfo.OnlineStatus = OnlineStatusEnum.Online;

                                        var alarmInfo = channelInfo.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                                        if (alarmInfo != null)
                                        {
                                            if (alarmInfo.Enabled)
                                            {
                                                if (channelInfo.SourceObject != null)
                                                {
                                                    // Same layout as the lost-signal alarm, with the
                                                    // restored type.
                                                    var alarmsInfo = new AlarmInfo();

                                                    alarmsInfo.AdditionalDisplayText = "";
                                                    alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALRESTORED;
                                                    alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                    alarmsInfo.ResetAlarm = true;
                                                    alarmsInfo.obj = channelInfo.SourceObject;
                                                    alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                                    alarmsInfo.channelNumber = channelInfo.ChannelNumber;

                                                    GenerateSymmetryEvent(alarmsInfo);
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Any other status follows the same lost-signal path as a
                                    // missing device.
                                    if (channelInfo.OnlineStatus != OnlineStatusEnum.Offline)
                                    {
                                        channelInfo.OnlineStatus = OnlineStatusEnum.Offline;

                                        var alarmInfo = channelInfo.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                        if (alarmInfo != null)
                                        {
                                            if (alarmInfo.Enabled)
                                            {
                                                if (channelInfo.SourceObject != null)
                                                {
                                                    var alarmsInfo = new AlarmInfo();

                                                    alarmsInfo.AdditionalDisplayText = "";
                                                    alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                                    alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                    alarmsInfo.ResetAlarm = true;
                                                    alarmsInfo.obj = channelInfo.SourceObject;
                                                    alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                                    alarmsInfo.channelNumber = channelInfo.ChannelNumber;

                                                    GenerateSymmetryEvent(alarmsInfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Basic servers, those whose version starts with "4" in getSettings, are read
                    // through WaveServerAPIClient; this client is given no version and requests no
                    // session token.
                    WaveServerAPIClient ws = new WaveServerAPIClient(m_ipaddress, m_username, m_password, authType, "https");

                    var cameraEx = ws.getCamerasEx("");

                    DebugLog("EventMonitor_Cameras:" + cameraEx.ErrorMessage);

                    // Same failure rule as the Bearer branch: an error or a missing list leaves
                    // all channel states as they were.
                    if (cameraEx.Error != 0 || cameraEx.Cameras == null)
                    {
                        return;
                    }

                    // The loop and its isContinue check mirror the Bearer branch.
                    for (int i = 0; isContinue && i < m_cameras.Count; i++)
                    {
                        if (m_cameras[i] == null)
                        {
                            continue;
                        }

                        if (m_cameras[i] is CameraChannel channelInfo)
                        {
                            string cameraid = channelInfo.VideoChannel.WithBrackets();

                            // As in the Bearer branch, a duplicate id makes SingleOrDefault throw,
                            // and the exception ends the scan through OnTimedEvent's catch.
                            var camera = cameraEx.Cameras.SingleOrDefault(x => x.id == cameraid);

                            if (camera == null) //not exist
                            {
                                DebugLog(string.Format("EventMonitor_Cameras {0}/{1} not exist", channelInfo.VideoChannel, channelInfo.DisplayText));

                                // Missing camera: a transition to Offline raises signal lost when
                                // that type is enabled and the channel has a SourceObject.
                                if (channelInfo.OnlineStatus != OnlineStatusEnum.Offline)
                                {
                                    channelInfo.OnlineStatus = OnlineStatusEnum.Offline;

                                    var alarmInfo = channelInfo.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                    if (alarmInfo != null)
                                    {
                                        if (alarmInfo.Enabled)
                                        {
                                            if (channelInfo.SourceObject != null)
                                            {
                                                var alarmsInfo = new AlarmInfo();

                                                alarmsInfo.AdditionalDisplayText = "";
                                                alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                                alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                alarmsInfo.ResetAlarm = true;
                                                alarmsInfo.obj = channelInfo.SourceObject;
                                                alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                                alarmsInfo.channelNumber = channelInfo.ChannelNumber;

                                                GenerateSymmetryEvent(alarmsInfo);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                DebugLog(string.Format("EventMonitor_Cameras {0}/{1} {2}", channelInfo.VideoChannel, channelInfo.DisplayText, camera.status));

                                // Same status rule as the Bearer branch: "Online" or "Recording"
                                // means signal present.
                                if (camera.status == "Online" || camera.status == "Recording")
                                {
                                    if (channelInfo.OnlineStatus != OnlineStatusEnum.Online)
                                    {
                                        channelInfo.OnlineStatus = OnlineStatusEnum.Online;

                                        var alarmInfo = channelInfo.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                                        if (alarmInfo != null)
                                        {
                                            if (alarmInfo.Enabled)
                                            {
                                                if (channelInfo.SourceObject != null)
                                                {
                                                    // Restored alarm built as in the Bearer branch.
                                                    var alarmsInfo = new AlarmInfo();

                                                    alarmsInfo.AdditionalDisplayText = "";
                                                    alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALRESTORED;
                                                    alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                    alarmsInfo.ResetAlarm = true;
                                                    alarmsInfo.obj = channelInfo.SourceObject;
                                                    alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                                    alarmsInfo.channelNumber = channelInfo.ChannelNumber;

                                                    GenerateSymmetryEvent(alarmsInfo);
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Other statuses mark the channel offline and raise signal
                                    // lost once, as above.
                                    if (channelInfo.OnlineStatus != OnlineStatusEnum.Offline)
                                    {
                                        channelInfo.OnlineStatus = OnlineStatusEnum.Offline;

                                        var alarmInfo = channelInfo.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                        if (alarmInfo != null)
                                        {
                                            if (alarmInfo.Enabled)
                                            {
                                                if (channelInfo.SourceObject != null)
                                                {
                                                    var alarmsInfo = new AlarmInfo();

                                                    alarmsInfo.AdditionalDisplayText = "";
                                                    alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                                    alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                    alarmsInfo.ResetAlarm = true;
                                                    alarmsInfo.obj = channelInfo.SourceObject;
                                                    alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                                    alarmsInfo.channelNumber = channelInfo.ChannelNumber;

                                                    GenerateSymmetryEvent(alarmsInfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the server event log for the window from dtEventReadStart to dtEventReadEnd, maps
        /// each event to an alarm, and moves dtEventReadStart past the newest event, so the next
        /// pass continues where this one stopped. Whether the read succeeds also drives the server
        /// online or offline state. Being async void, it is not awaited by OnTimedEvent, and
        /// exceptions inside the try are caught and logged here.
        /// </summary>
        private async void EventMonitor_EventAlarm()
        {
            DebugLog("EventMonitor_EventAlarm Enter");

            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                // The end of the window is taken as 1 ms before now, at the start of each read.
                dtEventReadEnd = DateTime.Now.AddMilliseconds(-1);

                try
                {
                    // Copied before the first await, so this read works on its own list even after
                    // a later pass clears and refills m_cameras. Null entries are left out.
                    List<CameraChannel> cameras = new List<CameraChannel>();
                    for (int i = 0; i < m_cameras.Count; i++)
                    {
                        if (m_cameras[i] != null)
                        {
                            cameras.Add((CameraChannel)m_cameras[i]);
                        }
                    }

                    // Logs the window as local time and as the UTC millisecond form that
                    // LocalDateTimeToUtcMs produces.
                    DebugLog(string.Format("EventMonitor_EventAlarm:{0}[{1}]-{2}[{3}]", dtEventReadStart.ToString("s"), WaveVMSApi.Utility.LocalDateTimeToUtcMs(dtEventReadStart), dtEventReadEnd.ToString("s"), WaveVMSApi.Utility.LocalDateTimeToUtcMs(dtEventReadEnd)));

                    WaveSystemApiClient ws = new WaveSystemApiClient(m_ipaddress, m_username, m_password, authType, "https");

                    ws.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);

                    if (authType == "Bearer")
                    {
                        // Basic servers skip the token request; the same client and version are
                        // used in both cases.
                        await ws.GetSessionTokenAsync();
                    }

                    // Asks for the window with an empty camera id, no type, action or rule filter
                    // and a limit of 0. getEventsURL is called below with the same values to log
                    // the query.
                    var received = await ws.getEventsAsync(dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);

                    // Success marks the server online with the same transition rule as
                    // OnTimedEvent; the failure branch below marks it offline.
                    if (received.Error == 0)
                    {
                        // Logs the reply count together with the query parameters.
                        getEventsURL($"Event: Size:{received.Response.reply.Length.ToString()} ", dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);

                        if (m_onlineStatus != OnlineStatusEnum.Online)
                        {
                            m_onlineStatus = OnlineStatusEnum.Online;

                            var alarmInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVERONLINE);
                            if (alarmInfo != null)
                            {
                                if (alarmInfo.Enabled)
                                {
                                    var alarmsInfo = new AlarmInfo();

                                    alarmsInfo.AdditionalDisplayText = "";
                                    alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVERONLINE;
                                    alarmsInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmsInfo.ResetAlarm = true;
                                    alarmsInfo.obj = m_object;
                                    alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                    alarmsInfo.channelNumber = 0;

                                    GenerateSymmetryEvent(alarmsInfo);
                                }
                            }
                        }

                        // Tracks the newest event time seen, in UTC, starting from the window
                        // start. With an empty reply it stays there, so the next window begins 1
                        // ms after the old start: a start of 12:00:00.000 becomes 12:00:00.001.
                        DateTime dtRead = dtEventReadStart.ToUniversalTime();

                        if (received.Response != null && received.Response.reply != null)
                        {
                            foreach (var e in received.Response.reply)
                            {
                                // Stop ends the loop early; the read start still advances to the
                                // newest event handled before the break.
                                if (!isContinue)
                                {
                                    break;
                                }

                                // eventTimestampUsec is parsed as a long and passed to
                                // UtcMsToUtcDateTime. A non-numeric value throws, which ends the
                                // whole batch in the catch below and leaves dtEventReadStart
                                // unchanged, so the same window is read again on the next pass.
                                var eventDateTime = WaveVMSApi.Utility.UtcMsToUtcDateTime(long.Parse(e.eventParams.eventTimestampUsec));

                                // Keeps the maximum, so events do not have to arrive in time
                                // order.
                                if (dtRead < eventDateTime)
                                {
                                    dtRead = eventDateTime;
                                }

                                DebugLog(string.Format("[{1}]{0}{2} ", e.eventParams.eventType, eventDateTime.ToLocalTime().ToString("s"), e.eventParams.eventResourceId));

                                // Event types are matched by comparing the text with enumEventType
                                // member names. Types not listed below get only the log line
                                // above.
                                if (e.eventParams.eventType == enumEventType.cameraMotionEvent.ToString())
                                {
                                    // Resource ids are stripped of brackets to compare with
                                    // VideoChannel. SingleOrDefault throws when two channels share
                                    // an id, which ends the batch through the catch.
                                    string cameraid = e.eventParams.eventResourceId.TrimBrackets();

                                    var channel = cameras.Where(x => x != null).SingleOrDefault(x => x.VideoChannel == cameraid);
                                    if (channel != null)
                                    {
                                        var alarmInfo = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateMOTIONALARM);
                                        // Motion alarms need ateMOTIONALARM enabled on the
                                        // camera's own collection and a SourceObject; otherwise
                                        // the event is only logged.
                                        if (alarmInfo != null && alarmInfo.Enabled && channel.SourceObject != null)
                                        {
                                            DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2} alarm add", e.eventParams.eventType, cameraid, channel.DisplayText));

                                            // Event alarms carry the server's event time, not the
                                            // time of the read, so a late read still reports when
                                            // the event happened.
                                            var alarmsInfo = new AlarmInfo();

                                            alarmsInfo.AdditionalDisplayText = "";
                                            alarmsInfo.alarmType = AlarmTypeEnum.ateMOTIONALARM;
                                            alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                            alarmsInfo.ResetAlarm = true;

                                            alarmsInfo.obj = channel.SourceObject;
                                            alarmsInfo.dateTimeofTxnInUTC = eventDateTime;
                                            alarmsInfo.channelNumber = channel.ChannelNumber;

                                            GenerateSymmetryEvent(alarmsInfo);

                                        }
                                        else
                                        {
                                            DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm not set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                        }
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] channel not set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                    }
                                }
                                else if (e.eventParams.eventType == enumEventType.storageFailureEvent.ToString())
                                {
                                    // Storage failures are server-level: the setting comes from
                                    // m_alarms, and the alarm carries m_object with channel 0.
                                    var alarmInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateSTORAGEFAILURE);
                                    if (alarmInfo != null && alarmInfo.Enabled)
                                    {
                                        var alarmsInfo = new AlarmInfo();

                                        alarmsInfo.AdditionalDisplayText = "";
                                        // Display text is the caption, the description, or both
                                        // joined by a newline, with blank parts skipped. For
                                        // example, caption "Disk" and description "Full" give
                                        // "Disk", a newline, then "Full"; a blank caption gives
                                        // just "Full".
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.caption))
                                        {
                                            alarmsInfo.AdditionalDisplayText = e.eventParams.caption;
                                        }
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.description))
                                        {
                                            alarmsInfo.AdditionalDisplayText += (alarmsInfo.AdditionalDisplayText.Length > 0 ? Environment.NewLine : "") + e.eventParams.description;
                                        }

                                        alarmsInfo.alarmType = AlarmTypeEnum.ateSTORAGEFAILURE;
                                        alarmsInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                        alarmsInfo.ResetAlarm = true;
                                        alarmsInfo.obj = m_object;
                                        alarmsInfo.dateTimeofTxnInUTC = eventDateTime;
                                        alarmsInfo.channelNumber = 0;

                                        GenerateSymmetryEvent(alarmsInfo);
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm not set", e.eventParams.eventType, "", eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                    }
                                }
                                else if (e.eventParams.eventType == enumEventType.softwareTriggerEvent.ToString())
                                {
                                    // Software triggers map to ateGENERALEVENT at server level,
                                    // with text built the same way as for storage failures.
                                    var alarmInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT);
                                    if (alarmInfo != null && alarmInfo.Enabled)
                                    {
                                        var alarmsInfo = new AlarmInfo();

                                        alarmsInfo.AdditionalDisplayText = "";
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.caption))
                                        {
                                            alarmsInfo.AdditionalDisplayText = e.eventParams.caption;
                                        }
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.description))
                                        {
                                            alarmsInfo.AdditionalDisplayText += (alarmsInfo.AdditionalDisplayText.Length > 0 ? Environment.NewLine : "") + e.eventParams.description;
                                        }

                                        alarmsInfo.alarmType = AlarmTypeEnum.ateGENERALEVENT;
                                        alarmsInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                        alarmsInfo.ResetAlarm = true;
                                        alarmsInfo.obj = m_object;
                                        alarmsInfo.dateTimeofTxnInUTC = eventDateTime;
                                        alarmsInfo.channelNumber = 0;

                                        GenerateSymmetryEvent(alarmsInfo);
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm not set", e.eventParams.eventType, "", eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                    }
                                }
                                else if (e.eventParams.eventType == enumEventType.serverStartEvent.ToString())
                                {
                                    // Server start events share ateGENERALEVENT and the same text
                                    // building, so the host sees them as the same alarm type as
                                    // software triggers.
                                    var alarmInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateGENERALEVENT);
                                    if (alarmInfo != null && alarmInfo.Enabled)
                                    {
                                        var alarmsInfo = new AlarmInfo();

                                        alarmsInfo.AdditionalDisplayText = "";
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.caption))
                                        {
                                            alarmsInfo.AdditionalDisplayText = e.eventParams.caption;
                                        }
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.description))
                                        {
                                            alarmsInfo.AdditionalDisplayText += (alarmsInfo.AdditionalDisplayText.Length > 0 ? Environment.NewLine : "") + e.eventParams.description;
                                        }

                                        alarmsInfo.alarmType = AlarmTypeEnum.ateGENERALEVENT;
                                        alarmsInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                        alarmsInfo.ResetAlarm = true;
                                        alarmsInfo.obj = m_object;
                                        alarmsInfo.dateTimeofTxnInUTC = eventDateTime;
                                        alarmsInfo.channelNumber = 0;

                                        GenerateSymmetryEvent(alarmsInfo);
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm not set", e.eventParams.eventType, "", eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                    }
                                }
                                else if (e.eventParams.eventType == enumEventType.networkConnectionLostEvent.ToString())
                                {
                                    // A lost network connection for a camera is raised as
                                    // ateVIDEOSIGNALLOST on that channel. It does not change the
                                    // channel's OnlineStatus; only EventMonitor_Cameras updates
                                    // that.
                                    string cameraid = e.eventParams.eventResourceId.TrimBrackets();

                                    var channel = cameras.Where(x => x != null).SingleOrDefault(x => x.VideoChannel == cameraid);
                                    if (channel != null)
                                    {
                                        var alarmInfo = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                        if (alarmInfo != null && alarmInfo.Enabled && channel.SourceObject != null)
                                        {
                                            DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm add", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));

                                            var alarmsInfo = new AlarmInfo();

                                            alarmsInfo.AdditionalDisplayText = "";
                                            alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                            alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                            alarmsInfo.ResetAlarm = true;

                                            alarmsInfo.obj = channel.SourceObject;
                                            alarmsInfo.dateTimeofTxnInUTC = eventDateTime;
                                            alarmsInfo.channelNumber = channel.ChannelNumber;

                                            GenerateSymmetryEvent(alarmsInfo);

                                        }
                                        else
                                        {
                                            DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm not set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                        }
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] channel not set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                    }
                                }
                                else if (e.eventParams.eventType == enumEventType.analyticsSdkEvent.ToString())
                                {
                                    string cameraid = e.eventParams.eventResourceId.TrimBrackets();

                                    var channel = cameras.Where(x => x != null).SingleOrDefault(x => x.VideoChannel == cameraid);
                                    if (channel != null)
                                    {

                                        // Events without an inputPortId are logged and dropped,
                                        // even when the channel exists.
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.inputPortId))
                                        {
                                            string srcname = "";
                                            // Keywords are tested in order and the first match
                                            // wins. "mask" comes before "face", so a port id
                                            // containing both is labelled "Face mask detection",
                                            // and "vehicle" comes before "car". With no match the
                                            // label stays empty. The label only feeds the display
                                            // text; the alarm type here is ateANALYTICALARM in
                                            // every case.
                                            var lowerStr = e.eventParams.inputPortId.ToLower();
                                            if (lowerStr.Contains("person"))
                                            {
                                                srcname = "Person";
                                            }
                                            else if (lowerStr.Contains("vehicle"))
                                            {
                                                srcname = "Vehicle";
                                            }
                                            else if (lowerStr.Contains("car"))
                                            {
                                                srcname = "Car";
                                            }
                                            else if (lowerStr.Contains("bike"))
                                            {
                                                srcname = "Bike";
                                            }
                                            else if (lowerStr.Contains("bus"))
                                            {
                                                srcname = "Bus";
                                            }
                                            else if (lowerStr.Contains("truck"))
                                            {
                                                srcname = "Truck";
                                            }
                                            else if (lowerStr.Contains("mask"))
                                            {
                                                srcname = "Face mask detection";
                                            }
                                            else if (lowerStr.Contains("face"))
                                            {
                                                srcname = "Face";
                                            }
                                            else if (lowerStr.Contains("license"))
                                            {
                                                srcname = "License Plate";
                                            }



                                            if (!string.IsNullOrWhiteSpace(e.eventParams.caption))
                                            {
                                                // Label, caption and description are joined with
                                                // newlines, with blank parts skipped.
                                                srcname += (srcname.Length > 0 ? Environment.NewLine : "") + e.eventParams.caption;
                                            }

                                            if (!string.IsNullOrWhiteSpace(e.eventParams.description))
                                            {
                                                srcname += (srcname.Length > 0 ? Environment.NewLine : "") + e.eventParams.description;
                                            }

                                            // A non-null attribute list first adds one newline
                                            // when the text is non-empty, and each attribute adds
                                            // another before its "name: value" line. So "Person"
                                            // with one attribute a=1 becomes "Person", a blank
                                            // line, then "a: 1". With empty text, the first
                                            // attribute starts the text without a newline, and an
                                            // empty list leaves just the trailing newline.
                                            if (e.eventParams.attributes != null)
                                            {
                                                srcname += (srcname.Length > 0 ? Environment.NewLine : "");
                                                foreach (var attr in e.eventParams.attributes)
                                                {
                                                    srcname += (srcname.Length > 0 ? Environment.NewLine : "") + attr.name + ": " + attr.value;
                                                }
                                            }

                                            // Looked up on the camera's own collection; the alarm
                                            // needs that type enabled and a SourceObject,
                                            // otherwise the event is only logged.
                                            var alarmInfo = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(AlarmTypeEnum.ateANALYTICALARM);
                                            if (alarmInfo != null && alarmInfo.Enabled && channel.SourceObject != null)
                                            {
                                                DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm add", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));

                                                var alarmsInfo = new AlarmInfo();

                                                alarmsInfo.AdditionalDisplayText = srcname;
                                                alarmsInfo.alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                                alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                alarmsInfo.ResetAlarm = true;

                                                alarmsInfo.obj = channel.SourceObject;
                                                alarmsInfo.dateTimeofTxnInUTC = eventDateTime;
                                                alarmsInfo.channelNumber = channel.ChannelNumber;

                                                GenerateSymmetryEvent(alarmsInfo);

                                            }
                                            else
                                            {
                                                DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm not set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                            }
                                        }
                                        else
                                        {
                                            DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] no inputPortId ", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                        }
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] channel not set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                    }
                                }
                                else if (e.eventParams.eventType == enumEventType.analyticsEvent.ToString())
                                {
                                    string cameraid = e.eventParams.eventResourceId.TrimBrackets();

                                    // Unlike analyticsSdkEvent, this event type turns the port id
                                    // into an alarm type rather than a text label.
                                    var channel = cameras.Where(x => x != null)
                                                .SingleOrDefault(x => x.VideoChannel == cameraid);

                                    if (channel != null)
                                    {
                                        if (!string.IsNullOrWhiteSpace(e.eventParams.inputPortId))
                                        {
                                            string srcname = "";

                                            // ateNONE is the starting value before the keyword
                                            // chain below assigns the type.
                                            AlarmTypeEnum alarmType = AlarmTypeEnum.ateNONE;

                                            // Text is built like the SDK case but without a label:
                                            // caption, description, then attributes after a
                                            // separating newline.
                                            if (!string.IsNullOrWhiteSpace(e.eventParams.caption))
                                            {
                                                srcname = e.eventParams.caption;
                                            }

                                            if (!string.IsNullOrWhiteSpace(e.eventParams.description))
                                            {
                                                srcname += (srcname.Length > 0 ? Environment.NewLine : "") + e.eventParams.description;
                                            }

                                            if (e.eventParams.attributes != null)
                                            {
                                                srcname += (srcname.Length > 0 ? Environment.NewLine : "");
                                                foreach (var attr in e.eventParams.attributes)
                                                {
                                                    srcname += (srcname.Length > 0 ? Environment.NewLine : "") + attr.name + ": " + attr.value;
                                                }
                                            }

                                            // The first keyword match wins, so order matters.
                                            // "tamper" outranks all the others, "appear" and
                                            // "enter" both give ateOBJECTENTERAREA, "passing"
                                            // gives ateTRIPWIRE, and anything unmatched falls back
                                            // to ateANALYTICALARM. For example, "LoiterEnter"
                                            // lower-cases to "loiterenter", matches none of the
                                            // earlier keywords, hits "loiter", and becomes
                                            // ateLOITERING.
                                            var lowerStr = e.eventParams.inputPortId.ToLower();
                                            if (lowerStr.Contains("tamper"))
                                            {
                                                alarmType = AlarmTypeEnum.ateVIDEOTAMPER;
                                            }
                                            else if (lowerStr.Contains("person"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("vehicle"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("car"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("bike"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("bus"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("truck"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("mask"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("face"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("motion"))
                                            {
                                                alarmType = AlarmTypeEnum.ateMOTIONALARM;
                                            }
                                            else if (lowerStr.Contains("loiter"))
                                            {
                                                alarmType = AlarmTypeEnum.ateLOITERING;
                                            }
                                            else if (lowerStr.Contains("appear"))
                                            {
                                                alarmType = AlarmTypeEnum.ateOBJECTENTERAREA;
                                            }
                                            else if (lowerStr.Contains("enter"))
                                            {
                                                alarmType = AlarmTypeEnum.ateOBJECTENTERAREA;
                                            }
                                            else if (lowerStr.Contains("exit"))
                                            {
                                                alarmType = AlarmTypeEnum.ateOBJECTEXITAREA;
                                            }
                                            else if (lowerStr.Contains("intrusion"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("license"))
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }
                                            else if (lowerStr.Contains("passing"))
                                            {
                                                alarmType = AlarmTypeEnum.ateTRIPWIRE;
                                            }
                                            else
                                            {
                                                alarmType = AlarmTypeEnum.ateANALYTICALARM;
                                            }

                                            if (alarmType != AlarmTypeEnum.ateNONE)
                                            {
                                                // The chosen type must be enabled on that camera's
                                                // own collection. A type the camera does not list
                                                // gives null and is logged like a disabled one.
                                                var alarmInfo = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(alarmType);
                                                if (alarmInfo != null && alarmInfo.Enabled && channel.SourceObject != null)
                                                {
                                                    DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm add", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));

                                                    // The alarm carries the text built above, the mapped
                                                    // type and the server's event time.
                                                    var alarmsInfo = new AlarmInfo();

                                                    alarmsInfo.AdditionalDisplayText = srcname;
                                                    alarmsInfo.alarmType = alarmType;
                                                    alarmsInfo.deviceType = DeviceTypeEnum.dteCAMERA;
                                                    alarmsInfo.ResetAlarm = true;

                                                    alarmsInfo.obj = channel.SourceObject;
                                                    alarmsInfo.dateTimeofTxnInUTC = eventDateTime;
                                                    alarmsInfo.channelNumber = channel.ChannelNumber;

                                                    GenerateSymmetryEvent(alarmsInfo);

                                                }
                                                else
                                                {
                                                    DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] alarm not  set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                                }
                                            }
                                            else
                                            {
                                                DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] unknown alarm", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                            }
                                        }
                                        else
                                        {
                                            DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}] no inputPortId", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                        }
                                    }
                                    else
                                    {
                                        DebugLog(string.Format("EventMonitor_EventAlarm: {0,24}/{1}/{2}[{3}]  channel not set", e.eventParams.eventType, cameraid, eventDateTime.ToString("s"), e.eventParams.eventTimestampUsec));
                                    }
                                }
                            }
                        }

                        // Moves 1 ms past the newest event and converts back to local time, the
                        // form the next query and getEventsURL take. Example: a newest event at
                        // 10:15:30.250 UTC gives a next start of 10:15:30.251 UTC, stored as local
                        // time. This line is not reached on a failed read or an exception, so that
                        // window is read again in full.
                        dtEventReadStart = dtRead.AddMilliseconds(1).ToLocalTime();
                    }
                    else
                    {
                        // Failed read: the window stays where it was for the next pass, and the
                        // server is marked offline once, as in OnTimedEvent.
                        getEventsURL($"Event: Error={received.ErrorMessage} ", dtEventReadStart, dtEventReadEnd, "", null, null, null, 0);

                        if (m_onlineStatus != OnlineStatusEnum.Offline)
                        {
                            m_onlineStatus = OnlineStatusEnum.Offline;

                            var alarmInfo = m_alarms.FindAlarmTypeInfo(AlarmTypeEnum.ateVIDEOSERVEROFFLINE);
                            if (alarmInfo != null)
                            {
                                if (alarmInfo.Enabled)
                                {
                                    // Offline alarm built like the one in OnTimedEvent, timed at
                                    // the moment of the failed read.
                                    var alarmsInfo = new AlarmInfo();

                                    alarmsInfo.AdditionalDisplayText = "";
                                    alarmsInfo.alarmType = AlarmTypeEnum.ateVIDEOSERVEROFFLINE;
                                    alarmsInfo.deviceType = DeviceTypeEnum.dteVIDEO_SERVER;
                                    alarmsInfo.ResetAlarm = true;
                                    alarmsInfo.obj = m_object;
                                    alarmsInfo.dateTimeofTxnInUTC = DateTime.UtcNow;
                                    alarmsInfo.channelNumber = 0;

                                    GenerateSymmetryEvent(alarmsInfo);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Catches any exception from the whole batch. dtEventReadStart is not
                    // advanced, so the next pass repeats this window.
                    DebugLog(string.Format("EventMonitor_EventAlarm: Error {0}", ex.ToString()));
                }
            }
            else
            {
                // No version from this pass's probe, so nothing is read.
                DebugLog(string.Format("EventMonitor_EventAlarm: statisticsReportLastVersion IsNullOrWhiteSpace "));
            }

            DebugLog("EventMonitor_EventAlarm Leave");
        }


        /// <summary>
        /// Builds only a log line: the query-string form of an event request's parameters, then "
        /// =&gt; " and the received text. With from, to and limit 0 it gives
        /// "?from=&lt;ms&gt;(&lt;iso&gt;)&amp;to=&lt;ms&gt;(&lt;iso&gt;)&amp;format=json =&gt; "
        /// followed by the text. Limit is left out when 0 or less, and empty camera or rule ids are
        /// left out.
        /// </summary>
        private void getEventsURL(string received,DateTime? dtFrom, DateTime? dtTo = null, string cameraId = null,
                    enumEventType? eventType = null, enumEventActionType? actionType = null, string ruleId = null, int limit = 50)
        {
            string url = "";
            Dictionary<string, string> pars = new Dictionary<string, string>();

            if (dtFrom.HasValue)
            {
                // Each time is written as the UTC millisecond value followed by the local time in
                // round-trip "o" form in parentheses, so the log shows both.
                pars.Add("from", WaveVMSApi.Utility.LocalDateTimeToUtcMs(dtFrom.Value).ToString() + "(" + dtFrom.Value.ToString("o") + ")");
            }

            if (dtTo.HasValue)
            {
                pars.Add("to", WaveVMSApi.Utility.LocalDateTimeToUtcMs(dtTo.Value).ToString() + "(" + dtTo.Value.ToString("o") + ")");
            }

            pars.Add("format", "json");

            if (!string.IsNullOrWhiteSpace(cameraId))
            {
                pars.Add("cameraId", cameraId);  //device types allowed (cameraUuid, analyticsStorageUuid, userUuid, serverUuid).
            }

            if (eventType.HasValue)
            {
                // A type whose value is 0 adds no filter. actionType below follows the same rule.
                if (eventType != 0) //all
                {
                    pars.Add("event_type", eventType.ToString());
                }
            }

            if (actionType != null)
            {
                if (actionType != 0) //all
                {
                    pars.Add("action_type", actionType.ToString());
                }
            }

            if (!string.IsNullOrWhiteSpace(ruleId))
            {
                pars.Add("brule_id", ruleId);
            }

            // Only a positive limit is written. The event reader passes 0, so its logged line
            // never shows a limit.
            if (limit > 0) //all
            {
                pars.Add("limit", limit.ToString());
            }

            if (pars.Count() > 0)
            {
                url += "?" + string.Join("&", pars.Select(x => x.Key + "=" + x.Value));
            }

            // Appends the caller's text, such as the reply size or the error message, after the
            // parameters.
            url += " => " + received;

            DebugLog(url);
        }


        /// <summary>
        /// Null settings do nothing, which leaves statisticsReportLastVersion and authType as the
        /// previous probe set them.
        /// </summary>
        private void getSettings(IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null)
            {
                return;
            }

            getSettings(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
        }

        /// <summary>
        /// Probes the server's home page with Bearer credentials and takes the version from the
        /// Server header. authType is reset to "Bearer" first and switched to "Basic" when the
        /// first dot-separated part of the version is "4". A failed probe empties the version,
        /// which the rest of the pass treats as offline.
        /// </summary>
        private void getSettings(string hostaddress, string username, string password)
        {
            authType = "Bearer";

            WaveRESTClient ws = new WaveRESTClient(hostaddress, username, password, "Bearer", "https");

            // Called without await; the result is used directly on the timer thread.
            var received = ws.getWebHome();

            if (received.Error == 0)
            {
                DebugLog("getSettings: " + received.Server);

                statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(received.Server);

                // Splitting a non-null string always yields at least one part, so parts[0] exists
                // even when the version has no dot; in that case the whole version is compared
                // with "4".
                var parts = statisticsReportLastVersion.Split('.');
                if (parts[0] == "4")
                {
                    authType = "Basic";
                }
            }
            else
            {
                // Emptied on failure, so a server that answered on an earlier pass is still
                // reported offline on this one.
                statisticsReportLastVersion = "";
                DebugLog("getSettings: " + received.Error.ToString() + ": " + received.ErrorMessage);
            }
        }

        /// <summary>
        /// Same null guard as getSettings, in front of the awaited probe.
        /// </summary>
        private void getSettingsAsync(IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null)
           {
                return;
            }

            getSettingsAsync(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
        }

        /// <summary>
        /// Same probe and rules as getSettings, but awaited. As async void, its caller carries on
        /// before statisticsReportLastVersion and authType are set, so they change whenever the
        /// reply arrives.
        /// </summary>
        private async void getSettingsAsync(string hostaddress, string username, string password)
        {
            authType = "Bearer";

            WaveRESTClient ws = new WaveRESTClient(hostaddress, username, password, "Bearer", "https");

            var received = await ws.getWebHomeAsync();

            if (received.Error == 0)
            {
                DebugLog("getSettingsAsync: " + received.Server);
                statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(received.Server);

                var parts = statisticsReportLastVersion.Split('.');
                if (parts[0] == "4")
                {
                    authType = "Basic";
                }
            }
            else
            {
                // A failed probe empties the version, as in getSettings.
                statisticsReportLastVersion = "";
                DebugLog("getSettingsAsync: " + received.Error.ToString() + ": " + received.ErrorMessage);
            }
        }

        /// <summary>
        /// Writes to System.Diagnostics.Trace with a fixed tag and this instance's hash code as
        /// eight hex digits, so lines from several providers in one process can be told apart.
        /// </summary>
        private void DebugLog(string txt)
        {
            {
                {
                    Trace.WriteLine("[TXNSVR][" + GetHashCode().ToString("X8") + "]" + txt);
                }
            }
        } //DebugLog
    }
}
