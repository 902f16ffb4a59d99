/*
 * Exposes one video-server camera channel to a host camera framework as a COM object, with TRACE
 * defined so the Trace calls in DebugLog are compiled in. The host sets ParentObject and
 * VideoChannel. Load then restores tours, alarm types and audio flags and calls DoOnline, where
 * CheckVersion reads the server version and picks Bearer or Basic authentication before a device
 * query fills display text, status, audio and preset support. StartEventThread runs a one-second
 * loop that polls events and status and raises alarms through the stored IGenerateCameraEvent.
 * PTZ, preset, recording and clip calls each build a fresh client from the stored address and
 * credentials, sharing statisticsReportLastVersion and authType.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using QUARIRIA.ZallaRio.Utility;
using QUARIRIA.ZallaRio.Transactions;
using QUARIRIA.ZallaRio.PTZTours;
using QUARIRIA.ZallaRio.Serializers;
using System.Net.Http;
using LicenseWebAPI.Local;
using WaveVMSApi;

namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// Fensafen WAVE Camera
    /// </summary>
    [GuidAttribute("8F69FEC6-7B68-4D3E-B5C6-5006C57EAE65")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("QUARIRIA.ZallaRio.Camera")]
    [ComVisible(true)]
    public class Camera
        : ICustomQueryInterface
        , SymConfig.IConfigurableObject
        , SymConfig.ISMSItemPropertyBagStorage
        , SymCamera.ICamera
        , SymCamera.IVideoChannelProvider
        , IDisposable
        , SymConfig.IParentObject
        , SymCamera.IPTZController
        , SymCamera.IPTZZoomController
        , SymCamera.IPTZFocusController
        , SymCamera.IPTZVariable
        , SymCamera.IVideoChannelDetailsProvider
        , SymConfig.IOnlineStatusProvider
        , SymConfig.IOnlineConfiguration
        , SymCamera.IPTZPresetSettings
        , SymCamera.IPTZPresetTours
        , SymCamera.IActivatePTZPreset
        , SymCamera.ITagVideoControl
        , SymCamera.IRecordingStateProvider
        , SymCamera.IRecordingControl
        , SymConfig.IAdvancedRecordingControl
        , SymConfig.IAudioSettings
        , SymConfig.IAudioRecordingSettings
        , SymCamera.IClipSearch
        , SymEvents.IImplementedAlarmTypes
        , SymEvents.IDeviceTxnProviderDetails
        , SymConfig.IIPConnectionSettings
        , SymCamera.IStreamingMediaURL
        , SymCamera.IStreamingMediaForRecordingURL
        , PTZTours.IPTZPresetToursEx
        , IGetDataFromCamera
        , SymCamera.IVideoChannelDetails
        , SymEvents.IDeviceTxnProvider
    {
        /// <summary>
        /// Server version text from the last CheckVersion. It is null until the first check and an
        /// empty string after a failed one. Most network paths test it for blank before building a
        /// client and pass it to GetVersionFromVersionString; for example a header giving "4.2.0"
        /// stores that text and switches authType to Basic.
        /// </summary>
        private string statisticsReportLastVersion;
        /// <summary>
        /// License state captured once in the constructor. Save reads only this copy, so a license
        /// that expires later still lets this instance save, while StartEventThread asks the
        /// license file again on each call.
        /// </summary>
        private bool _LicenseExpired;
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public Camera()
        {
            _LicenseExpired = LicenseClientFile.GetInstance().IsExpired();
            DebugLog("constructor: License expired= " + _LicenseExpired.ToString());
            // Null here means no version check has run yet; DoOnline, the PTZ calls and the
            // recording calls see the blank value and run CheckVersion before using the server.
            statisticsReportLastVersion = null;
            // Starts with an empty alarm collection so RequireConfiguration and the polling code
            // have something to read before Load. Load replaces it with the persisted set, or
            // fills defaults when that set is empty.
            m_alarms = new FensafenWAVEImplementedAlarmTypesCollection();
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Stores preset values of IP address, username and password - after it's fetched from the object model
        /// </summary>
        private string m_camIpAddress = "";
        /// <summary>
        /// These fields back the public IPAddress, Password and Username properties;
        /// StreamingMediaURL, EventsThread and Search read them as they stand.
        /// </summary>
        private string m_camPassword = "";
        private string m_camUsername = "";

        /// <summary>
        /// Keep a copy of the parent server object - we can then talk to it!
        /// </summary>
        private dynamic _server;
        /// <summary>
        /// _server and m_server hold the same parent object. The dynamic copy is used for interface
        /// casts in CreateTxnProvider, the VideoChannel setter and ParentObject, while m_server
        /// backs VideoChannelDetails and the hash shown in logs.
        /// </summary>
        private SymVideoServer.IServer m_server = null;
        private SymConfig.IIPConnectionSettings m_connSettings;

        // alarm types and channel index
        private SymEvents.ImplementedAlarmTypesCollection m_alarms;
        /// <summary>
        /// Index of this channel within the parent's channel collection, found by the VideoChannel
        /// setter. CreateTxnProvider indexes the parent with it, every raised alarm carries it, and
        /// DebugLog prints it. It stays 0 until a matching channel is found.
        /// </summary>
        private int channelNumber;

        // preset details
        private List<SymCamera.IPTZPresetData> m_ptzPresets = new List<SymCamera.IPTZPresetData>();
        /// <summary>
        /// Set by getDeviceRecord and the getCamerasEx helpers from the server's PTZ capability
        /// data; when it becomes true those helpers also refill m_ptzPresets from the server.
        /// </summary>
        private bool _PTZPresetsSupported = false;

        /// <summary>
        /// Text of the most recent SendPreset or TagVideo request, exposed read-only through
        /// LastAction.
        /// </summary>
        private string m_lastAction = "";


        private bool m_camoffline = false;


        private List<SymCamera.IPTZPresetTour> m_ptzPresetTours = new List<SymCamera.IPTZPresetTour>();

        /// <summary>
        /// Backs UseOnlineConfiguration. When it is true, StartEventThread does not start the
        /// polling thread and the query helpers add configuration pages; setting it to true also
        /// runs DoOnline at once.
        /// </summary>
        private bool m_useonline = false;
        /// <summary>
        /// Status shared by the query helpers and the polling code. The polling code raises
        /// signal-lost or signal-restored alarms only when a check moves it to a different value,
        /// so repeated results of the same kind raise nothing.
        /// </summary>
        private SymConfig.OnlineStatusEnum m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;

        private bool _EnableAudio;
        private bool _EnableAudioRecording;
        /// <summary>
        /// Set to true when the server reports the camera status "Recording"; nothing in this class
        /// sets it back to false. TagVideo skips enabling recording while it is true, and the
        /// Recording property returns it.
        /// </summary>
        private bool mRecording;
        /// <summary>
        /// Authentication scheme name handed to most clients. CheckVersion resets it to "Bearer"
        /// and switches it to "Basic" when the server's major version is 4. Several methods also
        /// compare it with "Bearer" to decide whether to fetch a session token first.
        /// </summary>
        private string authType = "Bearer";
        private string vendor = "";
        /// <summary>
        /// GUID strings in brace format ("B") of configuration page classes. The query helpers add
        /// them, and ConfigPageCount and get_ConfigPageClass serve them.
        /// </summary>
        private List<string> m_configPages = new List<string>();

        #endregion
        #region PTZ implementation

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose only stops the polling thread. StopCameraOnline tolerates a thread that was
            // never started, because it checks both the token source and the thread for null
            // before touching them.
            StopCameraOnline();

            DebugLog("Dispose");
        }

        ~Camera()
        {
            // The finalizer runs Dispose, so StopCameraOnline also runs on the finalizer thread
            // when the host never disposes the object. A second run after an earlier Dispose finds
            // both references already null and only resets the flags and logs.
            this.Dispose();
            DebugLog("Destructor");
        }
        #endregion
        #region IStreamingMediaURL / IStreamingMediaForRecordingURL implementation

        /// <summary>
        /// Get the streaming URL
        /// </summary>
        public string StreamingMediaURL()
        {
            if (!string.IsNullOrWhiteSpace(m_videoChannel))
            {
                string vc = m_videoChannel.TrimBrackets();
                string url = "rtsp://" + Username + ":" + Password + "@" + m_camIpAddress + "/" + vc;
                // The log line repeats the URL without the user name and password, so the
                // credentials stay out of the trace output.
                DebugLog("StreamingMediaURL: rtsp://" + m_camIpAddress + "/" + vc);
                return url;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns a URL of exactly the same form as StreamingMediaURL, so live viewing and
        /// recording use one stream address.
        /// </summary>
        public string StreamingMediaForRecordingURL()
        {
            if (!string.IsNullOrWhiteSpace(m_videoChannel))
            {
                string vc = m_videoChannel.TrimBrackets();
                string url = "rtsp://" + Username + ":" + Password + "@" + m_camIpAddress + "/" + vc;
                DebugLog("StreamingMediaForRecordingURL: rtsp://" + m_camIpAddress + "/" + vc);
                return url;
            }
            else
            {
                return "";
            }
        }

        #endregion

        /// <summary>
        /// Every trace line carries the instance hash as eight hex digits and the current
        /// channelNumber, for example "[CAMERA][0012ABCD][3]Load Start", so lines from several
        /// camera instances can be told apart. The TRACE define at the top keeps these Trace calls
        /// in the build.
        /// </summary>
        private void DebugLog(string txt)
        {
            Trace.WriteLine("[CAMERA][" + GetHashCode().ToString("X8") + "][" + channelNumber.ToString() + "]" + txt);
        }

        /// <summary>
        /// Read-only view of m_lastAction for callers that want the last preset or tag request.
        /// </summary>
        public string LastAction { get { return m_lastAction; } }


        #region Start/StopCameraOnline

        /// <summary>
        /// Polling thread created by StartEventThread; StopCameraOnline aborts it and clears the
        /// reference.
        /// </summary>
        private Thread m_listenThread = null;
        /// <summary>
        /// Shared stop flag. StopCameraOnline sets it and StartEventThread clears it; the loop and
        /// every alarm-raising branch check it, so no alarm is raised once shutdown has begun.
        /// </summary>
        private bool needExit = false;
        /// <summary>
        /// Token source for the current polling run. It is created just before the thread, and
        /// cancelled then cleared by StopCameraOnline; EventsThread and EventMonitor_EventAlarm
        /// read its cancellation flag.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Alarm sink given to StartEventThread. Every alarm this class raises goes through it, and
        /// the polling loop stops when it is null.
        /// </summary>
        private IGenerateCameraEvent _EventProvider;

        /// <summary>
        /// Start the Camera going online
        /// </summary>
        public void StartCameraOnline()
        {
            // Only logs. Polling starts in StartEventThread, which the host calls with an event
            // sink.
            DebugLog("StartCameraOnline");
        }

        /// <summary>
        /// Stop camera going online
        /// </summary>
        public void StopCameraOnline()
        {
            // Shut down threads
            needExit = true;
            DebugLog(string.Concat("StopCameraOnline: ", m_videoChannel, "/", _DisplayText));
            // Cancellation is requested before the thread is aborted, so a loop that is between
            // checks can leave by itself at its next cancellation test.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
            // set the OfflineMonitorEnabled flag to false - EventsThread loop will exit
            OfflineMonitoringEnabled = false;

            // force shutdown of listen thread
            if (m_listenThread != null)
                m_listenThread.Abort();

            // set threads to null - they stopped already or forced to stop now
            cancellationTokenSource = null;
            // Both references are cleared so a later StartEventThread builds a fresh token source
            // and thread, and so a repeated StopCameraOnline does not act on a finished thread.
            m_listenThread = null;
        }

        #endregion
        #region Event reading thread methods

        /// <summary>
        /// Seconds between offline monitoring checks as reported by the server; ParentObject copies
        /// the server's value in through the OfflineMonitorInterval setter.
        /// </summary>
        private uint _OfflineMonitorInterval = 60;
        private const uint MIN_1 = 60;
        private const uint MIN_5 = (5 * 60);
        private const uint MIN_10 = (10 * 60);
        private const uint MIN_30 = (30 * 60);
        /// <summary>
        /// The polling loop runs its checks when its pass counter is a multiple of this value and
        /// sleeps one second per pass. Checks therefore happen at passes 0, 5, 10 and so on, about
        /// every five seconds plus the time the checks take.
        /// </summary>
        private uint _EventMonitorInterval = 5;

        /// <summary>
        /// Offlline refresh rate - seconds between monitoring checks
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

        //Event Monitoring Setting
        private bool m_bOfflineMonitoringEnabled = false;
        /// <summary>
        /// Copied from the server in ParentObject. StartEventThread starts polling only when it is
        /// true, the loop exits once it turns false, and StopCameraOnline clears it.
        /// </summary>
        public bool OfflineMonitoringEnabled
        {
            get { return m_bOfflineMonitoringEnabled; }
            set
            {
                m_bOfflineMonitoringEnabled = value;
                DebugLog("OfflineMonitoringEnabled set: " + m_bOfflineMonitoringEnabled.ToString());
            }
        }

        #endregion

        #region IDeviceTxnProvider Methods

        /// <summary>
        /// Create a new transaction provider
        /// </summary>
        public void CreateTxnProvider(object obj, SymEvents.IDeviceAlarmProvider deviceAlarmProvider)
        {
            // Hands transaction setup to the channel object the parent holds at channelNumber, but
            // only when that object reports the same VideoChannel, so a stale index does nothing.
            // It first copies this instance's alarm Enabled flags onto that object's alarm
            // collection, then calls its CreateTxnProvider with the same arguments.
            DebugLog(string.Concat("CreateTxnProvider: ", m_videoChannel, "/", _DisplayText));
            // The dynamic parent is tested as a channel collection; no parent, or a parent that is
            // not such a collection, makes the method do nothing.
            SymCamera.IVideoChannelDetailsCollection Cams = _server as SymCamera.IVideoChannelDetailsCollection;
            if (Cams != null)
            {
                DebugLog(string.Concat("CreateTxnProvider: Parent=", m_server.GetHashCode().ToString("X8")));
                try
                {
                    // The object at channelNumber may be this instance or another one the parent
                    // holds. The VideoChannel comparison stops the index from acting on a
                    // different channel.
                    SymCamera.IVideoChannelDetails cam = Cams[channelNumber] as SymCamera.IVideoChannelDetails;
                    if (cam != null && cam.VideoChannel == VideoChannel)
                    {
                        SymEvents.IImplementedAlarmTypes Txns = cam as SymEvents.IImplementedAlarmTypes;
                        if (Txns != null)
                        {
                            for (int i = 0; i < m_alarms.Count; i++)
                            {
                                SymEvents.IImplementedAlarmTypeInfo info = m_alarms[i];
                                // Types already present in the target collection only get their
                                // Enabled flag overwritten. Types present there but absent here
                                // keep their own setting.
                                SymEvents.IImplementedAlarmTypeInfo info2 = Txns.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(info.ImplementedAlarmType);
                                if (info2 != null)
                                {
                                    info2.Enabled = info.Enabled;
                                    DebugLog(string.Concat("CreateTxnProvider: ", info.ImplementedAlarmType.ToString(), "=", info.Enabled.ToString()));
                                }
                                else
                                {
                                    // Add takes only the alarm type, so the new entry is looked up
                                    // again to give it this instance's Enabled value.
                                    Txns.ImplementedAlarmTypeCollection.Add(info.ImplementedAlarmType);
                                    info2 = Txns.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(info.ImplementedAlarmType);
                                    if (info2 != null)
                                    {
                                        info2.Enabled = info.Enabled;
                                        DebugLog(string.Concat("CreateTxnProvider: ", info.ImplementedAlarmType.ToString(), "=", info.Enabled.ToString()));
                                    }

                                }
                            }
                        }
                        // Delegation happens even when the target exposes no alarm collection, as
                        // long as it is a transaction provider.
                        SymEvents.IDeviceTxnProvider provider = cam as SymEvents.IDeviceTxnProvider;
                        if (provider != null)
                        {
                            provider.CreateTxnProvider(obj, deviceAlarmProvider);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including an index the parent rejects, is logged and swallowed.
                    // The host gets no exception, and no provider is created.
                    DebugLog(string.Concat("CreateTxnProvider: ", ex.Message));
                }
            }
        }

        /// <summary>
        /// Start the background thread that reads device events
        /// </summary>
        public void StartEventThread(IGenerateCameraEvent lorvibexEventObject)
        {
            DebugLog("StartEventThread");
            // The sink is stored before the license test, so even an instance that will not poll
            // holds it.
            _EventProvider = lorvibexEventObject;
            // The license is read again on every call, unlike the copy taken in the constructor.
            if (!LicenseClientFile.GetInstance().IsExpired())
            {

                // Clearing needExit undoes an earlier StopCameraOnline, which would otherwise end
                // the new loop on its first test.
                needExit = false;
                DebugLog("StartEventThread");

                // Polling runs only when online configuration is off, a sink exists and the server
                // enabled offline monitoring. Every other combination calls StopCameraOnline, so a
                // thread from an earlier start does not keep running.
                if ((UseOnlineConfiguration == false) && (_EventProvider != null))
                {
                    if (OfflineMonitoringEnabled)
                    {
                        // spawn the event thread
                        cancellationTokenSource = new CancellationTokenSource();
                        // The token source must exist before the thread starts, because the loop
                        // condition reads it on its first pass.
                        m_listenThread = new Thread(EventsThread);
                        m_listenThread.Start();
                    }
                    else
                    {
                        StopCameraOnline();
                    }
                }
                else
                {
                    StopCameraOnline();
                }
            }
            else
            {
                StopCameraOnline();
                DebugLog("StartEventThread license expired");
            }
        }

        /// <summary>
        /// Start of the event window. It is first set ten seconds before the instance was created
        /// and is later advanced to one millisecond past the newest event read. Both window ends
        /// are local times, and the end is reset to now minus one millisecond before every poll.
        /// </summary>
        private DateTime dtEventReadStart = DateTime.Now.AddSeconds(-10);
        private DateTime dtEventReadEnd = DateTime.Now.AddMilliseconds(-1);
        /// <summary>
        /// Runs until needExit, a null sink, disabled monitoring or cancellation ends it, sleeping
        /// one second per pass. On each checking pass it refreshes the server version and
        /// authentication type and polls events. It checks camera status only while the status is
        /// Offline, so status polling stops once the event read reports the camera online.
        /// </summary>
        private void EventsThread(object lorvibexEventObject)
        {
            DebugLog("EventsThread Start:" + Thread.CurrentThread.GetApartmentState().ToString() + " " + Thread.CurrentThread.ManagedThreadId.ToString());

            // Pass counter. Starting at 0 makes the first pass run the checks immediately; with
            // the interval 5, passes 0, 5 and 10 run them and the passes in between only sleep.
            uint count = 0;
            try
            {
                while ((needExit == false)
                    && (_EventProvider != null)
                    && (OfflineMonitoringEnabled == true)
                    && (cancellationTokenSource.IsCancellationRequested == false)
                    )
                {
                    // Event monitor
                    // interval camera online
                    if (count % _EventMonitorInterval == 0)
                    {
                        // CheckVersion runs on every checking pass, so a server upgrade or a
                        // change between Basic and Bearer authentication is picked up within one
                        // interval. A failed check blanks the version, which sends
                        // EventMonitor_EventAlarm down its offline branch.
                        CheckVersion(m_camIpAddress, m_camUsername, m_camPassword);
                        // Both monitors are async void: each runs on this thread until its first
                        // await and then continues elsewhere. The loop does not wait for them, so
                        // the next checking pass can start while an earlier request is still
                        // outstanding.
                        EventMonitor_EventAlarm();
                        // The status is read once EventMonitor_EventAlarm has returned from its
                        // synchronous part. A change it makes after an await may only be visible
                        // on a later checking pass.
                        if (m_onlineStatus == SymConfig.OnlineStatusEnum.Offline)
                        {
                            EventMonitor_Camera();
                        }
                    }
                    count++;

                    // Nap for a bit and wake every second to see if thread should be shut down
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                    // One-second sleeps keep shutdown latency near one second, because the loop
                    // condition is tested after every sleep.
                    Thread.Sleep(1000);
                }
            }
            catch (ThreadAbortException)
            {
                // An abort from StopCameraOnline lands here and is logged. The runtime raises the
                // abort again at the end of this catch block, so the closing log line may not
                // appear.
                DebugLog("THREAD ABORT");
            }
            catch (Exception ex)
            {
                // Any other exception ends the loop after logging; polling does not restart until
                // StartEventThread is called again.
                DebugLog("Event Exception: " + ex.ToString());
            }
            DebugLog("EventsThread End:");
        }

        /// <summary>
        /// Checks whether the camera itself is reachable and online, and turns the result into
        /// status transitions. Nothing happens until a version is known. With Bearer authentication
        /// it reads the device record; otherwise it lists cameras and picks the one whose id equals
        /// the bracketed channel. "Online" and "Recording" count as online; any other status, a
        /// failed request or a missing camera counts as offline.
        /// </summary>
        private async void EventMonitor_Camera()
        {
            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                if (authType == "Bearer")
                {
                    // A new client with a fresh session token is built on every call; nothing is
                    // cached between checks.
                    WaveRESTClient cameraClient = new WaveRESTClient(m_camIpAddress, m_camUsername, m_camPassword, "Bearer", "https");
                    cameraClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);

                    // Get the Session
                    await cameraClient.GetSessionTokenAsync();

                    var resultDeviceRecord = await cameraClient.getDeviceRecordAsync(VideoChannel);
                    DebugLog("EventMonitor_Camera:" + resultDeviceRecord.ErrorMessage);
                    // A failed request or an empty record counts as offline, and the return skips
                    // the status comparison below.
                    if (resultDeviceRecord.Error != WaveErrorResults.STATUS_OK || resultDeviceRecord.Response == null)
                    {
                        // Alarms fire only on transitions and only before shutdown begins. The
                        // status changes even when the alarm type is disabled or absent, so
                        // enabling it later does not replay a transition that has already
                        // happened.
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                            if (info != null && info.Enabled)
                            {
                                // Offline transition alarms are stamped with the current UTC time,
                                // because a failed poll carries no device timestamp.
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                        return;
                    }

                    string vc = VideoChannel.WithBrackets();
                    var cam = resultDeviceRecord.Response;
                    // Status text is compared exactly, so a different spelling or casing counts as
                    // offline.
                    if (cam.status == "Online" || cam.status == "Recording")
                    {
                        // A move from Offline or Unknown to Online raises a signal-restored alarm
                        // when that type is registered and enabled.
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Online) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Online;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALRESTORED;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                    }
                    else
                    {
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                    }
                }
                else
                {
                    // The non-Bearer path lists cameras for the channel and has no session step.
                    WaveServerAPIClient cameraClient = new WaveServerAPIClient(m_camIpAddress, m_camUsername, m_camPassword, authType, "https");

                    var resultCamera = cameraClient.getCamerasEx(VideoChannel);
                    DebugLog("EventMonitor_Cameras:" + resultCamera.ErrorMessage);
                    // A failed list or a null camera array is treated like an unreachable camera.
                    if (resultCamera.Error != WaveErrorResults.STATUS_OK || resultCamera.Cameras == null)
                    {
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                        return;
                    }
                    string vc = VideoChannel.WithBrackets();
                    // The ids in the list are compared with the bracketed channel. SingleOrDefault
                    // returns null when no camera has that id and throws when more than one does.
                    var cam = resultCamera.Cameras.SingleOrDefault(x => x.id == vc);
                    // A channel missing from the list counts as offline.
                    if (cam == null)
                    {
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                        return;
                    }

                    if (cam.status == "Online" || cam.status == "Recording")
                    {
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Online) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Online;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALRESTORED;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                    }
                    else
                    {
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads server events for this channel between dtEventReadStart and now, marks the camera
        /// online when the read succeeds, and turns each event into alarms by its type. After a
        /// pass, the window start moves to one millisecond past the newest event time, so each
        /// event is read once. A failed read marks the camera offline and leaves the start where it
        /// was, so the next poll covers a wider range.
        /// </summary>
        private async void EventMonitor_EventAlarm()
        {
            if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                // The window end is one millisecond before the current clock reading, so it always
                // lies strictly in the past when the request is built.
                dtEventReadEnd = DateTime.Now.AddMilliseconds(-1);

                try
                {
                    // Client and session are rebuilt on each poll; the session token is fetched
                    // only when authType is Bearer.
                    WaveSystemApiClient systemClient = new WaveSystemApiClient(m_camIpAddress, m_camUsername, m_camPassword, authType, "https");
                    systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    if (authType == "Bearer")
                    {
                        await systemClient.GetSessionTokenAsync();
                    }
                    var eventsResult = await systemClient.getEventsAsync(dtEventReadStart, dtEventReadEnd, m_videoChannel, null, null, null, 0);
                    // A successful read is taken as proof that the server is reachable, so the
                    // camera is marked online even when the event list is empty.
                    if (eventsResult.Error == WaveErrorResults.STATUS_OK)
                    {
                        getEventsURL(string.Format("Event: Size:{0} ", eventsResult.Response.reply.Length), dtEventReadStart, dtEventReadEnd, m_videoChannel, null, null, null, 0);

                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Online) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Online;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALRESTORED;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                        // dtDebugHold tracks the newest event time in UTC, starting at the current
                        // window start; after the loop, the next start is that value plus one
                        // millisecond in local time. A window starting 12:00:00.000 that returns
                        // events at 12:00:01.500 and 12:00:03.200 gives a next start of
                        // 12:00:03.201. With no events, the start only moves forward by one
                        // millisecond.
                        DateTime dtDebugHold = dtEventReadStart.ToUniversalTime();
                        if (eventsResult.Response != null && eventsResult.Response.reply != null)
                        {
                            foreach (getEventDto eventsResponse in eventsResult.Response.reply)
                            {
                                // Shutdown or cancellation stops the loop between events; the
                                // window start is still advanced to the newest event already seen.
                                if (needExit)
                                {
                                    break;
                                }
                                if (cancellationTokenSource.IsCancellationRequested)
                                {
                                    break;
                                }

                                // The timestamp text is parsed as a 64-bit integer and converted
                                // by UtcMsToUtcDateTime. Text that is not a number throws
                                // FormatException, which the outer catch logs, leaving the window
                                // unchanged and the remaining events of this read unprocessed.
                                DateTime eventTimestampUsec = WaveVMSApi.Utility.UtcMsToUtcDateTime(Int64.Parse(eventsResponse.eventParams.eventTimestampUsec));

                                // track the most recent event timestamp to minimize requests
                                if (dtDebugHold < eventTimestampUsec)
                                {
                                    dtDebugHold = eventTimestampUsec;
                                }
                                // Event types are matched against the enum member names as
                                // strings. A cameraDisconnect event sets the status to Offline and
                                // raises signal-lost only when the status actually changes,
                                // stamped with the current time.
                                if (eventsResponse.eventParams.eventType == enumEventType.cameraDisconnect.ToString())
                                {
                                    // offline
                                    if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                                    {
                                        m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                                        SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                        if (info != null && info.Enabled)
                                        {
                                            AlarmInfo Alarm = new AlarmInfo();
                                            Alarm.AdditionalDisplayText = "";
                                            Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                            Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                            Alarm.ResetAlarm = true;
                                            Alarm.obj = this;
                                            Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                            Alarm.channelNumber = channelNumber;
                                            _EventProvider.GenerateSymmetryEvent(Alarm);
                                        }
                                    }
                                }
                                else if (eventsResponse.eventParams.eventType == enumEventType.cameraMotion.ToString())
                                {
                                    // motion
                                    SymEvents.IImplementedAlarmTypeInfo txn = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateMOTIONALARM);
                                    // Each motion event raises its own alarm stamped with the
                                    // event's own time; motion events never touch the online
                                    // status.
                                    if (txn != null && txn.Enabled && (needExit == false))
                                    {
                                        DebugLog(string.Format("Alarm[{1}] {0,24} alarm add", eventsResponse.eventParams.eventType, eventTimestampUsec.ToLocalTime().ToString("s")));
                                        AlarmInfo Alarm = new AlarmInfo();
                                        Alarm.AdditionalDisplayText = "";
                                        Alarm.alarmType = SymEvents.AlarmTypeEnum.ateMOTIONALARM;
                                        Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                        Alarm.ResetAlarm = true;
                                        Alarm.obj = this;
                                        Alarm.dateTimeofTxnInUTC = eventTimestampUsec;
                                        Alarm.channelNumber = channelNumber;
                                        _EventProvider.GenerateSymmetryEvent(Alarm);
                                    }
                                }
                                else if (eventsResponse.eventParams.eventType == enumEventType.networkIssue.ToString())
                                {
                                    // video loss
                                    SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                                    // Unlike cameraDisconnect, a networkIssue event raises
                                    // signal-lost for every occurrence, without the transition
                                    // check and without changing the status.
                                    if (info != null && info.Enabled && (needExit == false))
                                    {
                                        DebugLog(string.Format("Alarm[{1}] {0,24} alarm add", eventsResponse.eventParams.eventType, eventTimestampUsec.ToLocalTime().ToString("s")));
                                        AlarmInfo Alarm = new AlarmInfo();
                                        Alarm.AdditionalDisplayText = "";
                                        Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                        Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                        Alarm.ResetAlarm = true;
                                        Alarm.obj = this;
                                        Alarm.dateTimeofTxnInUTC = eventTimestampUsec;
                                        Alarm.channelNumber = channelNumber;
                                        _EventProvider.GenerateSymmetryEvent(Alarm);
                                    }
                                }
                                else if (eventsResponse.eventParams.eventType == enumEventType.analyticsSdkEvent.ToString())
                                {
                                    // Analytics events without an inputPortId raise nothing.
                                    if (!string.IsNullOrWhiteSpace(eventsResponse.eventParams.inputPortId))
                                    {
                                        // The first keyword found in the lower-cased port id picks
                                        // a class label, tested in the order below. A port id
                                        // containing both "person" and "car" yields "Person", and
                                        // "mask" is tested before "face". A port id matching none
                                        // of the keywords leaves the label empty, and the alarm is
                                        // still raised with just the caption, description and
                                        // attributes.
                                        string classType = "";
                                        string inputPortIdLower = eventsResponse.eventParams.inputPortId.ToLower();

                                        if (inputPortIdLower.Contains("person"))
                                        {
                                            classType = "Person";
                                        }
                                        else if (inputPortIdLower.Contains("vehicle"))
                                        {
                                            classType = "Vehicle";
                                        }
                                        else if (inputPortIdLower.Contains("car"))
                                        {
                                            classType = "Car";
                                        }
                                        else if (inputPortIdLower.Contains("bike"))
                                        {
                                            classType = "Bike";
                                        }
                                        else if (inputPortIdLower.Contains("bus"))
                                        {
                                            classType = "Bus";
                                        }
                                        else if (inputPortIdLower.Contains("truck"))
                                        {
                                            classType = "Truck";
                                        }
                                        else if (inputPortIdLower.Contains("mask"))
                                        {
                                            classType = "Face mask detection";
                                        }
                                        else if (inputPortIdLower.Contains("face"))
                                        {
                                            classType = "Face";
                                        }
                                        else if (inputPortIdLower.Contains("license"))
                                        {
                                            classType = "License Plate";
                                        }
                                        // Caption, description and attributes are appended one per
                                        // line after the label. For label "Person", caption "Gate
                                        // 1" and one attribute color=red, the text is "Person",
                                        // "Gate 1", an empty line, then "color: red". The empty
                                        // line appears because one newline is added before the
                                        // loop and another before each attribute.
                                        if (!string.IsNullOrWhiteSpace(eventsResponse.eventParams.caption))
                                        {
                                            classType += (classType.Length > 0 ? Environment.NewLine : "") + eventsResponse.eventParams.caption;
                                        }
                                        if (!string.IsNullOrWhiteSpace(eventsResponse.eventParams.description))
                                        {
                                            classType += (classType.Length > 0 ? Environment.NewLine : "") + eventsResponse.eventParams.description;
                                        }
                                        if (eventsResponse.eventParams.attributes != null)
                                        {
                                            classType += (classType.Length > 0 ? Environment.NewLine : "");
                                            foreach (EventAttribute attr in eventsResponse.eventParams.attributes)
                                            {
                                                classType += (classType.Length > 0 ? Environment.NewLine : "");
                                                classType += attr.name + ": " + attr.value;
                                            }
                                        }

                                        // analytics
                                        SymEvents.IImplementedAlarmTypeInfo txn = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateANALYTICALARM);
                                        // The combined text becomes the alarm's additional display
                                        // text. The alarm is raised only when the analytics type
                                        // is registered and enabled, stamped with the event's own
                                        // time.
                                        if (txn != null && txn.Enabled && (needExit == false))
                                        {
                                            DebugLog(string.Format("Alarm[{1}] {0,24} alarm add {2}", eventsResponse.eventParams.eventType, eventTimestampUsec.ToLocalTime().ToString("s"), classType));
                                            AlarmInfo Alarm = new AlarmInfo();
                                            Alarm.AdditionalDisplayText = classType;
                                            Alarm.alarmType = SymEvents.AlarmTypeEnum.ateANALYTICALARM;
                                            Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                            Alarm.ResetAlarm = true;
                                            Alarm.obj = this;
                                            Alarm.dateTimeofTxnInUTC = eventTimestampUsec;
                                            Alarm.channelNumber = channelNumber;
                                            _EventProvider.GenerateSymmetryEvent(Alarm);
                                        }
                                    }
                                }
                                else if (eventsResponse.eventParams.eventType == enumEventType.userDefinedEvent.ToString())
                                {
                                    // user defined event
                                    // alarm display text
                                    if (!string.IsNullOrWhiteSpace(eventsResponse.eventParams.inputPortId))
                                    {
                                        // User-defined events build their display text from
                                        // caption, description and attributes the same way as
                                        // analytics events, but without a class label.
                                        string alarmInfo = "";
                                        // Every keyword branch below, including the final else,
                                        // assigns a type, so the ateNONE test further down always
                                        // passes once a port id is present. Keywords are tested in
                                        // order and the first match wins; for example,
                                        // "loiterZoneCar" contains "car" and maps to analytics
                                        // rather than loitering.
                                        SymEvents.AlarmTypeEnum alarmType = SymEvents.AlarmTypeEnum.ateNONE;
                                        if (!string.IsNullOrWhiteSpace(eventsResponse.eventParams.caption))
                                        {
                                            alarmInfo = eventsResponse.eventParams.caption;
                                        }
                                        if (!string.IsNullOrWhiteSpace(eventsResponse.eventParams.description))
                                        {
                                            alarmInfo += (alarmInfo.Length > 0 ? Environment.NewLine : "") + eventsResponse.eventParams.description;
                                        }
                                        if (eventsResponse.eventParams.attributes != null)
                                        {
                                            alarmInfo += (alarmInfo.Length > 0 ? Environment.NewLine : "");
                                            foreach (EventAttribute attr in eventsResponse.eventParams.attributes)
                                            {
                                                alarmInfo += (alarmInfo.Length > 0 ? Environment.NewLine : "");
                                                alarmInfo += attr.name + ": " + attr.value;
                                            }
                                        }

                                        // alarm type
                                        string inputPortIdLower = eventsResponse.eventParams.inputPortId.ToLower();
                                        // analytics
                                        if (inputPortIdLower.Contains("tamper"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateVIDEOTAMPER;
                                        }
                                        else if ((inputPortIdLower.Contains("person"))
                                            || (inputPortIdLower.Contains("vehicle"))
                                            || (inputPortIdLower.Contains("car"))
                                            || (inputPortIdLower.Contains("bike"))
                                            || (inputPortIdLower.Contains("bus"))
                                            || (inputPortIdLower.Contains("truck"))
                                            || (inputPortIdLower.Contains("mask"))
                                            || (inputPortIdLower.Contains("face"))
                                            )
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (inputPortIdLower.Contains("motion"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateMOTIONALARM;
                                        }
                                        else if (inputPortIdLower.Contains("loiter"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateLOITERING;
                                        }
                                        else if (inputPortIdLower.Contains("appear"))
                                        {
                                            // Here "appear" maps to object-enter-area, while
                                            // getEventRules registers object-presence for rules
                                            // containing "appear". Such an event is raised only if
                                            // object-enter-area is also registered and enabled.
                                            alarmType = SymEvents.AlarmTypeEnum.ateOBJECTENTERAREA;
                                        }
                                        else if (inputPortIdLower.Contains("enter"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateOBJECTENTERAREA;
                                        }
                                        else if (inputPortIdLower.Contains("exit"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateOBJECTEXITAREA;
                                        }
                                        else if (inputPortIdLower.Contains("intrusion"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (inputPortIdLower.Contains("license"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        else if (inputPortIdLower.Contains("passing"))
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateTRIPWIRE;
                                        }
                                        else
                                        {
                                            alarmType = SymEvents.AlarmTypeEnum.ateANALYTICALARM;
                                        }
                                        if (alarmType != SymEvents.AlarmTypeEnum.ateNONE)
                                        {
                                            // The chosen type must be registered and enabled.
                                            // Types that getEventRules adds start disabled, so the
                                            // host has to enable them before any such alarm is
                                            // raised.
                                            SymEvents.IImplementedAlarmTypeInfo txn = m_alarms.FindAlarmTypeInfo(alarmType);

                                            if (txn != null && txn.Enabled && (needExit == false))
                                            {
                                                DebugLog(string.Format("Alarm[{1}] {0,24} alarm add {2}", eventsResponse.eventParams.eventType, eventTimestampUsec.ToLocalTime().ToString("s"), alarmType.ToString()));
                                                AlarmInfo Alarm = new AlarmInfo();
                                                Alarm.AdditionalDisplayText = alarmInfo;
                                                Alarm.alarmType = alarmType;
                                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                                Alarm.ResetAlarm = true;
                                                Alarm.obj = this;
                                                Alarm.dateTimeofTxnInUTC = eventTimestampUsec;
                                                Alarm.channelNumber = channelNumber;
                                                _EventProvider.GenerateSymmetryEvent(Alarm);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // safe range to log
                        dtEventReadStart = dtDebugHold.AddMilliseconds(1).ToLocalTime();
                    }
                    else
                    {
                        // A failed read is passed to getEventsURL and marks the camera offline
                        // once. The window start does not move, so the next successful read covers
                        // the missed period.
                        getEventsURL(string.Format("Event: Error={0} ", eventsResult.ErrorMessage), dtEventReadStart, dtEventReadEnd, m_videoChannel, null, null, null, 0);
                        if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                        {
                            m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                            SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                            if (info != null && info.Enabled)
                            {
                                AlarmInfo Alarm = new AlarmInfo();
                                Alarm.AdditionalDisplayText = "";
                                Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                                Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                                Alarm.ResetAlarm = true;
                                Alarm.obj = this;
                                Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                                Alarm.channelNumber = channelNumber;
                                _EventProvider.GenerateSymmetryEvent(Alarm);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, from the client or from parsing, is logged and ends this
                    // poll; the window stays where it was, and the status keeps whatever value it
                    // had reached.
                    DebugLog(string.Format("EventMonitor_EventAlarm: Error {0}", ex.Message));
                }
            }
            else
            {
                // Without a known version no request is made, and the camera is treated as
                // offline.
                if ((m_onlineStatus != SymConfig.OnlineStatusEnum.Offline) && (needExit == false))
                {
                    m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                    SymEvents.IImplementedAlarmTypeInfo info = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                    if (info != null && info.Enabled)
                    {
                        AlarmInfo Alarm = new AlarmInfo();
                        Alarm.AdditionalDisplayText = "";
                        Alarm.alarmType = SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST;
                        Alarm.deviceType = SymEvents.DeviceTypeEnum.dteCAMERA;
                        Alarm.ResetAlarm = true;
                        Alarm.obj = this;
                        Alarm.dateTimeofTxnInUTC = DateTime.UtcNow;
                        Alarm.channelNumber = channelNumber;
                        _EventProvider.GenerateSymmetryEvent(Alarm);
                    }
                }
            }
        }

        private void getEventsURL(string received,
            DateTime? dtFrom,
            DateTime? dtTo = null,
            string cameraId = null, 
            enumEventType? eventType = null,
            enumEventActionType? actionType = null,
            string ruleId = null, 
            int limit = 50)
        {
        }

        #endregion
        #region IStreamProvider Members

        /// <summary>
        /// Datatype of the recordings VideoClass
        /// </summary>
        public string RecordedVideoClass
        {
            // Recorded video reports the same bracketed class id as live video.
            get 
            {
                DebugLog("RecordedVideoClass");
                return VideoClass;
            }
        }

        /// <summary>
        /// Indicates if this source can provide recorded video
        /// If so, it must also expose a transaction that can create an IRecordedVideo object
        /// </summary>
        public bool SupportsRecordedVideo
        {
            // Always reports that recorded video is available.
            get { DebugLog("SupportsRecordedVideo=true"); return true;  }
        }

        /// <summary>
        /// Indicates the type of media stream this provider provides
        /// </summary>
        public string VideoClass
        {
            get 
            {
                // Returns the wrapper class's VideoWrapper value passed through WithBrackets;
                // RecordedVideoClass returns the same value.
                DebugLog("VideoClass: " + QUARIRIAFensafenWAVEWrapper.VideoWrapper);
                return QUARIRIAFensafenWAVEWrapper.VideoWrapper.WithBrackets(); 
            }
        }

        #endregion
        #region Configuration Provider

        /// <summary>
        /// Returning NotHandled with a null pointer lets the COM interop layer carry on with its
        /// normal interface lookup, so the interfaces listed on the class are found the usual way.
        /// </summary>
        CustomQueryInterfaceResult ICustomQueryInterface.GetInterface(ref Guid iid, out IntPtr ppv)
        {
            ppv = IntPtr.Zero;
            return CustomQueryInterfaceResult.NotHandled;
        }

        /// <summary>
        /// Counts the pages the query helpers have added; it is zero until a query succeeds while
        /// online configuration is in use.
        /// </summary>
        public int ConfigPageCount
        {
            get { return m_configPages.Count; }
        }

        public string get_ConfigPageClass(int index)
        {
            // An index at or past the count returns the empty GUID's text instead of throwing. A
            // negative index reaches the list indexer, which throws ArgumentOutOfRangeException.
            if (index < this.ConfigPageCount)
                return m_configPages[index];
            else
            {
                return Guid.Empty.ToString();
            }
        }

        /// <summary>
        /// called to load the object model
        /// </summary>
        public void Load(SymConfig.ISMSItemPropertyBag propertyBag)
        {
            // Restores state from the property bag, then contacts the server. A null bag returns
            // before anything is read, so DoOnline does not run either.
            DebugLog("Load Start");

            if (propertyBag == null)
                return;

            // Every stored key and value is logged first, so a saved configuration can be compared
            // with what the rest of Load reads.
            for (int i = 0; i < propertyBag.Count; i++)
            {
                string key = propertyBag[i];
                object data = propertyBag.get_PropertyValue(i);
                DebugLog(string.Format("Load: {0}={1}", key, (string)data.ToString()));

            }

            // load the channel information from the storage bag
            dynamic value = propertyBag.Read("VideoChannel");
            // Tours are stored as one serialized string under "Tours". A missing entry keeps the
            // current list, and a null result from Deserialize is replaced by an empty list.
            value = propertyBag.Read("Tours");
            if (value != null)
            {
                m_ptzPresetTours = QUARIRIA.ZallaRio.Serializers.ListSerializer<PTZPresetTourListSerializer, List<SymCamera.IPTZPresetTour>>.Deserialize(value, new List<SymCamera.IPTZPresetTour>());
            }
            if (m_ptzPresetTours == null)
            {
                m_ptzPresetTours = new List<SymCamera.IPTZPresetTour>();
            }
            // This loop only logs each tour and its presets. Entries that are not this assembly's
            // tour or preset types are logged by description alone.
            foreach (SymCamera.IPTZPresetTour tour in m_ptzPresetTours)
            {
                DebugLog(string.Format("Tour: {0} {1} ", tour.Description, tour.UniqueReference));
                DebugLog("Preset Count: " + tour.PTZTourPresetDataCount.ToString());
                if (tour.PTZTourPresetDataCount > 0)
                {
                    for (int j = 0; j < tour.PTZTourPresetDataCount; j++)
                    {
                        SymCamera.IPTZTourPresetData ptzind = tour[j];
                        if (ptzind is QUARIRIA.ZallaRio.PTZTours.PTZTourPresetData == false)
                        {
                            DebugLog("Preset-null: " + ptzind.PTZPresetData.Description);
                        }
                        else
                        {
                            PTZTours.PTZPresetData ptzdata = ptzind.PTZPresetData as QUARIRIA.ZallaRio.PTZTours.PTZPresetData;
                            if (ptzdata == null)
                            {
                                DebugLog("Preset: " + ptzind.PTZPresetData.Description);
                            }
                            else
                            {
                                DebugLog("Preset: " + ptzdata.Description + " ID: " + ptzdata.PresetId + " Uni: " + ptzdata.UniqueReference);

                            }
                        }
                    }
                }
            }
            // alarms and txn information
            value = propertyBag.Read("Alarms");
            // Alarms are restored from "Alarms" into a new collection of this plugin's own type; a
            // missing entry keeps the collection made in the constructor.
            if (value != null)
            {
                m_alarms = QUARIRIA.ZallaRio.Serializers.ListSerializer<AlarmTypeInfoListSerializer, SymEvents.IImplementedAlarmTypesCollection>.Deserialize(value, new FensafenWAVEImplementedAlarmTypesCollection());
            }
            if (m_alarms == null)
            {
                m_alarms = new FensafenWAVEImplementedAlarmTypesCollection();
            }
            DebugLog("AlarmsCount=" + m_alarms.Count.ToString());
            // An empty set gets three default types: motion, signal lost and signal restored.
            // Motion is explicitly disabled, and the other two keep whatever Enabled value Add
            // gives them.
            if (m_alarms.Count == 0)
            {
                DebugLog("empty alarms");
                m_alarms.Add(SymEvents.AlarmTypeEnum.ateMOTIONALARM);
                m_alarms.Add(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALLOST);
                m_alarms.Add(SymEvents.AlarmTypeEnum.ateVIDEOSIGNALRESTORED);
                SymEvents.IImplementedAlarmTypeInfo i = m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateMOTIONALARM);
                if (i != null)
                {
                    i.Enabled = false;
                }
            }

            // Audio flags are stored as integers, so any nonzero value means on, matching the 1 or
            // 0 that Save writes.
            value = propertyBag.Read("EnableAudio");
            if (value != null)
            {
                this.EnableAudio = ((int)value != 0);
            }
            value = propertyBag.Read("EnableAudioRecording");
            if (value != null)
            {
                this.EnableAudioRecording = ((int)value != 0);
            }
            // DoOnline runs after the stored values are applied. When the server answers, its
            // audio state, camera name and status replace what was just loaded, and getEventRules
            // may add alarm types to the restored set.
            DoOnline();
            DebugLog("Load End");
            // The final loop logs each alarm type with its Enabled flag as it stands after the
            // server query.
            for (int i = 0; i < m_alarms.Count; i++)
            {
                SymEvents.IImplementedAlarmTypeInfo info = m_alarms[i];
                DebugLog(string.Format("{0}={1}", info.ImplementedAlarmType, info.Enabled));

            }
        }

        /// <summary>
        /// called to persist the object model
        /// </summary>
        public void Save(SymConfig.ISMSItemPropertyBag propertyBag)
        {
            DebugLog("Save Start");
            if (propertyBag == null)
                return;
            // Nothing is written when the license had expired at construction time, so the host
            // keeps its previously stored values.
            if (_LicenseExpired)
            {
                DebugLog("Save: License expired");
                return;
            }
            // save information
            string str = QUARIRIA.ZallaRio.Serializers.ListSerializer<PTZPresetTourListSerializer, List<SymCamera.IPTZPresetTour>>.Serialize(m_ptzPresetTours);
            // Keys and formats mirror Load: tours and alarms as serialized strings, audio flags as
            // 1 or 0.
            propertyBag.Write("Tours", str);
            str = QUARIRIA.ZallaRio.Serializers.ListSerializer<AlarmTypeInfoListSerializer, SymEvents.IImplementedAlarmTypesCollection>.Serialize(m_alarms);
            propertyBag.Write("Alarms", str);
            propertyBag.Write("EnableAudio", this.EnableAudio ? 1 : 0);
            propertyBag.Write("EnableAudioRecording", this.EnableAudioRecording ? 1 : 0);
            DebugLog("Save End");
        }

        #endregion
        #region Video Channel Selector

        /// <summary>
        /// current channel
        /// </summary>
        private string m_videoChannel = "VidChanNotInitialized";
        /// <summary>
        /// Setting the channel also fills an empty display text with the channel and searches the
        /// parent's channel collection for an entry with the same VideoChannel, storing its index
        /// in channelNumber. ParentObject must therefore be set first; otherwise channelNumber
        /// keeps its previous value.
        /// </summary>
        public string VideoChannel
        {
            get
            {
                return m_videoChannel;
            }
            set
            {
                m_videoChannel = value;
                // Set channelNumber
                if (string.IsNullOrWhiteSpace(_DisplayText))
                {
                    _DisplayText = value;
                }

                // The dynamic parent is cast explicitly; a null parent casts to null and skips the
                // scan.
                SymCamera.IVideoChannelDetailsCollection parent = (SymCamera.IVideoChannelDetailsCollection)_server;
                // set channel ID - to allow us to return Wave default channel format
                if (parent != null)
                {
                    // When several entries match, the last one wins. An index the collection
                    // rejects is logged and skipped without stopping the scan.
                    for (int i = 0; i <= parent.Count; i++)
                    {
                        try
                        {
                            SymCamera.IVideoChannelDetails chan = parent[i];
                            if (chan != null && chan.VideoChannel == VideoChannel)
                            {
                                channelNumber = i;
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugLog("VideoChannel" + ex.Message);
                        }
                    }
                }
                DebugLog("VideoChannel set: " + m_videoChannel + "(" + channelNumber.ToString() + ")");
            }
        }
        #endregion
        #region IVideoChannelDetails Implementation

        /// <summary>
        /// Gets / Sets the preferred display text
        /// </summary>
        string _DisplayText = "";
        /// <summary>
        /// Filled from the channel by the VideoChannel setter while empty, and replaced with the
        /// server's camera name whenever a query helper succeeds.
        /// </summary>
        public string DisplayText
        {
            get
            {
                DebugLog("DisplayText get:" + _DisplayText);
                return _DisplayText;
            }
            set
            {
                _DisplayText = value;
                DebugLog("DisplayText set:" + _DisplayText);
            }
        }


        /// <summary>
        /// Only a null or empty channel counts as no selection; the initial "VidChanNotInitialized"
        /// text counts as selected.
        /// </summary>
        bool CameraSelected()
        {
            DebugLog("Camera Selected");
            if (string.IsNullOrEmpty(this.VideoChannel))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Write-only. It stores the parent in both fields and copies the offline monitoring
        /// interval and enable flag from it. Each explicit cast from dynamic needs the parent to
        /// implement that interface or to be null, so the null checks only skip work for a null
        /// parent. It must run before StartEventThread, which reads OfflineMonitoringEnabled.
        /// </summary>
        public dynamic ParentObject
        {
            set
            {
                _server = value;
                m_server = (SymVideoServer.IServer)value;
                m_connSettings = (SymConfig.IIPConnectionSettings)value;

                DebugLog("ParentObject:" + (m_server == null ? "null" : m_server.GetHashCode().ToString("X8")));
                if (m_connSettings != null)
                {
                    // The parent is treated as a channel collection here only to log its channel
                    // count next to the address and user.
                    SymCamera.IVideoChannelDetailsCollection Cams = value;
                    DebugLog("ParentObject:" + m_connSettings.IPAddress + "/" + m_connSettings.Username + "/" + (Cams == null ? "" : Cams.Count.ToString()));
                }
                // New Logic for GetDataFromServer
                // 1. Get OfflineMonitorInterval from Server
                IGetDataFromServer realServer = (IGetDataFromServer)_server;
                if (realServer != null)
                {
                    this.OfflineMonitorInterval = realServer.OfflineMonitorInterval;
                }
                // 2. Get OfflineMonitoringEnabled
                SymVideoServer.IOfflineMonitoringStateProvider realServer2 = (SymVideoServer.IOfflineMonitoringStateProvider)_server;
                if (realServer2 != null)
                {
                    this.OfflineMonitoringEnabled = realServer2.OfflineMonitoringEnabled;
                }
                DebugLog("ParentObject End");
            }
        }

        /// <summary>
        /// Gets a device provider the ability to query other device providers
        /// </summary>
        public SymCamera.IVideoChannelDetailsCollection VideoChannelDetails
        {
            // Without a parent, a new Server object is returned instead of null, so callers always
            // receive a collection object.
            get
            {
                DebugLog("video channdetails: " + (m_server == null ? "NULL" : "not NULL"));
                if (m_server == null)
                    return new Server();
                else
                    return (SymCamera.IVideoChannelDetailsCollection)m_server;
            }
        }
        #endregion

        #region IPTZ implementation - All, Preset only
        #region Preset handling
        /// <summary>
        /// get the preset information
        /// </summary>
        public SymCamera.IPTZPresetInfo get_PTZPreset(int index)
        {
            // An out-of-range index returns a default PTZPresetInfo instead of throwing; a valid
            // index wraps the stored preset.
            DebugLog("get_PTZPreset " + index.ToString());
            // Preset Position
            if (index < 0 || index >= m_ptzPresets.Count)
            {
                return new PTZPresetInfo();
            }
            return new PTZPresetInfo(m_ptzPresets[index]);
        }

        /// <summary>
        /// clears all presets
        /// </summary>
        public void ClearPresets()
        {
            DebugLog("ClearPresets");
            m_ptzPresets.Clear();
        }

        /// <summary>
        /// add a specific preset
        /// </summary>
        public void AddPreset(Int32 Number, string Description)
        {
            //Add Preset
            DebugLog("AddPreset(" + Number.ToString() + ", " + Description + ")");
            // The host's number becomes the preset's local number. No server id or unique
            // reference is assigned here.
            PTZTours.PTZPresetData data = new PTZTours.PTZPresetData(Description, (int)Number);
            m_ptzPresets.Add(data);

        }

        /// <summary>
        /// count of presets
        /// </summary>
        public int PTZPresetCount
        {
            get
            {
                DebugLog("PTZPresetCount get:" + m_ptzPresets.Count.ToString());
                return m_ptzPresets.Count;
            }
        }

        public SymCamera.PTZSettings Focus { get; set; }

        public SymCamera.PTZSettings PanTilt { get; set; }

        public SymCamera.PTZSettings Zoom { get; set; }

        /// <summary>
        /// sends us information about supported presets
        /// </summary>
        public bool PTZPresetsSupported
        {
            // False until a query helper finds preset capability on the camera.
            get
            {
                DebugLog("PTZPresetsSupported get:" + _PTZPresetsSupported.ToString());
                return _PTZPresetsSupported;
            }
        }
        /// <summary>
        /// sends us the count of preset information
        /// </summary>
        public int PTZPresetDataCount
        {
            get
            {
                DebugLog("PTZPresetDataCount " + this.m_ptzPresets.Count.ToString());
                return this.m_ptzPresets.Count;
            }
        }

        /// <summary>
        /// preset information
        /// </summary>
        SymCamera.IPTZPresetData SymCamera.IPTZPresetSettings.this[int index] => get_PTZPresetData(index);
        /// <summary>
        /// An out-of-range index gets a placeholder preset described "No Preset Data" with number 0
        /// instead of an exception; the explicit IPTZPresetSettings indexer routes here.
        /// </summary>
        public SymCamera.IPTZPresetData get_PTZPresetData(int index)
        {
            DebugLog("PTZ getprset data " + index.ToString());
            if (index < 0 || index >= this.m_ptzPresets.Count)
            {
                return new PTZTours.PTZPresetData("No Preset Data", 0);
            }
            return this.m_ptzPresets[index];
        }

        /// <summary>
        /// Looks up the preset whose PresetData text equals the number in decimal, so 2 matches
        /// "2", and asks the server to move the camera there by the preset's server id. An unknown
        /// number only logs and records the action.
        /// </summary>
        public void SendPreset(int presetNumber)
        {
            // Move to particular preset
            string logs = "SendPreset " + presetNumber.ToString();
            DebugLog(logs);
            m_lastAction = logs;

            // find the preset item from our list
            SymCamera.IPTZPresetData pd = this.m_ptzPresets.FirstOrDefault(x => x.PresetData == presetNumber.ToString());
            if (pd != null)
            {
                PTZTours.PTZPresetData presetData = (PTZTours.PTZPresetData)pd;
                // Connection details are read back through this object's own IIPConnectionSettings
                // interface.
                SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;

                {
                    // The version is checked only when none is known yet, so after the first
                    // successful check these calls reuse it and its authentication type.
                    if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                    {
                        CheckVersion(details.IPAddress, details.Username, details.Password);
                    }
                    WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                    systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    if (authType == "Bearer")
                    {
                        // Get the Session
                        systemClient.GetSessionTokenClient();
                    }
                    // The server call receives the TrimBrackets form of the channel, the preset's
                    // server id and the literal 1.
                    var result = systemClient.postActivatePresetPtz(this.m_videoChannel.TrimBrackets(), presetData.PresetId, 1);
                }
            }
        }

        /// <summary>
        /// Only logs the request.
        /// </summary>
        public void SetPreset(int presetNumber)
        {
            DebugLog("SetPreset " + presetNumber.ToString());
        }

        /// <summary>
        /// Uses the same number lookup as SendPreset and asks the server to delete that preset by
        /// its server id. The local m_ptzPresets list keeps the entry until GetPresetsPtzAsync
        /// rebuilds it.
        /// </summary>
        public void RemovePreset(int presetNumber)
        {
            // Remove a preset
            DebugLog("RemovePreset " + presetNumber.ToString());

            // find the preset item from our list
            SymCamera.IPTZPresetData pd = this.m_ptzPresets.FirstOrDefault(x => x.PresetData == presetNumber.ToString());
            if (pd != null)
            {
                PTZTours.PTZPresetData presetData = (PTZTours.PTZPresetData)pd;
                SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;

                {
                    if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                    {
                        CheckVersion(details.IPAddress, details.Username, details.Password);
                    }
                    WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                    systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    if (authType == "Bearer")
                    {
                        // Get the Session
                        systemClient.GetSessionTokenClient();
                    }
                    var result = systemClient.postRemovePresetPtz(this.m_videoChannel.TrimBrackets(), presetData.PresetId);
                }
            }
        }

        /// <summary>
        /// Matches on UniqueReference, which GetPresetsPtzAsync sets to the server id, then
        /// activates that preset the same way as SendPreset.
        /// </summary>
        public void ActivatePresetReference(string uniquePresetReference)
        {
            // Move to particular preset

            DebugLog("ActivatePresetReference " + uniquePresetReference);

            // find the preset item from our list
            SymCamera.IPTZPresetData pd = this.m_ptzPresets.FirstOrDefault(x => x.UniqueReference == uniquePresetReference);
            if (pd != null)
            {
                PTZTours.PTZPresetData presetData = (PTZTours.PTZPresetData)pd;
                SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;

                {
                    if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                    {
                        CheckVersion(details.IPAddress, details.Username, details.Password);
                    }
                    WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                    systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    if (authType == "Bearer")
                    {
                        // Get the Session
                        systemClient.GetSessionTokenClient();
                    }
                    var result = systemClient.postActivatePresetPtz(this.m_videoChannel.TrimBrackets(), presetData.PresetId, 1);
                }
            }
        }
        #endregion
        #region Other PTZ handling

        /// <summary>
        /// Sends a continuous move with the pan speed as x, negated for left, and zero tilt and
        /// zoom; 0.4 to the left sends x -0.4, y 0, z 0. Being async void, the call returns to the
        /// host at its first await.
        /// </summary>
        async void SymCamera.IPTZController.Pan(double speedRatio, SymCamera.PanDirectionEnum direction)
        {
            SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;

            double zSpeed = 0.0d;
            double xSpeed = speedRatio;
            if (direction == SymCamera.PanDirectionEnum.PTZ_PAN_LEFT)
            {
                xSpeed = xSpeed * -1.0d;
            }
            double ySpeed = 0.0d;
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersionAsync(details.IPAddress, details.Username, details.Password);
                }
                WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                if (authType == "Bearer")
                {
                    // Get the Session
                    await systemClient.GetSessionTokenAsync();
                }
                await systemClient.postContinuousMovePtzAsync(this.m_videoChannel.TrimBrackets(), xSpeed, ySpeed, zSpeed);
            }
        }

        /// <summary>
        /// Tilt maps to y, negated for down, so 0.3 down sends x 0, y -0.3, z 0.
        /// </summary>
        async void SymCamera.IPTZController.Tilt(double speedRatio, SymCamera.TiltDirectionEnum direction)
        {
            SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;

            double xSpeed = 0.0d;
            double ySpeed = speedRatio;
            double zSpeed = 0.0d;
            if (direction == SymCamera.TiltDirectionEnum.PTZ_TILT_DOWN)
            {
                ySpeed = ySpeed * -1.0d;
            }

            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersionAsync(details.IPAddress, details.Username, details.Password);
                }
                WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                if (authType == "Bearer")
                {
                    // Get the Session
                    await systemClient.GetSessionTokenAsync();
                }
                await systemClient.postContinuousMovePtzAsync(this.m_videoChannel.TrimBrackets(), xSpeed, ySpeed, zSpeed);
            }
        }

        /// <summary>
        /// Zoom maps to z, negated for zoom out, with pan and tilt fixed at 0; 0.7 out sends z
        /// -0.7.
        /// </summary>
        async void SymCamera.IPTZZoomController.Zoom(double speedRatio, SymCamera.ZoomDirectionEnum direction)
        {
            double zSpeed = speedRatio;
            if (direction == SymCamera.ZoomDirectionEnum.PTZ_ZOOM_OUT)
            {
                zSpeed = zSpeed * -1.0d;
            }
            SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersionAsync(details.IPAddress, details.Username, details.Password);
                }
                WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                if (authType == "Bearer")
                {
                    // Get the Session
                    await systemClient.GetSessionTokenAsync();
                }
                await systemClient.postContinuousMovePtzAsync(this.m_videoChannel.TrimBrackets(), 0.0d, 0.0d, zSpeed);
            }
        }

        /// <summary>
        /// Focus uses its own continuous focus request. Near focus negates the speed, so 0.5 near
        /// sends -0.5.
        /// </summary>
        async void SymCamera.IPTZFocusController.Focus(double speedRatio, SymCamera.FocusDirectionEnum direction)
        {
            SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;

            double fspeed = speedRatio;
            if (direction == SymCamera.FocusDirectionEnum.PTZ_FOCUS_NEAR)
            {
                fspeed = fspeed * -1.0d;
            }
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersionAsync(details.IPAddress, details.Username, details.Password);
                }
                WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                if (authType == "Bearer")
                {
                    // Get the Session
                    await systemClient.GetSessionTokenAsync();
                }
                await systemClient.postContinuousFocusPtzAsync(this.m_videoChannel.TrimBrackets(), fspeed);
            }
        }

        /// <summary>
        /// Combines pan and tilt in one move: left negates x and down negates y, so 0.2 right with
        /// 0.6 down sends x 0.2, y -0.6, z 0.
        /// </summary>
        async void SymCamera.IPTZVariable.PanTilt(double panSpeedRatio, SymCamera.PanDirectionEnum panDirection, double tiltSpeedRatio, SymCamera.TiltDirectionEnum tiltDirection)
        {
            SymConfig.IIPConnectionSettings details = (SymConfig.IIPConnectionSettings)this;

            double zSpeed = 0.0d;
            double xSpeed = panSpeedRatio;
            if (panDirection == SymCamera.PanDirectionEnum.PTZ_PAN_LEFT)
            {
                xSpeed = xSpeed * -1.0d;
            }
            double ySpeed = tiltSpeedRatio;
            if (tiltDirection == SymCamera.TiltDirectionEnum.PTZ_TILT_DOWN)
            {
                ySpeed = ySpeed * -1.0d;
            }
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersionAsync(details.IPAddress, details.Username, details.Password);
                }
                WaveServerAPIClient systemClient = new WaveServerAPIClient(details.IPAddress, details.Username, details.Password, authType, "https");
                systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                if (authType == "Bearer")
                {
                    // Get the Session
                    await systemClient.GetSessionTokenAsync();
                }
                await systemClient.postContinuousMovePtzAsync(this.m_videoChannel.TrimBrackets(), xSpeed, ySpeed, zSpeed);
            }
        }
        #endregion
        #endregion

        #region IGetDataFromCamera

        /// <summary>
        /// IP address
        /// </summary>
        public string IPAddress { get { return m_camIpAddress; } set { m_camIpAddress = value; DebugLog("IPAddress set:" + m_camIpAddress); } }
        /// <summary>
        /// cam offline flag
        /// </summary>
        public bool Offline { get { DebugLog("Offline get:" + m_camoffline.ToString()); return m_camoffline; } set { m_camoffline = value; DebugLog("Offline set:" + m_camoffline.ToString()); } }
        /// <summary>
        /// password
        /// </summary>
        public string Password { get { return m_camPassword; } set { m_camPassword = value; DebugLog("Password set"); } }
        /// <summary>
        /// username
        /// </summary>
        public string Username { get { return m_camUsername; } set { m_camUsername = value; DebugLog("Username set:" + m_camUsername); } }
        /// <summary>
        /// camera online
        /// </summary>
        public bool UseOnlineConfiguration
        {
            get
            {
                DebugLog("UseOnlineConfiguration get: " + m_useonline.ToString());
                return m_useonline;
            }
            // Turning online configuration on runs DoOnline immediately, which queries the server
            // and adds configuration pages; turning it off removes no pages that were already
            // added.
            set
            {
                m_useonline = value;
                DebugLog("UseOnlineConfiguration set: " + m_useonline.ToString());
                if (m_useonline)
                    DoOnline();
            }
        }
        /// <summary>
        /// current online status of the device
        /// </summary>
        public SymConfig.OnlineStatusEnum OnlineStatus
        {
            get
            {
                DebugLog("OnlineStatus get: " + m_onlineStatus.ToString());
                return m_onlineStatus;
            }
            // The host can overwrite the status. The polling code compares against whatever value
            // is stored, so setting it decides which transition alarm the next check can raise.
            set
            {
                m_onlineStatus = value;
                DebugLog("OnlineStatus set: " + m_onlineStatus.ToString());
            }
        }
        #endregion
        #region PTZ Preset Tours
        /// <summary>
        /// count of presets
        /// </summary>
        public int PTZPresetTourCount
        {
            get
            {
                DebugLog("Ptz presettourcount " + this.m_ptzPresetTours.Count.ToString());
                return m_ptzPresetTours.Count;
            }
        }

        /// <summary>
        /// preset information
        /// </summary>
        SymCamera.IPTZPresetTour SymCamera.IPTZPresetTours.this[int index] => get_PTZPresetTour(index);
        /// <summary>
        /// An out-of-range index returns a new PTZPresetTour rather than throwing.
        /// </summary>
        public SymCamera.IPTZPresetTour get_PTZPresetTour(int index)
        {
            DebugLog("get ptzpresettour " + index.ToString());
            if (index < 0 || index >= m_ptzPresetTours.Count)
            {
                return new PTZPresetTour();
            }
            else
            {
                return m_ptzPresetTours[index];
            }
        }

        /// <summary>
        /// Tours are appended with no duplicate check; Save persists the list as it stands.
        /// </summary>
        public void AddTour(SymCamera.IPTZPresetTour presetTour)
        {
            DebugLog("AddTour");
            this.m_ptzPresetTours.Add(presetTour);
        }

        /// <summary>
        /// clears all tours
        /// </summary>
        public void ClearTours()
        {
            DebugLog("clear tours");
            m_ptzPresetTours.Clear();
        }
        #endregion
        #region IExtendedRecordingControl

        /// <summary>
        /// Needs a non-blank address, user, password and channel, then a known version. It enables
        /// recording for the channel through the client that matches the authentication type and
        /// logs a failure. It then posts a server event captioned "StartRecording" that names the
        /// channel, whether or not enabling worked.
        /// </summary>
        public async void StartRecording()
        {
            DebugLog("StartRecording");
            SymConfig.IIPConnectionSettings settings = this;
            if (!string.IsNullOrWhiteSpace(settings.IPAddress)
                && !string.IsNullOrWhiteSpace(settings.Username)
                && !string.IsNullOrWhiteSpace(settings.Password)
                && !string.IsNullOrWhiteSpace(m_videoChannel))
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersion(settings);
                }
                if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    if (authType == "Bearer")
                    {
                        WaveRESTClient client = new WaveRESTClient(settings.IPAddress, settings.Username, settings.Password, "Bearer", "https");
                        client.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                        // Get the Session
                        await client.GetSessionTokenAsync();
                        var clientResult = await client.CameraRecordingEnableAsync(m_videoChannel, true);
                        if (clientResult.Error != WaveErrorResults.STATUS_OK)
                        {
                            DebugLog("StartRecording: " + clientResult.ErrorMessage);
                        }
                    }
                    else
                    {
                        // The Basic-path client gets no Version and fetches no session token.
                        WaveSystemApiClient client = new WaveSystemApiClient(settings.IPAddress, settings.Username, settings.Password, authType, "https");
                        var clientResult = await client.CameraRecordingEnableAsync(m_videoChannel, true);
                        if (clientResult.Error != WaveErrorResults.STATUS_OK)
                        {
                            DebugLog("StartRecording: " + clientResult.ErrorMessage);
                        }
                    }

                    // The timestamp is UTC in sortable form with a "Z" suffix, shaped
                    // yyyy-MM-ddTHH:mm:ssZ. The metadata is JSON holding a cameraRefs list with
                    // this channel; that list always has one entry, so the JSON branch always
                    // runs.
                    DateTime dt = DateTime.UtcNow;
                    CreateEventRequest eventrequest = new CreateEventRequest();
                    eventrequest.timestamp = dt.ToString("s") + "Z";
                    eventrequest.caption = "StartRecording";
                    eventrequest.description = this.DisplayText + " StartRecording";
                    eventrequest.metadata = "";
                    Dictionary<string, object> metadata = new Dictionary<string, object>();
                    var cameraRefs = new List<string>();
                    cameraRefs.Add(m_videoChannel);
                    metadata.Add("cameraRefs", cameraRefs);
                    if (cameraRefs.Count > 0)
                    {
                        eventrequest.metadata = WaveVMSApi.Utility.ToJson(metadata);
                    }
                    {
                        WaveServerAPIClient systemClient = new WaveServerAPIClient(settings.IPAddress, settings.Username, settings.Password, authType, "https");
                        systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                        if (authType == "Bearer")
                        {
                            // Get the Session
                            await systemClient.GetSessionTokenAsync();
                        }
                        await systemClient.getCreateEventAsync(eventrequest);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors StartRecording, with recording disabled and an event captioned "StopRecording".
        /// </summary>
        public async void StopRecording()
        {
            DebugLog("StopRecording");
            SymConfig.IIPConnectionSettings settings = this;
            if (!string.IsNullOrWhiteSpace(settings.IPAddress)
                && !string.IsNullOrWhiteSpace(settings.Username)
                && !string.IsNullOrWhiteSpace(settings.Password)
                && !string.IsNullOrWhiteSpace(m_videoChannel))
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersion(settings);
                }
                if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    if (authType == "Bearer")
                    {
                        WaveRESTClient client = new WaveRESTClient(settings.IPAddress, settings.Username, settings.Password, "Bearer", "https");
                        client.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                        // Get the Session
                        await client.GetSessionTokenAsync();
                        var clientResult = await client.CameraRecordingEnableAsync(m_videoChannel, false);
                        if (clientResult.Error != WaveErrorResults.STATUS_OK)
                        {
                            DebugLog("StartRecording: " + clientResult.ErrorMessage);
                        }
                    }
                    else
                    {
                        WaveSystemApiClient client = new WaveSystemApiClient(settings.IPAddress, settings.Username, settings.Password, authType, "https");
                        var clientResult = await client.CameraRecordingEnableAsync(m_videoChannel, false);
                        if (clientResult.Error != WaveErrorResults.STATUS_OK)
                        {
                            DebugLog("StartRecording: " + clientResult.ErrorMessage);
                        }
                    }

                    DateTime dt = DateTime.UtcNow;
                    CreateEventRequest eventrequest = new CreateEventRequest();
                    eventrequest.timestamp = dt.ToString("s") + "Z";
                    eventrequest.caption = "StopRecording";
                    eventrequest.description = this.DisplayText + " StopRecording";
                    eventrequest.metadata = "";
                    Dictionary<string, object> metadata = new Dictionary<string, object>();
                    var cameraRefs = new List<string>();
                    cameraRefs.Add(m_videoChannel);
                    metadata.Add("cameraRefs", cameraRefs);
                    if (cameraRefs.Count > 0)
                    {
                        eventrequest.metadata = WaveVMSApi.Utility.ToJson(metadata);
                    }
                    {
                        WaveServerAPIClient systemClient = new WaveServerAPIClient(settings.IPAddress, settings.Username, settings.Password, authType, "https");
                        systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                        if (authType == "Bearer")
                        {
                            // Get the Session
                            await systemClient.GetSessionTokenAsync();
                        }
                        await systemClient.getCreateEventAsync(eventrequest);
                    }
                }
            }
        }

        /// <summary>
        /// Records "TagVideo" as the last action, enables recording unless the last query reported
        /// the camera recording, then posts an event captioned "StartRecording" for the channel.
        /// </summary>
        public async void TagVideo(DateTime tagVideoStartDateTime, DateTime tagVideoEndDateTime)
        {
            DebugLog("TagVideo[" + DateTime.Now.ToString("s") + "]" + tagVideoStartDateTime.ToLocalTime().ToString("s") + " - " + tagVideoEndDateTime.ToLocalTime().ToString("s"));
            m_lastAction = "TagVideo";

            SymConfig.IIPConnectionSettings settings = this;
            if (!string.IsNullOrWhiteSpace(settings.IPAddress)
                && !string.IsNullOrWhiteSpace(settings.Username)
                && !string.IsNullOrWhiteSpace(settings.Password)
                && !string.IsNullOrWhiteSpace(m_videoChannel))
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersion(settings);
                }
                if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    // Recording is enabled only while mRecording is false, that is, when no query
                    // has reported the status "Recording".
                    if (this.mRecording == false)
                    {
                        if (authType == "Bearer")
                        {
                            WaveRESTClient client = new WaveRESTClient(settings.IPAddress, settings.Username, settings.Password, "Bearer", "https");
                            client.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                            // Get the Session
                            await client.GetSessionTokenAsync();
                            var clientResult = await client.CameraRecordingEnableAsync(m_videoChannel, true);
                            if (clientResult.Error != WaveErrorResults.STATUS_OK)
                            {
                                DebugLog("TagVideo: " + clientResult.ErrorMessage);
                            }
                        }
                        else
                        {
                            WaveSystemApiClient client = new WaveSystemApiClient(settings.IPAddress, settings.Username, settings.Password, authType, "https");
                            var clientResult = await client.CameraRecordingEnableAsync(m_videoChannel, true);
                            if (clientResult.Error != WaveErrorResults.STATUS_OK)
                            {
                                DebugLog("TagVideo: " + clientResult.ErrorMessage);
                            }
                        }
                    }
                    DateTime dt = DateTime.UtcNow;
                    CreateEventRequest eventrequest = new CreateEventRequest();
                    eventrequest.timestamp = dt.ToString("s") + "Z";
                    eventrequest.caption = "StartRecording";
                    eventrequest.description = this.DisplayText + " StartRecording";
                    eventrequest.metadata = "";
                    Dictionary<string, object> metadata = new Dictionary<string, object>();
                    var cameraRefs = new List<string>();
                    cameraRefs.Add(m_videoChannel);
                    metadata.Add("cameraRefs", cameraRefs);
                    if (cameraRefs.Count > 0)
                    {
                        eventrequest.metadata = WaveVMSApi.Utility.ToJson(metadata);
                    }
                    {
                        WaveServerAPIClient systemClient = new WaveServerAPIClient(settings.IPAddress, settings.Username, settings.Password, authType, "https");
                        systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                        if (authType == "Bearer")
                        {
                            // Get the Session
                            await systemClient.GetSessionTokenAsync();
                        }
                        await systemClient.getCreateEventAsync(eventrequest);
                    }
                }
            }
        }
        /// <summary>
        /// this camera does not implement the feature
        /// </summary>
        public bool UseNVRRecording
        {
            // Always reports false.
            get
            {
                DebugLog("UseNVRRecording:" + false.ToString());
                return false;
            }
        }
        #endregion

        #region IAudioSettings / IAudioRecordingSettings

        /// <summary>
        /// Load sets it from the stored flag, and the query helpers then set it from the server's
        /// audio state after first resetting both audio flags to false.
        /// </summary>
        public bool EnableAudio
        {
            get
            {
                DebugLog("EnableAudio Get: " + this._EnableAudio.ToString());
                return this._EnableAudio;
            }
            set
            {
                this._EnableAudio = value;
                DebugLog("EnableAudio Set: " + this._EnableAudio.ToString());
            }
        }

        public bool EnableAudioRecording
        {
            get
            {
                DebugLog("EnableAudioRecording Get: " + this._EnableAudioRecording.ToString());
                return this._EnableAudioRecording;
            }
            set
            {
                this._EnableAudioRecording = value;
                DebugLog("EnableAudioRecording Set: " + this._EnableAudioRecording.ToString());
            }
        }
        #endregion

        #region IClipSearch Members

        /// <summary>
        /// Asks the server for recorded periods of this channel between the two times converted to
        /// local time, and folds them into clips. A period whose start lies in the same calendar
        /// minute as the last clip's end extends that clip; any other period opens a new clip.
        /// Periods are handled in the order the server returns them.
        /// </summary>
        public SymCamera.IClipCollection Search(DateTime searchStartDateTime, DateTime searchEndDateTime, bool requestAllFileUrls)
        {
            // Captured once, so every in-progress period in this search gets the same end time.
            DateTime dtNow = DateTime.Now;

            DateTime dtLocalStart = searchStartDateTime.ToLocalTime();
            DateTime dtLocalEnd = searchEndDateTime.ToLocalTime();
            DebugLog("IClipSearch Search: IN START=" + searchStartDateTime.ToString() + " - END=" + searchEndDateTime.ToString());
            DebugLog("IClipSearch Search: LOCAL START=" + dtLocalStart.ToString() + " - END=" + dtLocalEnd.ToString());

            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                CheckVersion(IPAddress, Username, Password);
            }
            WaveSystemApiClient systemClient = new WaveSystemApiClient(IPAddress, Username, Password, authType, "https");
            systemClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
            if (authType == "Bearer")
            {
                // Get the Session
                systemClient.GetSessionTokenClient();
            }
            var resultRecordedPeriod = systemClient.getRecordedTimePeriods(VideoChannel.TrimBrackets(), dtLocalStart, dtLocalEnd, null);
            SampleClipCollection clips = new SampleClipCollection();

            foreach (var cam in resultRecordedPeriod.Response.reply)
            {
                foreach (var rec in cam.periods)
                {
                    double lStartMSecs = rec.startTimeMs;
                    double lDurationMs = rec.durationMs;
                    DateTime dtStart = Utility.Utility.UtcMsToDateTime(lStartMSecs);
                    // A duration of -1 marks a recording still in progress; its end is set to
                    // thirty seconds before the search began, in UTC.
                    if (lDurationMs == (double)-1)
                    {
                        // in progress
                        DateTime dtEnd = dtNow.AddSeconds(-30).ToUniversalTime();
                        if (clips.ClipCount == 0)
                        {
                            // add clip as is
                            clips.AddClip(new SampleClip(dtStart, dtEnd, "", null));
                        }
                        else
                        {
                            int clipsCount = clips.ClipCount - 1;
                            SampleClip c = clips.get_Clip(clipsCount) as SampleClip;
                            // Only the year-to-minute fields are compared, not the length of the
                            // gap. A clip ending 10:15:40 followed by a period starting 10:15:55
                            // merges, while a clip ending 10:15:59 followed by 10:16:00 opens a
                            // new clip.
                            if ((c.EndDateTime.Year != dtStart.Year)
                                || (c.EndDateTime.Month != dtStart.Month)
                                || (c.EndDateTime.Day != dtStart.Day)
                                || (c.EndDateTime.Hour != dtStart.Hour)
                                || (c.EndDateTime.Minute != dtStart.Minute))
                            {
                                // add new clip
                                clips.AddClip(new SampleClip(dtStart, dtEnd, "", null));
                            }
                            else
                            {
                                // update clip
                                c.EndDateTime = dtEnd;
                            }
                        }
                    }
                    else
                    {
                        // not in progress
                        DateTime dtEnd = dtStart.AddMilliseconds(lDurationMs);
                        // Finished periods end at start plus duration; start 10:00:00 with 90000
                        // ms ends 10:01:30.
                        if (clips.ClipCount == 0)
                        {
                            // add clip as is
                            clips.AddClip(new SampleClip(dtStart, dtEnd, "", null));
                        }
                        else
                        {
                            int clipsCount = clips.ClipCount - 1;
                            SampleClip c = clips.get_Clip(clipsCount) as SampleClip;
                            if ((c.EndDateTime.Year != dtStart.Year)
                                || (c.EndDateTime.Month != dtStart.Month)
                                || (c.EndDateTime.Day != dtStart.Day)
                                || (c.EndDateTime.Hour != dtStart.Hour)
                                || (c.EndDateTime.Minute != dtStart.Minute))
                            {
                                clips.AddClip(new SampleClip(dtStart, dtEnd, "", null));
                            }
                            else
                            {
                                c.EndDateTime = dtEnd;
                            }
                        }
                    }
                }
            }
            return clips;

        }

        #endregion
        #region IDeviceTxnProviderDetails Implementation

        /// <summary>
        /// Returns the live collection, so Enabled changes the host makes here are what Save
        /// persists, what CreateTxnProvider copies and what the polling code checks.
        /// </summary>
        public SymEvents.ImplementedAlarmTypesCollection ImplementedAlarmTypeCollection
        {
            get
            {
                DebugLog("ImplementedAlarmTypeCollection " + m_alarms.Count.ToString());
                return m_alarms;
            }
        }
        #endregion

        /// <summary>
        /// True whenever any alarm type is registered; after Load, which fills an empty set with
        /// defaults, that is the normal case.
        /// </summary>
        public bool RequireConfiguration
        {
            get
            {
                DebugLog("RequireConfiguration get:" + ((m_alarms.Count == 0) ? "false" : "true"));
                if (m_alarms.Count == 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Returns the wrapper class's CameraEventProvider value passed through WithBrackets.
        /// </summary>
        public string TxnProviderClass
        {
            get
            {
                DebugLog("TxnProviderClass get: " + QUARIRIAFensafenWAVEWrapper.CameraEventProvider);
                return QUARIRIAFensafenWAVEWrapper.CameraEventProvider.WithBrackets();
            }
        }

        /// <summary>
        /// Queries the server for this camera when address, user, password and channel are all
        /// non-blank. A missing version triggers CheckVersion first, which also sets authType.
        /// Bearer servers are then read through getDeviceRecord and Basic ones through
        /// getCamerasEx. When the version check fails, nothing more happens and the status stays as
        /// it was.
        /// </summary>
        private void DoOnline()
        {
            SymConfig.IIPConnectionSettings settings = this;
            if (!string.IsNullOrWhiteSpace(settings.IPAddress)
                && !string.IsNullOrWhiteSpace(settings.Username)
                && !string.IsNullOrWhiteSpace(settings.Password)
                && !string.IsNullOrWhiteSpace(m_videoChannel))
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersion(settings);
                }
                if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    if (authType == "Bearer")
                    {
                        getDeviceRecord(settings);
                    }
                    else
                    {
                        getCamerasEx(settings);
                    }
                }
            }
        }


        /// <summary>
        /// Same steps as DoOnline, but the version check and the non-Bearer camera query use their
        /// async variants.
        /// </summary>
        private void DoOnlineAsync()
        {
            SymConfig.IIPConnectionSettings settings = this;
            if (!string.IsNullOrWhiteSpace(settings.IPAddress)
                && !string.IsNullOrWhiteSpace(settings.Username)
                && !string.IsNullOrWhiteSpace(settings.Password)
                && !string.IsNullOrWhiteSpace(m_videoChannel))
            {
                if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    CheckVersionAsync(settings);
                }
                if (!string.IsNullOrWhiteSpace(statisticsReportLastVersion))
                {
                    if (authType == "Bearer")
                    {
                        getDeviceRecord(settings);
                    }
                    else
                    {
                        getCamerasExAsync(settings);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the device record with a fresh session. On success it fills vendor, display
        /// text, status, recording flag and audio flags, registers alarm types from the server's
        /// event rules, and rebuilds presets when the camera supports them. Failure or an empty
        /// record sets the status to Offline.
        /// </summary>
        private void getDeviceRecord(SymConfig.IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null)
                return;

            WaveRESTClient cameraClient = new WaveRESTClient(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password, "Bearer", "https");
            cameraClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
            // Get the Session
            cameraClient.GetSessionTokenClient();
            var resultDeviceRecord = cameraClient.getDeviceRecord(m_videoChannel.TrimBrackets());
            DebugLog("getDeviceRecord:" + resultDeviceRecord.ErrorMessage);
            if (resultDeviceRecord.Error == WaveErrorResults.STATUS_OK && resultDeviceRecord.Response != null)
            {
                // Set to Online first, then corrected below from the reported status.
                this.m_onlineStatus = SymConfig.OnlineStatusEnum.Online;
                if (this.UseOnlineConfiguration)
                {
                    // Each successful call appends the page GUID again; this path does not clear
                    // the list.
                    m_configPages.Add(typeof(ConfigPages.CameraInfoPage).GUID.ToString("B"));
                }
                var cam = resultDeviceRecord.Response;
                vendor = cam.vendor;
                this._DisplayText = cam.name;

                // Event rules are read before the try block below, so an exception there leaves
                // getDeviceRecord and the DoOnline call that reached it.
                getEventRules(iPConnectionSettings);

                DebugLog("Status: " + cam.status);
                if (cam.status == "Online" || cam.status == "Recording")
                {
                    m_onlineStatus = SymConfig.OnlineStatusEnum.Online;
                }
                else
                {
                    m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                }
                if (cam.status == "Recording")
                {
                    this.mRecording = true;
                }
                // Both audio flags are reset to false before the record is read, so a record
                // without audio options turns audio off.
                this.EnableAudio = EnableAudioRecording = false;
                this._PTZPresetsSupported = false;
                try
                {
                    if (cam.options != null && cam.options.isAudioEnabled)
                    {
                        this.EnableAudio = EnableAudioRecording = true;
                    }

                    if (cam.parameters != null)
                    {
                        if (cam.parameters.ptzCapabilities != 0)
                        {
                            // Presets count as supported only when the capability bits include
                            // both CONTINUOUS_PAN_TILT_CAP and PRESETS_DEPRECATED_CAP; one of them
                            // alone does not qualify. A non-null ptzActiveObject alone, however,
                            // does.
                            PTZCapability capability = (PTZCapability)cam.parameters.ptzCapabilities;
                            if ((capability & PTZCapability.CONTINUOUS_PAN_TILT_CAP) == PTZCapability.CONTINUOUS_PAN_TILT_CAP)
                            {
                                if ((capability & PTZCapability.PRESETS_DEPRECATED_CAP) == PTZCapability.PRESETS_DEPRECATED_CAP)
                                {
                                    {
                                        // Camera type can do presets
                                        this._PTZPresetsSupported = true;
                                    }
                                }
                            }
                        }
                        if (cam.parameters.ptzActiveObject != null)
                        {
                            // Camera type can do presets
                            this._PTZPresetsSupported = true;
                        }
                        // When presets are supported, the local preset list is rebuilt from the
                        // server, and the tour page is offered when online configuration is in
                        // use.
                        if (this._PTZPresetsSupported)
                        {
                            // prepare preset array 
                            GetPresetsPtzAsync(iPConnectionSettings);
                            if (this.UseOnlineConfiguration)
                            {
                                m_configPages.Add(typeof(ConfigPages.TourPage).GUID.ToString("B"));
                            }
                        }
                    }
                }
                catch (Exception excep)
                {
                    DebugLog("getDeviceRecord:" + excep.ToString());
                }

            }
            else
            {
                this.m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
            }
        }
        /// <summary>
        /// Non-Bearer counterpart of getDeviceRecord. It lists the camera by its trimmed channel,
        /// takes the first entry, and reads audio and PTZ data from the name/value addParams. A
        /// failed or empty list sets the status to Unknown rather than Offline.
        /// </summary>
        private void getCamerasEx(SymConfig.IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null)
                return;

            WaveServerAPIClient cameraClient = new WaveServerAPIClient(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password, authType, "https");
            var resultCamera = cameraClient.getCamerasEx(m_videoChannel.TrimBrackets());
            DebugLog("getCamerasEx:" + resultCamera.ErrorMessage);
            if (resultCamera.Error == WaveErrorResults.STATUS_OK && resultCamera.Cameras != null && resultCamera.Cameras.Length > 0)
            {
                if (this.UseOnlineConfiguration)
                {
                    m_configPages.Add(typeof(ConfigPages.CameraInfoPage).GUID.ToString("B"));
                }
                var cam = resultCamera.Cameras.FirstOrDefault();
                this._DisplayText = cam.name;
                vendor = cam.vendor;

                getEventRules(iPConnectionSettings);

                DebugLog("Status: " + cam.status);
                if (cam.status == "Online" || cam.status == "Recording")
                {
                    m_onlineStatus = SymConfig.OnlineStatusEnum.Online;
                }
                else
                {
                    m_onlineStatus = SymConfig.OnlineStatusEnum.Offline;
                }
                if (cam.status == "Recording")
                {
                    this.mRecording = true;
                }
                this.EnableAudio = EnableAudioRecording = false;
                this._PTZPresetsSupported = false;
                try
                {
                    if (cam.addParams != null)
                    {
                        WaveVMSApi.getCameraEx_Addparam bAudioEnabled = cam.addParams.FirstOrDefault(x => x.name == "audioEnabled");
                        if (bAudioEnabled != null)
                        {
                            // "audioEnabled" is parsed with bool.Parse, so "true" or "False" work
                            // in any casing. Other text throws FormatException, which the catch
                            // logs, and the PTZ checks that follow are skipped.
                            bool isAudioEnabled = bool.Parse(bAudioEnabled.value);
                            this.EnableAudio = EnableAudioRecording = isAudioEnabled;
                        }
                        // PTZ Capabilities
                        WaveVMSApi.getCameraEx_Addparam thisPtzCapabilities = cam.addParams.FirstOrDefault(x => x.name == "ptzCapabilities");
                        if (thisPtzCapabilities != null)
                        {
                            int ptzCapabilities = 0;
                            // A ptzCapabilities value that is not an integer leaves 0, which
                            // carries no capability bits.
                            Int32.TryParse(thisPtzCapabilities.value, out ptzCapabilities);
                            PTZCapability capability = (PTZCapability)ptzCapabilities;
                            if ((capability & PTZCapability.CONTINUOUS_PAN_TILT_CAP) == PTZCapability.CONTINUOUS_PAN_TILT_CAP)
                            {
                                if ((capability & PTZCapability.PRESETS_DEPRECATED_CAP) == PTZCapability.PRESETS_DEPRECATED_CAP)
                                {
                                    {
                                        // Camera type can do presets
                                        this._PTZPresetsSupported = true;
                                    }
                                }
                            }
                        }
                        // PTZ ActiveObject
                        var thisPtzActiveObject = cam.addParams.FirstOrDefault(x => x.name == "ptzActiveObject");
                        if (thisPtzActiveObject != null)
                        {
                            // Camera type can do presets
                            this._PTZPresetsSupported = true;
                        }
                        if (this._PTZPresetsSupported)
                        {
                            // prepare preset array 
                            GetPresetsPtzAsync(iPConnectionSettings);
                            if (this.UseOnlineConfiguration)
                            {
                                m_configPages.Add(typeof(ConfigPages.TourPage).GUID.ToString("B"));
                            }
                        }
                    }
                }
                catch (Exception excep)
                {
                    DebugLog("getCamerasEx:" + excep.ToString());
                }
            }
            else
            {
                this.m_onlineStatus = SymConfig.OnlineStatusEnum.Unknown;
            }
        }
        /// <summary>
        /// Async variant that clears the configuration pages first and always builds its client
        /// with the "Bearer" type. It adds the camera info page whether or not online configuration
        /// is on. It only ever sets the status to Online, so other statuses leave the previous
        /// value in place; a failed list sets it to Unknown.
        /// </summary>
        private async void getCamerasExAsync(SymConfig.IIPConnectionSettings iPConnectionSettings)
        {
            m_configPages.Clear();
            if (iPConnectionSettings == null)
                return;

            var resultCamera = await new WaveServerAPIClient(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password, "Bearer", "https").getCamerasExAsync(m_videoChannel.TrimBrackets());
            DebugLog("getCamerasExAsync:" + resultCamera.ErrorMessage);
            if (resultCamera.Error == WaveErrorResults.STATUS_OK && resultCamera.Cameras != null && resultCamera.Cameras.Length > 0)
            {
                m_configPages.Add(typeof(ConfigPages.CameraInfoPage).GUID.ToString("B"));
                var cam = resultCamera.Cameras.FirstOrDefault();
                this._DisplayText = cam.name;
                vendor = cam.vendor;

                getEventRules(iPConnectionSettings);

                DebugLog("Status: " + cam.status);
                if (cam.status == "Online" || cam.status == "Recording")
                {
                    m_onlineStatus = SymConfig.OnlineStatusEnum.Online;
                }
                if (cam.status == "Recording")
                {
                    this.mRecording = true;
                }
                this.EnableAudio = EnableAudioRecording = false;
                this._PTZPresetsSupported = false;
                try
                {
                    if (cam.addParams != null)
                    {
                        WaveVMSApi.getCameraEx_Addparam bAudioEnabled = cam.addParams.FirstOrDefault(x => x.name == "audioEnabled");
                        if (bAudioEnabled != null)
                        {
                            bool isAudioEnabled = bool.Parse(bAudioEnabled.value);
                            this.EnableAudio = EnableAudioRecording = isAudioEnabled;
                        }
                        // PTZ Capabilities
                        WaveVMSApi.getCameraEx_Addparam thisPtzCapabilities = cam.addParams.FirstOrDefault(x => x.name == "ptzCapabilities");
                        if (thisPtzCapabilities != null)
                        {
                            int ptzCapabilities = 0;
                            Int32.TryParse(thisPtzCapabilities.value, out ptzCapabilities);
                            PTZCapability capability = (PTZCapability)ptzCapabilities;
                            if ((capability & PTZCapability.CONTINUOUS_PAN_TILT_CAP) == PTZCapability.CONTINUOUS_PAN_TILT_CAP)
                            {
                                if ((capability & PTZCapability.PRESETS_DEPRECATED_CAP) == PTZCapability.PRESETS_DEPRECATED_CAP)
                                {
                                    {
                                        // Camera type can do presets
                                        this._PTZPresetsSupported = true;
                                    }
                                }
                            }
                        }
                        // PTZ ActiveObject
                        var thisPtzActiveObject = cam.addParams.FirstOrDefault(x => x.name == "ptzActiveObject");
                        if (thisPtzActiveObject != null)
                        {
                            // Camera type can do presets
                            this._PTZPresetsSupported = true;
                        }
                        if (this._PTZPresetsSupported)
                        {
                            // prepare preset array 
                            GetPresetsPtzAsync(iPConnectionSettings);
                            if (this.UseOnlineConfiguration)
                            {
                                m_configPages.Add(typeof(ConfigPages.TourPage).GUID.ToString("B"));
                            }
                        }
                    }
                }
                catch (Exception excep)
                {
                    DebugLog("getCamerasExAsync:" + excep.ToString());
                }
            }
            else
            {
                this.m_onlineStatus = SymConfig.OnlineStatusEnum.Unknown;
            }
        }

        /// <summary>
        /// Runs synchronously: it clears the local presets, then fetches the server list and adds
        /// one preset per entry. A null response leaves the list empty, so presets added earlier
        /// through AddPreset are dropped on every refresh.
        /// </summary>
        private void GetPresetsPtzAsync(SymConfig.IIPConnectionSettings iPConnectionSettings)
        {
            m_ptzPresets.Clear(); 
            WaveServerAPIClient source = new WaveServerAPIClient(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password, authType, "https");
            source.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
            if (authType == "Bearer")
            {
                // Get the Session
                source.GetSessionTokenClient();
            }
            var presetResult = source.GetPresetsPtz(m_videoChannel.TrimBrackets());
            if (presetResult.Response != null)
            {
                int index = 0;
                foreach(var preset in presetResult.Response.reply)
                {
                    // Local preset numbers are the positions in the server's list, from 0; lookups by
                    // reference use the server id.
                    PTZTours.PTZPresetData newPreset = new QUARIRIA.ZallaRio.PTZTours.PTZPresetData(preset.name, index++);
                    newPreset.UniqueReference = preset.id;
                    newPreset.PresetId = preset.id;
                    this.m_ptzPresets.Add(newPreset);
                }
            }
        }
        /// <summary>
        /// Registers the alarm types that the server's event rules make possible for this channel,
        /// adding each new type disabled so the host decides what to raise. Only analytics and
        /// user-defined rules count. A rule with resource ids must list this channel's bracketed
        /// id, compared in lower case; a rule without ids applies to every camera.
        /// </summary>
        private void getEventRules(SymConfig.IIPConnectionSettings iPConnectionSettings)
        {
            List<string> EventsOfInterest = new List<string>();
            EventsOfInterest.Add(WaveVMSApi.enumEventType.analyticsSdkEvent.ToString());
            EventsOfInterest.Add(WaveVMSApi.enumEventType.userDefinedEvent.ToString());

            string cam = m_videoChannel.WithBrackets().ToLower();
            WaveSystemApiClient cameraClientVent = new WaveSystemApiClient(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password, authType, "https");
            cameraClientVent.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
            if (authType == "Bearer")
            {
                // Get the Session
                cameraClientVent.GetSessionTokenClient();
            }
            // All rules are requested with an empty filter and narrowed locally.
            var cameraRuleResult = cameraClientVent.getEventRules("");
            if (cameraRuleResult.Response != null && cameraRuleResult.Response.Length > 0)
            {
                foreach (WaveVMSApi.getEventRuleDto rule in cameraRuleResult.Response)
                {
                    if (EventsOfInterest.Contains(rule.eventType))
                    {
                        if (rule.eventResourceIds != null && rule.eventResourceIds.Length > 0)
                        {
                            if (!rule.eventResourceIds.Select(x => x.ToLower()).Contains(cam))
                            {
                                continue;
                            }
                        }
                        // Any matching rule registers the analytics type; types that already exist
                        // keep their Enabled setting.
                        if (this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateANALYTICALARM) == null)
                        {
                            this.m_alarms.Add(SymEvents.AlarmTypeEnum.ateANALYTICALARM);
                            this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateANALYTICALARM).Enabled = false;
                        }
                        if (rule.eventType == WaveVMSApi.enumEventType.userDefinedEvent.ToString())
                        {
                            // User-defined rules also register one specific type from the first
                            // keyword in their condition, tested in the order tamper, motion,
                            // appear, enter, exit, loiter. A condition containing both "motion"
                            // and "exit" registers only motion.
                            string ruleLower = rule.eventCondition.ToLower();
                            if (ruleLower.Contains("tamper"))
                            {
                                if (this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOTAMPER) == null)
                                {
                                    this.m_alarms.Add(SymEvents.AlarmTypeEnum.ateVIDEOTAMPER);
                                    this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateVIDEOTAMPER).Enabled = false;
                                }
                            }
                            else if (ruleLower.Contains("motion"))
                            {
                                if (this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateMOTIONALARM) == null)
                                {
                                    this.m_alarms.Add(SymEvents.AlarmTypeEnum.ateMOTIONALARM);
                                    this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateMOTIONALARM).Enabled = false;
                                }
                            }
                            else if (ruleLower.Contains("appear"))
                            {
                                if (this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateOBJECTPRESENCE) == null)
                                {
                                    this.m_alarms.Add(SymEvents.AlarmTypeEnum.ateOBJECTPRESENCE);
                                    this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateOBJECTPRESENCE).Enabled = false;
                                }
                            }
                            else if (ruleLower.Contains("enter"))
                            {
                                if (this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateOBJECTENTERAREA) == null)
                                {
                                    this.m_alarms.Add(SymEvents.AlarmTypeEnum.ateOBJECTENTERAREA);
                                    this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateOBJECTENTERAREA).Enabled = false;
                                }
                            }
                            else if (ruleLower.Contains("exit"))
                            {
                                if (this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateOBJECTEXITAREA) == null)
                                {
                                    this.m_alarms.Add(SymEvents.AlarmTypeEnum.ateOBJECTEXITAREA);
                                    this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateOBJECTEXITAREA).Enabled = false;
                                }
                            }
                            else if (ruleLower.Contains("loiter"))
                            {
                                if (this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateLOITERING) == null)
                                {
                                    this.m_alarms.Add(SymEvents.AlarmTypeEnum.ateLOITERING);
                                    this.m_alarms.FindAlarmTypeInfo(SymEvents.AlarmTypeEnum.ateLOITERING).Enabled = false;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Null settings do nothing and leave the version and authType unchanged.
        /// </summary>
        private void CheckVersion(SymConfig.IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null)
                return;
            CheckVersion(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
        }
        /// <summary>
        /// Reads the server's home page with a Bearer client and takes the version from its Server
        /// header. authType is reset to Bearer first and becomes Basic only when the major version
        /// is "4": "4.3.1" gives Basic and "5.0.2" gives Bearer. A failed request stores an empty
        /// version, so callers retry the check next time and the polling code treats the camera as
        /// offline.
        /// </summary>
        private void CheckVersion(string hostaddress, string username, string password)
        {
            authType = "Bearer";
            WaveVMSApi.WaveResult resultGetVersion = new WaveRESTClient(hostaddress, username, password, "Bearer", "https").getWebHome();
            if (resultGetVersion.Error == WaveErrorResults.STATUS_OK)
            {
                DebugLog("CheckVersion: " + resultGetVersion.Server);

                // get the wave version number - we need to know if need to send systemToken
                statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(resultGetVersion.Server);

                // Only the text before the first dot is compared; a version without dots is
                // compared whole, so "4" alone also selects Basic.
                if (statisticsReportLastVersion.Split('.')[0] == "4")
                {
                    authType = "Basic";
                }

            }
            else
            {
                statisticsReportLastVersion = "";
                DebugLog("CheckVersion: " + resultGetVersion.Error.ToString() + ": " + resultGetVersion.ErrorMessage);
            }
        }

        private void CheckVersionAsync(SymConfig.IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null)
                return;
            CheckVersionAsync(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
        }
        /// <summary>
        /// Awaited variant of CheckVersion with the same effects on authType and the version.
        /// Because it is async void, callers continue past it at its first await, before those
        /// fields are updated.
        /// </summary>
        private async void CheckVersionAsync(string hostaddress, string username, string password)
        {
            authType = "Bearer";
            WaveVMSApi.WaveResult resultGetVersion = await new WaveRESTClient(hostaddress, username, password, "Bearer", "https").getWebHomeAsync();
            if (resultGetVersion.Error == WaveErrorResults.STATUS_OK)
            {
                DebugLog("CheckVersionAsync: " + resultGetVersion.Server);

                // get the wave version number - we need to know if need to send systemToken
                statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(resultGetVersion.Server);

                if (statisticsReportLastVersion.Split('.')[0] == "4")
                {
                    authType = "Basic";
                }
            }
            else
            {
                statisticsReportLastVersion = "";
                DebugLog("CheckVersionAsync: " + resultGetVersion.Error.ToString() + ": " + resultGetVersion.ErrorMessage);
            }
        }

        /// <summary>
        /// Reports mRecording, which the query helpers set when the server status is "Recording".
        /// </summary>
        public bool Recording
        {
            get
            {
                DebugLog("Recording:" + this.mRecording.ToString());
                return this.mRecording;
            }
        }
    }
}
