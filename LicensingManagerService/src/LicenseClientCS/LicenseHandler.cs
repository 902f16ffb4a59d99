/*
 * Keeps locally stored licenses in step with their decoded contents, the device fingerprint and a
 * license web service, checking them on a timer. The first instance captures a network physical
 * address and the OS serial number into shared static byte lists, which every later web call and
 * fingerprint entry reuses. StartThread arms a timer whose first pass runs after 10 seconds and
 * later passes after checkIntervalSec. Each pass reads the master license list, decrypts and
 * validates every entry, updates or removes entries, then saves the list and raises StatusChanged
 * when anything changed. Credentials set through ConnectString are read at each pass for the nonce
 * request, so they apply only to passes that start after the call.
 */
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace LicenseClientCS
{
    /// <summary>
    /// Environment of license client
    /// Used for LicenseHandler
    /// </summary>
    class LicenseEnvironment
    {
        /// <summary>
        /// Physical address bytes of the first adapter the constructor finds. Being static, it
        /// outlives Release, so a later instance reuses it instead of reading the adapters again.
        /// It is passed to every license web API client the handler creates.
        /// </summary>
        static public List<byte> ByteMachineCodes
        {
            get;
        } = new List<byte>();
        /// <summary>
        /// ASCII bytes of the OS serial number with hyphens removed. Each pass turns them back into
        /// a string for the "SerialNumber" fingerprint entry, and they are also sent to every web
        /// API client.
        /// </summary>
        static public List<byte> ByteDeviceIds
        {
            get;
        } = new List<byte>();
    }
    /// <summary>
    /// Condition Check Class (internal class)
    /// It is used internally by the code within the License Service.
    /// </summary>
    class LicenseHandler
    {
        /// <summary>
        /// Created lazily by Singletone and cleared by Release. The next Singletone call then
        /// builds a fresh handler, which finds the static fingerprint lists already filled.
        /// </summary>
        private static LicenseHandler _instance = null;
        CancellationTokenSource cancellationTokenSource;
        CancellationToken cancellationToken;
        Task task;
        /// <summary>
        /// A non-null timer means the handler has been started. StartThread uses this to ignore
        /// repeat calls, and StopThread disposes the timer and nulls it.
        /// </summary>
        System.Timers.Timer workTimer;
        /// <summary>
        /// Set by StartThread and cleared by StopThread or at the end of DoWork. It reports that
        /// state, not whether a pass is executing right now.
        /// </summary>
        bool _isRuning = false;

        /// <summary>
        /// Get singleton instance of this class
        /// </summary>
        /// <returns>LicenseHandler singleton instance</returns>
        public static LicenseHandler Singletone()
        {
            if (_instance == null)
            {
                _instance = new LicenseHandler();
            }

            return _instance;
        }

        /// <summary>
        /// Release singleton instance
        /// </summary>
        public static void Release()
        {
            // StopThread runs before the reference is dropped, so the timer stops firing on a
            // handler nobody can reach any more.
            if (_instance != null)
            {
                _instance.StopThread();
                _instance = null;
            }
        }


        /// <summary>
        /// License status event
        /// </summary>
        public event EventHandler<LicenseStatusChangedEventArg> StatusChanged;

        /// <summary>
        /// Private member (Signal the thread to continue or not)
        /// </summary>
        private bool isContinue = true;
        /// <summary>
        /// Private member (License condition checking time)
        /// unit: seconds
        /// </summary>
        private int checkIntervalSec = 24 * 60 * 60; //unit:seconds

        /// <summary>
        /// Constructor.
        /// </summary>
        private LicenseHandler()
        {
            // The fingerprint is read only while the shared list is empty. If no adapter is found,
            // the list stays empty and the next constructed instance tries again.
            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                // Adapters are tried from most to least specific: the primary adapter, then any
                // adapter that is up, then any IPv4 adapter. Each fallback runs only when the
                // previous result is null or empty.
                var dic = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (dic == null || dic.Count == 0)
                {
                    dic = NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (dic == null || dic.Count == 0)
                    {
                        dic = NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }
                if (dic != null && dic.Count > 0)
                {
                    string strMachineCode = dic.First().Key;
                    // Only the first entry's value bytes are kept. When several adapters match,
                    // which one is first depends on the dictionary that NetworkUtil returns.
                    byte[] bytes = dic.First().Value;
                    LicenseEnvironment.ByteMachineCodes.AddRange(bytes);
                }
            }
            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                string strDeviceId = HardwareInfo.GetOSSerialNumber();
                // Hyphens are stripped before storing, e.g. "AB12-CD34" is stored as "AB12CD34".
                // This stripped form is what later becomes the SerialNumber fingerprint value.
                strDeviceId = strDeviceId.Replace("-", "");
                // ASCII encoding turns any non-ASCII character into '?', so the stored bytes
                // always decode back to plain ASCII text.
                byte[] bytesDeviceId = System.Text.Encoding.ASCII.GetBytes(strDeviceId);
                LicenseEnvironment.ByteDeviceIds.AddRange(bytesDeviceId);
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~LicenseHandler()
        {
            // Runs StopThread when the instance is finalized, so its timer is disabled and
            // disposed then as well.
            StopThread();
        }

        /// <summary>
        /// Data host name property
        /// </summary>
        private string Host { get; set; }
        /// <summary>
        /// Username property
        /// </summary>
        private string Username { get; set; }
        /// <summary>
        /// Password property
        /// </summary>
        private string Password { get; set; }

        /// <summary>
        /// Host name, login nmae, passwod setter
        /// </summary>
        /// <param name="host">host name</param>
        /// <param name="user">user name</param>
        /// <param name="pass">password</param>
        public void ConnectString(string host, string user, string pass)
        {
            // The values are only stored here. The nonce request in each pass reads Username and
            // Password, and Host is not read by the shown code.
            Host = host;
            Username = user;
            Password = pass;
        }
        public bool IsRunning()
        {
            return _isRuning;
        }
        /// <summary>
        /// Starts a verifying thread.
        /// License status decking.
        /// </summary>
        public void StartThread()
        {
            DebugLog("StartThread");
            // A repeat call while a timer exists returns early, so it does not reset isContinue or
            // the interval.
            if (workTimer != null)
            {
                return;
            }
            isContinue = true;
            _isRuning = true;
            // The first pass runs 10 seconds after start. At the end of each pass the handler
            // replaces this interval with checkIntervalSec.
            workTimer = new System.Timers.Timer(10 * 1000);
            workTimer.Elapsed += OnTimedEvent;
            // AutoReset is on, but OnTimedEvent disables the timer on entry and enables it again
            // at the end. The next countdown therefore starts only after a pass has finished.
            workTimer.AutoReset = true;
            workTimer.Enabled = true;
        }

        /// <summary>
        /// Stop a verifying thread.
        /// </summary>
        public void StopThread()
        {
            DebugLog("StopThread");
            _isRuning = false;
            // Clearing isContinue makes a pass that is running stop before its next entry and skip
            // re-arming the timer.
            isContinue = false;
            if (workTimer != null)
            {
                workTimer.Enabled = false;
                workTimer.Stop();
                workTimer.Dispose();
                // Nulling the field lets a later StartThread create a new timer instead of
                // returning early.
                workTimer = null;
            }
        }

        /// <summary>
        /// Starts a verifying thread.
        /// License status decking.
        /// </summary>
        public static void Start()
        {
            // Static wrapper. Like Stop, it creates the singleton first if none exists, so its
            // constructor reads the fingerprint.
            Singletone().StartThread();
        }

        /// <summary>
        /// Stop a verifying thread.
        /// </summary>
        public static void Stop()
        {
            Singletone().StopThread();
        }

        /// <summary>
        /// Thread routine
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            DebugLog("OnTimedEvent Enter");
            // Disabled at once so that a slow pass, with its network calls, is not joined by
            // another Elapsed event.
            workTimer.Enabled = false;
            try
            {
                // The fingerprint list compared against each license's request code: Ethernet
                // addresses, plus a SerialNumber entry added just below.
                List<NameParameter> systemInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
                string strDeviceId = HardwareInfo.GetOSSerialNumber();
                // The stored, hyphen-stripped serial is preferred. The raw OS serial is used only
                // when the constructor could not store one.
                if (LicenseEnvironment.ByteDeviceIds.Count > 0)
                {
                    strDeviceId = System.Text.Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
                }
                systemInfos.Add(new NameParameter { Name = "SerialNumber", Value = strDeviceId });

                // If there has been a license status change from previous check to curr
                bool blStatusChanged = false;
                // The master list is read again on every pass, so changes saved elsewhere between
                // passes are picked up.
                var lics = LicenseMasterFile.Create();
                lics.Read();

                int i = 0;
                // i moves on only after an entry is checked without error. After a failed entry is
                // removed, the same index is read again. The loop also ends as soon as StopThread
                // clears isContinue.
                while (i < lics.Count && isContinue)
                {
                    LicenseFileInfo file = lics[i];
                    // A null entry ends the scan. Entries after it are not checked in this pass.
                    if (file == null)
                    {
                        break;
                    }

                    // Any exception in this block counts as an invalid entry and gets it removed.
                    // Causes include bad Base64, failed decryption or JSON parsing, a key mismatch
                    // or any validation failure. Remote call failures have their own catch further
                    // down, so they never remove an entry.
                    try
                    {
                        // File contents check.
                        if (string.IsNullOrWhiteSpace(file.LicenseFile) || string.IsNullOrWhiteSpace(file.LicenseKey))
                        {
                            throw new Exception("Invalid contents");
                        }
                        // Written through System.Diagnostics.Trace under the "[LicenseHandler]"
                        // category.
                        TraceLog($"[CHECK]{file.LicenseKey} {file.LicenseStatus}");
                        // File decode.
                        byte[] encryptMail = Convert.FromBase64String(file.LicenseFile);
                        // File decrypt.
                        string body = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encryptMail);
                        // A blank decryption result throws "No contents", which removes the entry.
                        if (!string.IsNullOrWhiteSpace(body))
                        {
                            // Converting body to license model object.
                            LicenseFileModel fileModel = body.FromJson<LicenseFileModel>();
                            if (fileModel != null)
                            {
                                // Check if the license has been tempered.
                                if (fileModel.LicenseKey.ToUpper() != file.LicenseKey)
                                {
                                    throw new Exception("Invalid contents");
                                }
                                
                                // Kept so that a status change made by the expiry check can be
                                // detected just below.
                                string oldStatus = file.LicenseStatus;

                                // Check if the license file information is valid.
                                LicenseDecodeInfo licDec;
                                RequestCodeModel reqCodeModel;
                                ActiveCodeDecodeInfo activeCodeDec;
                                // The bool result is ignored. Any failed check throws, which the
                                // per-entry catch turns into removal. The out values are read only
                                // when no exception is thrown.
                                LicenseFileModelValidationEx(fileModel, systemInfos, out licDec, out reqCodeModel, out activeCodeDec);

                                // Only Activated entries are checked for expiry and asked about
                                // remotely. Entries with any other status are still decoded and
                                // validated, and are removed if invalid, but their status is left
                                // alone.
                                if (file.LicenseStatus == LicenseClientStatus.Activated.ToString())
                                {
                                    // Update license status according to expire date if the license has been activated.
                                    if (activeCodeDec.ExpireDate < DateTime.UtcNow)
                                    {
                                        // The activation code's expiry is compared with UTC now,
                                        // so a lapsed activation flips the stored status to
                                        // Expired without any network call.
                                        file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                    }
                                    // Compared case-insensitively. When the local expiry check has
                                    // already changed the status, the remote call is skipped for
                                    // this pass.
                                    if (oldStatus.ToLower() != file.LicenseStatus.ToLower())
                                    {
                                        blStatusChanged = true;
                                        DebugLog($"{file.LicenseKey} {file.LicenseStatus} Changed");
                                    }
                                    else
                                    {
                                        // Call LIC web api to check if license has been not revoked.
                                        try
                                        {
                                            LicenseInfoGetResult rst = new LicenseInfoGetResult();
                                            // Verification takes two steps: the stored Username
                                            // and Password obtain a nonce carrying a ClientId and
                                            // ClientSecret, and a second client built with those
                                            // sends the license file.
                                            GetNonceResult rstNonce = LicenseWebAPIClient.Create(LicenseClientDefine.DataHostAddress, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, Uri.UriSchemeHttps)
                                              .getNonce();
                                            ResultUtil.Copy(rstNonce, rst);
                                            // If the nonce request reports an error, nothing is
                                            // changed and the entry keeps its status until the
                                            // next pass.
                                            if (rstNonce.Error == 0)
                                            {
                                                rst = LicenseWebAPIClient.Create(LicenseClientDefine.DataHostAddress, rstNonce.ClientId, rstNonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, Uri.UriSchemeHttps)
                                                  .LicenseVerify(file.LicenseFile);
                                                if (rst.Error == 0)
                                                {
                                                    // The server's numeric status is cast to the local
                                                    // enum, and its name is compared case-insensitively
                                                    // with the stored status string.
                                                    LicenseClientStatus remoteStatus = (LicenseClientStatus)rst.License.LicenseStatus;
                                                    if (remoteStatus.ToString().ToLower() != file.LicenseStatus.ToLower())
                                                    {
                                                        // Any mismatch marks the list as changed, even for a
                                                        // remote status that none of the branches below
                                                        // handles.
                                                        blStatusChanged = true;
                                                        if (remoteStatus == LicenseClientStatus.Expired)
                                                        {
                                                            file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                            // Expired, Revoked and Deleted all clear
                                                            // LicenseFile. On the next pass the blank file fails
                                                            // the content check and the entry is removed.
                                                            // Deleted is stored locally as Expired.
                                                            file.LicenseFile = "";
                                                            blStatusChanged = true;
                                                            DebugLog($"REMOTE: {file.LicenseKey} {file.LicenseStatus}");
                                                        }
                                                        else if (remoteStatus == LicenseClientStatus.Revoked)
                                                        {
                                                            file.LicenseStatus = LicenseClientStatus.Revoked.ToString();
                                                            file.LicenseFile = "";
                                                        }
                                                        else if (remoteStatus == LicenseClientStatus.Deleted)
                                                        {
                                                            file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                            file.LicenseFile = "";
                                                        }
                                                        else if (remoteStatus == LicenseClientStatus.Suspend)
                                                        {
                                                            // Suspend changes neither the status nor the file.
                                                            // While the server keeps reporting Suspend, every
                                                            // pass finds the same mismatch, saves the list and
                                                            // raises StatusChanged.
                                                            blStatusChanged = true;
                                                            DebugLog($"REMOTE: Suspend {file.LicenseKey} {file.LicenseStatus}");
                                                        }
                                                    }
                                                    else if (remoteStatus == LicenseClientStatus.Activated)
                                                    {
                                                        // The server's clock is compared with the file's own
                                                        // expiry plus one day of grace. For example, a
                                                        // license expiring at noon is expired here only once
                                                        // server time passes noon the next day. A null
                                                        // ExpireDate throws, and the inner catch only logs
                                                        // that.
                                                        if (rst.SystemTime > fileModel.ExpireDate.Value.AddDays(1))
                                                        {
                                                            blStatusChanged = true;
                                                            file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                            file.LicenseFile = "";
                                                            DebugLog($"REMOTE:Expired {file.LicenseKey} {file.LicenseStatus}");
                                                        }
                                                    }
                                                }
                                                else if (rst.Error > 600)
                                                {
                                                    blStatusChanged = true;
                                                    file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                    file.LicenseFile = "";
                                                    DebugLog($"REMOTE: {file.LicenseKey} {file.LicenseStatus}: {rst.Error}/{rst.ErrorMessage}");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Network and server exceptions are only logged. The
                                            // entry is kept with its current status.
                                            DebugLog(ex.ToString());
                                        }
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception("Invalid contents");
                            }
                        }
                        else
                        {
                            throw new Exception("No contents");
                        }
                        i++;
                    }
                    catch (Exception ex)
                    {
                        TraceLog($"INVALID: KEY:{file.LicenseKey}: {ex.Message} ");
                        // The entry leaves the in-memory list at once. The removal reaches storage
                        // when the list is saved after the loop.
                        lics.Remove(file);
                        blStatusChanged = true;
                    }
                }

                try
                {
                    // Saving happens only when some entry changed or was removed. If Save throws,
                    // the shared catch also skips the event.
                    if (blStatusChanged)
                    {
                        lics.Save();
                    }
                    if (blStatusChanged && StatusChanged != null)
                    {
                        // Raised on the timer's thread pool thread, after the save, always with
                        // error 0.
                        StatusChanged(this, new LicenseStatusChangedEventArg { error = 0, ErrorMsg = "Changed" });
                    }
                }
                catch(Exception ex)
                {
                    DebugLog(ex.ToString());
                }
            }
            catch (Exception ex)
            {
                // Failures outside the per-entry handling, such as reading the master list, are
                // logged. The timer is still re-armed below.
                DebugLog(ex.ToString());
            }

            if(isContinue)
            {
                // The interval is given in milliseconds, so the default 86400 seconds becomes
                // 86,400,000 ms. When StopThread ran during the pass, isContinue is false and the
                // timer stays off.
                workTimer.Interval = checkIntervalSec * 1000;
                workTimer.Enabled = true;
            }
            DebugLog("OnTimedEvent Leave");
        }

        /// <summary>
        /// Check interval time setter
        /// </summary>
        /// <param name="intervalS">Check intervale time</param>
        public void SetCheckInterval(int intervalS)
        {
            // Takes effect when the next pass ends. There is no range check: the value is
            // multiplied by 1000 as an int, and Timer.Interval throws for a result of zero or
            // below. Values above 2147483 overflow that product.
            checkIntervalSec = intervalS;
        }

        protected void DebugLog(string txt)
        {
        }

        protected void TraceLog(string txt)
        {
            System.Diagnostics.Trace.WriteLine(txt, "[LicenseHandler]");
        }

        /// <summary>
        /// internal use
        /// </summary>
        private async void DoWork()
        {
            // Runs the same per-entry checks as OnTimedEvent as an async loop and waits between
            // passes with one-second delays instead of a timer. It differs in the per-entry rules
            // commented below.
            do
            {
                try
                {
                    List<NameParameter> systemInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
                    string strDeviceId = HardwareInfo.GetOSSerialNumber();
                    if (LicenseEnvironment.ByteDeviceIds.Count > 0)
                    {
                        strDeviceId = System.Text.Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
                    }
                    systemInfos.Add(new NameParameter { Name = "SerialNumber", Value = strDeviceId });

                    // If there has been a license status change from previous check to curr
                    bool blStatusChanged = false;
                    var lics = LicenseMasterFile.Create();
                    lics.Read();

                    int i = 0;
                    // The master list is accessed through LINQ Count() and ElementAt. The loop
                    // stops on cancellation, on a null entry or when isContinue is cleared.
                    while (i < lics.Count() && isContinue)
                    {
                        LicenseFileInfo file = lics.ElementAt(i);
                        if (cancellationToken.IsCancellationRequested || file == null)
                        {
                            break;
                        }

                        DebugLog($"[CHECK]{file.LicenseKey}");
                        // Entries with a blank file or key are skipped, not removed, and stay in
                        // the list.
                        if(string.IsNullOrWhiteSpace(file.LicenseFile) || string.IsNullOrWhiteSpace(file.LicenseKey))
                        {
                            i++;
                            continue;
                        }

                        try
                        {
                            // File decode.
                            byte[] encryptMail = Convert.FromBase64String(file.LicenseFile);
                            // File decrypt.
                            string body = SecureExtension.GetAesDecryptString(SecureExtension.SecureKey, encryptMail);
                            if (!string.IsNullOrWhiteSpace(body))
                            {
                                // Converting body to license model object.
                                LicenseFileModel fileModel = body.FromJson<LicenseFileModel>();
                                if (fileModel != null)
                                {
                                    string oldStatus = file.LicenseStatus;

                                    // Check if the license file information is valid.
                                    LicenseDecodeInfo licDec;
                                    RequestCodeModel reqCodeModel;
                                    ActiveCodeDecodeInfo activeCodeDec;
                                    LicenseFileModelValidationEx(fileModel, systemInfos, out licDec, out reqCodeModel, out activeCodeDec);

                                    // Here the status is derived from the expiry date in both
                                    // directions, so a stored Expired entry whose activation has
                                    // not lapsed goes back to Activated. There is no key-mismatch
                                    // check in this loop.
                                    if(activeCodeDec.ExpireDate > DateTime.UtcNow)
                                    {
                                        file.LicenseStatus = LicenseClientStatus.Activated.ToString();
                                    }
                                    else
                                    {
                                        file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                    }
                                    if (oldStatus.ToLower() != file.LicenseStatus.ToLower())
                                    {
                                        blStatusChanged = true;
                                        DebugLog($"CHECK: {file.LicenseKey} {file.LicenseStatus}");
                                    }
                                    else
                                    {
                                        // Call LIC web api to check if license has been not revoked.
                                        try
                                        {
                                            LicenseInfoGetResult rst = new LicenseInfoGetResult();
                                            GetNonceResult rstNonce = LicenseWebAPIClient.Create(LicenseClientDefine.DataHostAddress, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, Uri.UriSchemeHttps)
                                              .getNonce();
                                            ResultUtil.Copy(rstNonce, rst);
                                            if (rstNonce.Error == 0)
                                            {
                                                rst = LicenseWebAPIClient.Create(LicenseClientDefine.DataHostAddress, rstNonce.ClientId, rstNonce.ClientSecret, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, Uri.UriSchemeHttps)
                                                  .LicenseVerify(file.LicenseFile);
                                                if (rst.Error == 0)
                                                {
                                                    LicenseClientStatus remoteStatus = (LicenseClientStatus)rst.License.LicenseStatus;
                                                    if (remoteStatus.ToString().ToLower() != file.LicenseStatus.ToLower())
                                                    {
                                                        blStatusChanged = true;
                                                        if (remoteStatus == LicenseClientStatus.Expired)
                                                        {
                                                            file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                            file.LicenseFile = "";
                                                            blStatusChanged = true;
                                                            DebugLog($"REMOTE: {file.LicenseKey} {file.LicenseStatus}");
                                                        }
                                                        else if (remoteStatus == LicenseClientStatus.Revoked)
                                                        {
                                                            file.LicenseStatus = LicenseClientStatus.Revoked.ToString();
                                                            file.LicenseFile = "";
                                                        }
                                                        else if (remoteStatus == LicenseClientStatus.Deleted)
                                                        {
                                                            file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                            file.LicenseFile = "";
                                                        }
                                                        else if (remoteStatus == LicenseClientStatus.Suspend)
                                                        {
                                                            blStatusChanged = true;
                                                            DebugLog($"REMOTE: Suspend {file.LicenseKey} {file.LicenseStatus}");
                                                        }
                                                    }
                                                    else if (remoteStatus == LicenseClientStatus.Activated)
                                                    {
                                                        if (rst.SystemTime > fileModel.ExpireDate.Value.AddDays(1))
                                                        {
                                                            blStatusChanged = true;
                                                            file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                            file.LicenseFile = "";
                                                            DebugLog($"REMOTE:Expired {file.LicenseKey} {file.LicenseStatus}");
                                                        }
                                                    }
                                                }
                                                else if (rst.Error > 600)
                                                {
                                                    blStatusChanged = true;
                                                    file.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                    file.LicenseFile = "";
                                                    DebugLog($"REMOTE: {file.LicenseKey} {file.LicenseStatus}: {rst.Error}/{rst.ErrorMessage}");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            DebugLog(ex.ToString());
                                        }
                                    }
                                }
                                else
                                {
                                    throw new Exception("Invalid contents");
                                }
                            }
                            else
                            {
                                throw new Exception("No contents");
                            }
                        }
                        catch (Exception ex)
                        {
                            DebugLog($"INVALID: KEY:{file.LicenseKey}: {ex.Message} ");
                            lics.Remove(file);
                            blStatusChanged = true;
                        }
                        i++;
                    }

                    try
                    {
                        if (blStatusChanged)
                        {
                            lics.Save();
                        }
                        if (blStatusChanged && StatusChanged != null)
                        {
                            StatusChanged(this, new LicenseStatusChangedEventArg { error = 0, ErrorMsg = "Changed" });
                        }
                    }
                    catch(Exception ex)
                    {
                        DebugLog(ex.ToString());
                    }
                    
                    try
                    {
                        // The wait is counted down one second at a time and checks isContinue each
                        // second, so StopThread ends it within about a second. A cancelled delay
                        // throws, and the catch logs it.
                        int count = checkIntervalSec;
                        while (isContinue && count > 0)
                        {
                            
                            count--;
                            await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugLog(ex.ToString());
                    }
                    continue;
                }
                catch (Exception ex)
                {
                    DebugLog(ex.ToString());
                    continue;
                }
            } while (cancellationToken.IsCancellationRequested == false && isContinue);
            DebugLog("DoWorker end");
            // Cleared once the loop exits, so IsRunning reports false.
            _isRuning = false;
        }

        /// <summary>
        /// Internal check
        /// License file infomation valication
        /// </summary>
        /// <param name="fileModel">license file json model</param>
        /// <param name="systemInfos">fingerprint information of device</param>
        /// <returns>ture for success</returns>
        internal static bool LicenseFileModelValidationEx(LicenseFileModel fileModel, IEnumerable<NameParameter> systemInfos
            , out LicenseDecodeInfo licenseDecodeInfo, out RequestCodeModel requestCodeModel, out ActiveCodeDecodeInfo activeCodeDecodeInfo)
        {
            // Each check throws LicenseScriptException as soon as it fails, and the method returns
            // true only when all of them pass. The license key, request code and activation code
            // are decoded in turn, and then they are cross-checked against each other and against
            // the device fingerprint.
            LicenseHelper helper = new LicenseHelper();
            licenseDecodeInfo = helper.DecodeLicenseKey(fileModel.LicenseKey);
            if (licenseDecodeInfo == null)
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            // The key's creation time must lie between a fixed earliest date and one day after UTC
            // now.
            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[645].Description);
            }
            // The activation code is decoded with the decoded request model, so it depends on the
            // request code having decoded first.
            ActiveCodeDecodeInfo activeCodeDec = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDec == null)
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[1143].Description);
            }
            activeCodeDecodeInfo = activeCodeDec;
            if (licenseDecodeInfo.ProductCode != requestCodeModel.ProductCode)
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[645].Description);
            }
            // The first two partial-id bytes must agree between the key and the request code, and
            // below between the key and the activation code. Arrays shorter than two bytes throw
            // IndexOutOfRangeException, which callers also treat as invalid.
            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[645].Description);
            }
            if (licenseDecodeInfo.btPartialId[0] != activeCodeDec.btPartialId[0]
                || licenseDecodeInfo.btPartialId[1] != activeCodeDec.btPartialId[1])
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[642].Description);
            }
            // Activation may come at most one day before the key's creation time.
            if (activeCodeDec.ActiveDate < licenseDecodeInfo.Created.AddDays(-1))
            {
                throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[1143].Description);
            }

            // Both shown callers add a SerialNumber entry, so from them this block always runs.
            if (systemInfos.Count() > 0)
            {
                // The request's machine code is upper-cased and first matched exactly against the
                // fingerprint values. If more than one value equals it, SingleOrDefault throws.
                string machineCode = requestCodeModel.MachineCode.ToUpper();
                var infos = systemInfos.Where(x => x.Value == machineCode);
                if (infos.SingleOrDefault() == null)
                {
                    // Fallback match with separators removed, e.g. "00-1A-2B-3C-4D-5E" becomes
                    // "001A2B3C4D5E". The comparison is case-sensitive, so fingerprint values must
                    // be upper case to match.
                    var infoMatch = systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode);
                    if (infoMatch == false)
                    {
                        throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[645].Description);
                    }
                }
                var info = systemInfos.Where(x => x.Name == "SerialNumber").SingleOrDefault();
                // The last three characters of the serial must equal TargetSerialNo, e.g.
                // "AB12CD34" must match "D34". A serial shorter than three characters makes
                // Substring throw.
                if (info.Value.Substring(info.Value.Length - 3, 3) != requestCodeModel.TargetSerialNo)
                {
                    throw new LicenseClientCS.Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[645].Description);
                }
            }
            return true;
        }
    }
}
