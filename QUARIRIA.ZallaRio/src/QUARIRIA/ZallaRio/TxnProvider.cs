/*
 * Registers one camera channel per COM instance in the shared ServerTxnHandler camera table and
 * relays alarms from it to the host's alarm provider. CreateTxnProvider must run first: it
 * captures the calling thread's dispatcher, keeps the host object and alarm provider, and adds or
 * updates a CameraChannel under the camera's IP address. GenerateSymmetryEvent queues each alarm
 * onto that dispatcher, where EventReceivedCallback passes it to DeviceAlarmProvider.
 * BeginDestroy, also reached from Dispose and the finalizer, removes the channel from the shared
 * table and drops the references taken at creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.CSharp.RuntimeBinder;
using SymCamera;
using SymConfig;
using SymEvents;
using System.Windows.Threading;

namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// This Guid is the same value as QUARIRIAFensafenWAVEWrapper.CameraEventProvider; the two must
    /// stay equal or registration will not find this class.
    /// </summary>
    [Guid("508C3C71-9679-45BD-93C0-F3F20254ABA9")]
    [ProgId("QUARIRIA.ZallaRio.TxnProvider")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TxnProvider : IDeviceTxnProvider, IDeviceTxnProviderDestroy, IGenerateCameraEvent, IDisposable
    {
        /// <summary>
        /// Host object from CreateTxnProvider, cast to the channel, IP and alarm-type interfaces
        /// and stored as the channel's SourceObject; set to null at the end of BeginDestroy.
        /// </summary>
        private dynamic m_object = null;
        /// <summary>
        /// Guards the release of DeviceAlarmProvider in BeginDestroy and the log line written when
        /// an alarm is not queued.
        /// </summary>
        private readonly object m_lockingObject = new object();
        /// <summary>
        /// Dispatcher of the thread that called CreateTxnProvider; GenerateSymmetryEvent posts
        /// alarms onto it.
        /// </summary>
        private Dispatcher m_dispatcher;

        /// <summary>
        /// Signature matching EventReceivedCallback, so BeginInvoke can queue it with one argument.
        /// </summary>
        private delegate void EventReceivedCallbackDelegate(Object obj);

        private IDeviceAlarmProvider DeviceAlarmProvider { get; set; }

        private IVideoChannelDetails videoChannelDetails = null;

        // Public definitions - COM Interface

        public void CreateTxnProvider(Object obj, IDeviceAlarmProvider deviceAlarmProvider)
        {
            // Captured before anything else so that later alarms can be sent back to this thread.
            m_dispatcher = Dispatcher.CurrentDispatcher;

            DeviceAlarmProvider = deviceAlarmProvider;
            m_object = obj;
            videoChannelDetails = (IVideoChannelDetails)m_object;
            DebugLog(string.Format("CreateTxnProvider: {0}/{1}", videoChannelDetails.VideoChannel, videoChannelDetails.DisplayText));
            IImplementedAlarmTypes alarmTypes = (IImplementedAlarmTypes)m_object;

            IIPConnectionSettings ipSetting = (IIPConnectionSettings)m_object;
            if (ipSetting != null)
            {
                var ip = ipSetting.IPAddress;

                List<CameraChannel> cameraChannels;
                // The table holds one list per IP address, so several channels of one device share
                // an entry.
                if (ServerTxnHandler.Instance().Cameras.TryGetValue(ip, out cameraChannels))
                {
                    // Channels are matched by VideoChannel; a match is reused and only gets the
                    // new SourceObject, so a recreated provider does not add a duplicate.
                    var channel = cameraChannels.FirstOrDefault(x => x.VideoChannel == videoChannelDetails.VideoChannel);
                    if (channel == null)
                    {
                        channel = new CameraChannel();
                        channel.VideoChannel = videoChannelDetails.VideoChannel;
                        channel.DisplayText = videoChannelDetails.DisplayText;
                        channel.IPAddress = ipSetting.IPAddress;
                        channel.Username = ipSetting.Username;
                        channel.Password = ipSetting.Password;
                        channel.SourceObject = m_object;
                        cameraChannels.Add(channel);
                    }
                    else
                    {
                        channel.SourceObject = m_object;
                    }

                    // Merges the host's alarm types into the channel: a known type gets the host's
                    // Enabled flag, and an unknown type is added first.
                    for (int i = 0; i < alarmTypes.ImplementedAlarmTypeCollection.Count; i++)
                    {
                        var onAlarmType = alarmTypes.ImplementedAlarmTypeCollection[i];
                        var alarmType = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(onAlarmType.ImplementedAlarmType);
                        if (alarmType != null)
                        {
                            alarmType.Enabled = onAlarmType.Enabled;
                            DebugLog("Exist Alarm: " + onAlarmType.ImplementedAlarmType.ToString() + "=" + onAlarmType.Enabled);
                        }
                        else
                        {
                            // Add takes only the type, so the entry is looked up again to set its
                            // Enabled flag.
                            channel.ImplementedAlarmTypeCollection.Add(onAlarmType.ImplementedAlarmType);
                            alarmType = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(onAlarmType.ImplementedAlarmType);

                            if (alarmType != null)
                            {
                                alarmType.Enabled = onAlarmType.Enabled;
                                DebugLog("New Alarm: " + onAlarmType.ImplementedAlarmType.ToString() + "=" + onAlarmType.Enabled);
                            }
                        }
                    }
                }
                else
                {
                    // First channel seen for this IP: a new list is built with this channel and
                    // its alarm types and stored under the IP.
                    cameraChannels = new List<CameraChannel>();
                    CameraChannel channel = new CameraChannel();
                    channel.VideoChannel = videoChannelDetails.VideoChannel;
                    channel.DisplayText = videoChannelDetails.DisplayText;
                    channel.IPAddress = ipSetting.IPAddress;
                    channel.Username = ipSetting.Username;
                    channel.Password = ipSetting.Password;
                    channel.SourceObject = m_object;

                    for (int i = 0; i < alarmTypes.ImplementedAlarmTypeCollection.Count; i++)
                    {
                        var onAlarmType = alarmTypes.ImplementedAlarmTypeCollection[i];
                        var alarmType = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(onAlarmType.ImplementedAlarmType);
                        if (alarmType != null)
                        {
                            alarmType.Enabled = onAlarmType.Enabled;
                            DebugLog("Exist Alarm: " + onAlarmType.ImplementedAlarmType.ToString() + "=" + onAlarmType.Enabled);
                        }
                        else
                        {
                            channel.ImplementedAlarmTypeCollection.Add(onAlarmType.ImplementedAlarmType);
                            alarmType = channel.ImplementedAlarmTypeCollection.FindAlarmTypeInfo(onAlarmType.ImplementedAlarmType);

                            if (alarmType != null)
                            {
                                alarmType.Enabled = onAlarmType.Enabled;
                                DebugLog("New Alarm: " + onAlarmType.ImplementedAlarmType.ToString() + "=" + onAlarmType.Enabled);
                            }
                        }
                    }
                    cameraChannels.Add(channel);

                    ServerTxnHandler.Instance().Cameras.Add(ip, cameraChannels);
                }
            }
        }

        public TxnProvider()
        {
            DebugLog("constructor");
        }

        /// <summary>
        /// The finalizer goes through Dispose, so BeginDestroy also runs when the object is
        /// collected.
        /// </summary>
        ~TxnProvider()
        {
            Dispose();
            DebugLog("Destructor");
        }

        public void Dispose()
        {
            BeginDestroy();
            DebugLog("Dispose");
        }

        /// <summary>
        /// Runs on the dispatcher thread. The alarm is passed on only if a provider is still held
        /// and the object implements IAlarmsInfo; otherwise it is dropped without a log line.
        /// </summary>
        public void EventReceivedCallback(Object obj)
        {
            IAlarmsInfo alarmsInfo = obj as IAlarmsInfo;
            if (DeviceAlarmProvider != null && alarmsInfo != null)
            {
                DeviceAlarmProvider.RaiseDeviceAlarm(alarmsInfo);
            }
        }

        /// <summary>
        /// Queues the alarm only when the dispatcher thread is alive and the caller is on another
        /// thread. A call made on the dispatcher thread itself, or after that thread has ended,
        /// only logs "OFF" and the alarm is not raised.
        /// </summary>
        public void GenerateSymmetryEvent(IAlarmsInfo2 alarmsInfo)
        {
            if (m_dispatcher.Thread.IsAlive && !m_dispatcher.CheckAccess())
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventReceivedCallbackDelegate(this.EventReceivedCallback), alarmsInfo);
            }
            else
            {
                lock (m_lockingObject)
                {
                    DebugLog("GenerateSymmetryEvent OFF");
                }
            }
        }

        /// <summary>
        /// Reads videoChannelDetails and m_object, so it depends on CreateTxnProvider having run.
        /// The channel is removed from its IP list, but the list stays in the table even when it
        /// becomes empty.
        /// </summary>
        public void BeginDestroy()
        {
            DebugLog(string.Format("BeginDestroy Start{0}/{1}", videoChannelDetails.VideoChannel, videoChannelDetails.DisplayText));
            IIPConnectionSettings ipSetting = (IIPConnectionSettings)m_object;
            if (ipSetting != null)
            {
                var ip = ipSetting.IPAddress;

                List<CameraChannel> cameraChannels;
                if (ServerTxnHandler.Instance().Cameras.TryGetValue(ip, out cameraChannels))
                {
                    var channel = cameraChannels.FirstOrDefault(x => x.VideoChannel == videoChannelDetails.VideoChannel);
                    if (channel != null)
                    {
                        cameraChannels.Remove(channel);
                    }
                }
            }

            // Taken under the lock so that clearing the provider is serialised with other code
            // holding the same lock.
            lock (m_lockingObject)
            {
                // OK now release my reference to the DeviceAlarmProvider.
                DeviceAlarmProvider = null;
            }
            DebugLog("BeginDestroy End");
            // Cleared last, after the channel lookup that needs it.
            m_object = null;
        }

        /// <summary>
        /// Only writes a log line; all teardown happens in BeginDestroy.
        /// </summary>
        public void WaitForDestroy()
        {
            DebugLog("WaitForDestroy");
        }

        private void DebugLog(string txt)
        {
            // The hash code tags each line with this instance, e.g. 0x1A2B is written as
            // "00001A2B".
            System.Diagnostics.Trace.WriteLine("[TXNCAM][" + this.GetHashCode().ToString("X8") + "] " + txt);
        }
    }
}
