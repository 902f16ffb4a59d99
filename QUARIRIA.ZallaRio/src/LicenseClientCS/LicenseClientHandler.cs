/*
 * Runs a periodic license refresh for the product through one lazily created shared instance.
 * Start creates a timer whose handler finds the license server address and asks it for a nonce to
 * get client credentials. It then requests the license check with those credentials and, on
 * success, replaces the cached license file contents. The handler disables the timer while it
 * works and re-arms it with IntervalSec only while isContinue is true. Machine and device
 * identifiers are gathered once in the constructor and shared through LicenseEnvironment.
 */
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;

namespace LicenseClientCS
{
    class LicenseClientHandler
    {
        #region Definition

        #endregion
        #region Members
        private static LicenseClientHandler _instance;
        private System.Timers.Timer workTimer;
        private Thread mainThread;
        private string _UriScheme = Uri.UriSchemeHttps;
        private AutoResetEvent addedEvent = new AutoResetEvent(false);
        private ManualResetEvent stopEvent = new ManualResetEvent(false);
        private WaitHandle[] waitHandle = new WaitHandle[2];

        private bool isContinue = true;
        private int _IntervalSec = 60;
        private int _FailCount = 0;

        /// <summary>
        /// Creates the shared instance on the first call and returns that same one until Destory
        /// clears it.
        /// </summary>
        public static LicenseClientHandler Instnace()
        {
            if (_instance == null)
            {
                _instance = new LicenseClientHandler();
            }

            return _instance;
        }

        /// <summary>
        /// Stops the timer and drops the instance, so the next Instnace call builds a new one. That
        /// constructor then skips identifier collection because the LicenseEnvironment lists are
        /// already filled.
        /// </summary>
        public static void Destory()
        {
            if (_instance != null)
            {
                _instance.StopThread();
                _instance = null;
            }
        }
        #endregion

        #region Constructor & Destructor
        private LicenseClientHandler()
        {
            DebugLog("Constructor");

            // The machine code comes from the first entry found. It tries primary interfaces, then
            // interfaces that are up, then any IPv4 interface. If all three return nothing the
            // list stays empty, and the next construction tries again.
            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                Dictionary<string, byte[]> mac_ips = null;
                mac_ips = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (mac_ips == null || mac_ips.Count == 0)
                {
                    mac_ips = NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (mac_ips == null || mac_ips.Count == 0)
                    {
                        mac_ips = NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }
                if (mac_ips != null && mac_ips.Count > 0)
                {
                    var ip = mac_ips.First().Key;
                    var mac = mac_ips.First().Value;

                    LicenseEnvironment.ByteMachineCodes.AddRange(mac);
                }
            }

            // The device id is the ASCII bytes of the OS serial number with dashes removed.
            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                string sn = HardwareInfo.GetOSSerialNumber();
                sn = sn.Replace("-", "");
                byte[] btSn = Encoding.ASCII.GetBytes(sn);
                LicenseEnvironment.ByteDeviceIds.AddRange(btSn);
            }
        }

        ~LicenseClientHandler()
        {
            StopThread();
            DebugLog("Deconstructor");
        }
        #endregion
        #region Methods
        public static void Start()
        {
            Instnace().StartThread();
        }

        public static void Stop()
        {
            Instnace().StopThread();
        }
        #endregion
        #region Properties
        private string Host { get; set; }
        private string Username { get; set; }
        private string Password { get; set; }

        public string UriScheme
        {
            get { return _UriScheme; }
            set { _UriScheme = value; }
        }

        /// <summary>
        /// Delay in seconds between ticks after the first one. It is multiplied by 1000 when
        /// re-arming, so the default 60 gives 60000 ms.
        /// </summary>
        public int IntervalSec
        {
            get { return _IntervalSec; }
            set { _IntervalSec = value; }
        }

        /// <summary>
        /// Counts failed nonce or license-check requests since the last success. A successful check
        /// resets it to zero, and it is left unchanged when no server address is found.
        /// </summary>
        public int FailCount
        {
            get { return _FailCount; }
        }
        #endregion

        #region Thread
        public void StartThread()
        {
            DebugLog("StartThread");

            // A second call while a timer exists is ignored.
            if (workTimer != null)
            {
                return;
            }
            isContinue = true;
            // The 60 s interval from the constructor is replaced by 10 s, so the first tick comes
            // about 10 s after start; later ticks use IntervalSec.
            workTimer = new System.Timers.Timer(60 * 1000);
            workTimer.Interval = 10 * 1000;
            workTimer.Elapsed += OnTimedEvent;
            workTimer.AutoReset = true;
            workTimer.Enabled = true;
        }

        public void StopThread()
        {
            DebugLog("StopThread");

            // Cleared before the timer is stopped, so a tick that finishes afterwards does not
            // re-enable the timer.
            isContinue = false;
            if (workTimer != null)
            {
                workTimer.Enabled = false;
                workTimer.Stop();
                workTimer.Dispose();
                workTimer = null;
            }
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            DebugLog("OnTimedEvent Enter");

            // Disabled while the work runs so that AutoReset ticks cannot overlap. Every exit path
            // re-enables it only while isContinue holds.
            workTimer.Enabled = false;
            // A fresh config object is read on every tick, so edits to licserver.cfg take effect
            // on the next tick; the first listed host is used.
            LicensingManager.ManageServerConfigFile mscfg = new LicensingManager.ManageServerConfigFile();
            mscfg.Read();
            String lssAddress = "";
            lssAddress = mscfg.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(lssAddress))
            {
                // Falls back to the installed Symmetry address with port 7111 appended, so host
                // becomes host:7111.
                lssAddress = SymmetryFinder.Addres_FromInstalledFile();
                if (!string.IsNullOrWhiteSpace(lssAddress))
                {
                    lssAddress = lssAddress + ":7111";
                }
            }
            if (string.IsNullOrWhiteSpace(lssAddress))
            {
                TraceLog("Symmetry is not installed");
                if (isContinue)
                {
                    workTimer.Interval = _IntervalSec * 1000;
                    workTimer.Enabled = true;
                }
                TraceLog(string.Format("OnTimedEvent Leave: Fail {0}", _FailCount));
                return;
            }
            // This first client carries empty credentials and only asks for a nonce. Its ClientId
            // and ClientSecret then authorize the second client's license check. Both clients use
            // HTTP rather than the UriScheme property.
            var licenseServer = LicenseWebAPIClient.Create(lssAddress, "", "", LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, System.Uri.UriSchemeHttp);

            var ret =licenseServer.getNonce();
            TraceLog(string.Format("getNonce Error: {0}", ret.Error));

            if (ret.Error != 0)
            {
                _FailCount++;
                TraceLog(ret.ErrorMessage);
                if (isContinue)
                {
                    workTimer.Interval = _IntervalSec * 1000;
                    workTimer.Enabled = true;
                }
                TraceLog(string.Format("OnTimedEvent Leave: Fail {0}", _FailCount));
                return;
            }

            var result = LicenseWebAPIClient.Create(lssAddress, ret.ClientId, ret.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, System.Uri.UriSchemeHttp).getLicenseCheck(SymmetryApp.ProductCode);
            TraceLog(result.ToJson());
            if (result.Error == 0)
            {
                // On success the local license file is overwritten. Created comes from the server
                // and LastUpdate is set to now. The old entries are cleared and replaced by the
                // returned list, and then the file is saved.
                _FailCount = 0;
                var content = LicenseClientFile.GetInstance();
                content.Created = result.Created;
                content.LastUpdate = DateTime.UtcNow;
                content.Clear();
                foreach (var license in result.Licenses)
                {
                    content.Add(license);
                }
                content.Save();
            }
            else
            {
                _FailCount++;
            }
            if (isContinue)
            {
                workTimer.Interval = _IntervalSec * 1000;
                workTimer.Enabled = true;
            }
            TraceLog(string.Format("OnTimedEvent Leave: Fail {0}", _FailCount));
        }

        private void DoWork()
        {
            try
            {
                #region Loop part

                int index;
                do
                {
                    index = WaitHandle.WaitAny(waitHandle);
                } while (
                    (index != -1) &&
                    !(index == 1) &&
                    isContinue
                    );
                #endregion

            }
            catch (Exception ex)
            {
                TraceLog(ex.ToString());
            }
            finally
            {
                TraceLog("DoWork() End");
            }
        }

        private void DebugLog(string txt)
        {
        }

        private void TraceLog(string txt)
        {
            // Each trace line carries the instance hash code as eight hex digits, so output from
            // separate instances can be told apart.
            Trace.WriteLine(string.Format("[LicenseClientHandler][{0}]{1}", GetHashCode().ToString("X8"), txt));
        }
        #endregion
    }
}
