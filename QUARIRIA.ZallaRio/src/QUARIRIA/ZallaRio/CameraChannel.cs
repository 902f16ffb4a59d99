/*
 * Holds the connection and identity settings of one camera channel, the alarm types it implements
 * and its online status, and logs most changes through Trace. A host sets the IP settings, channel
 * number and video channel, then calls CreateTxnProvider to hand over the alarm provider and
 * source object that DeviceAlarmProvider and SourceObject later return. DisplayText and
 * VideoChannel are linked: a video channel set while the display text is blank also becomes the
 * display text.
 */
using SymCamera;
using SymConfig;
using SymEvents;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Forms;

namespace QUARIRIA.ZallaRio
{
    public class CameraChannel : IVideoChannelProvider, IVideoChannelDetails, IImplementedAlarmTypes, IOnlineStatusProvider, IDeviceTxnProvider, IIPConnectionSettings
    {
        private string m_camIpAddress = "";
        private bool m_camoffline = false;
        private string m_camPassword = "";
        private string m_camUsername = "";
        private string m_videoChannel = "VidChanNotInitialized";
        private string _DisplayText = "";
        private ImplementedAlarmTypesCollection m_alarms;
        private OnlineStatusEnum m_onlinestatus = OnlineStatusEnum.Offline;
        private object m_object;

        public CameraChannel()
        {
            // The collection is created once here and only read afterwards, so
            // RequireConfiguration depends on what this collection type holds.
            m_alarms = new Transactions.FensafenWAVEImplementedAlarmTypesCollection();
        }

        #region IIPConnectionSettings Members
        public string IPAddress
        {
            get
            {
                return m_camIpAddress;
            }
            set
            {
                m_camIpAddress = value;
                DebugLog("IPAddress set:" + m_camIpAddress);
            }
        }

        /// <summary>
        /// Both the getter and the setter write a trace line, so every read of Offline shows in the
        /// log.
        /// </summary>
        public bool Offline { get { DebugLog("Offline get:" + m_camoffline.ToString()); return m_camoffline; } set { m_camoffline = value; DebugLog("Offline set:" + m_camoffline.ToString()); } }

        public string Password
        {
            get
            {
                return m_camPassword;
            }
            set
            {
                m_camPassword = value;
                // Unlike the other setters, this one logs only that the value changed, not the
                // value.
                DebugLog("Password set");
            }
        }

        public string Username
        {
            get
            {
                return m_camUsername;
            }

            set
            {
                m_camUsername = value;
                DebugLog("Username set:" + m_camUsername);
            }
        }

        public string VideoChannel
        {
            get
            {
                return m_videoChannel;
            }
            set
            {
                m_videoChannel = value;
                // Example: with no display text, setting VideoChannel to "Cam1" also makes
                // DisplayText "Cam1"; a later "Cam2" leaves it "Cam1". Setting DisplayText after
                // VideoChannel therefore wins over this copy.
                if (string.IsNullOrWhiteSpace(_DisplayText))
                    _DisplayText = value;
                DebugLog("VideoChannel set: " + m_videoChannel);
            }
        }

        public string DisplayText
        {
            get
            {
                return _DisplayText;
            }
            set
            {
                _DisplayText = value;
                DebugLog("DisplayText set:" + _DisplayText);
            }
        }
        #endregion

        void DebugLog(string txt)
        {
            // Each line is tagged with the object's hash code as eight hex digits and with
            // ChannelNumber, which is 0 until a host sets it.
            System.Diagnostics.Trace.WriteLine("[CameraChannel][" + this.GetHashCode().ToString("X8") + "][" + this.ChannelNumber.ToString() + "]" + txt);
        }

        #region IImplementedAlarmTypes Members

        public ImplementedAlarmTypesCollection ImplementedAlarmTypeCollection
        {
            get { return m_alarms; }
        }

        public bool RequireConfiguration
        {
            // True whenever the collection holds at least one alarm type; an empty collection
            // means no configuration is asked for.
            get { return m_alarms.Count > 0; }
        }

        #endregion

        #region IOnlineStatusProvider Members

        public OnlineStatusEnum OnlineStatus
        {
            get { return m_onlinestatus; }
            set { m_onlinestatus = value; }
        }

        #endregion

        public int ChannelNumber { get; set; }

        public object SourceObject
        {
            get { return m_object; }
            set { m_object = value; }
        }

        #region IDeviceTxnProvider Members

        public IDeviceAlarmProvider DeviceAlarmProvider
        {
            get { return deviceAlarmProvider; }
        }

        IDeviceAlarmProvider deviceAlarmProvider
        {
            get;
            set;
        }

        public void CreateTxnProvider(object obj, SymEvents.IDeviceAlarmProvider deviceAlarmProvider)
        {
            // Until this runs, DeviceAlarmProvider returns null; calling it again replaces both
            // the provider and SourceObject.
            this.deviceAlarmProvider = deviceAlarmProvider;
            m_object = obj;
            DebugLog("CreateTxnProvider:" + m_videoChannel + "/" + _DisplayText + "/" + (m_object == null ? "null" : m_object.GetHashCode().ToString("X8")));
        }

        #endregion
    }
}
