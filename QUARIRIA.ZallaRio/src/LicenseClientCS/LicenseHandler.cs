/*
 * Runs a background license check loop. A lazily created shared LicenseHandler first records this
 * machine's network address and OS serial number in LicenseEnvironment. After ConnectString and
 * StartThread, DoWork repeatedly loads the stored license entries, decrypts and validates each
 * against local hardware, and asks the license server for its current status. Local results decide
 * Activated or Expired; server results can expire, revoke or clear an entry, and entries that fail
 * to decode or validate are removed. When anything changes, the master file is saved and
 * StatusChanged is raised, until StopThread, Stop or Release ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;

namespace LicenseClientCS
{
    /// <summary>
    /// This class will handle server request
    /// </summary>
    internal class LicenseHandler
    {
        #region ---- Singletone ---------
        /// <summary>
        /// Release sets this back to null, so the next Singletone call builds a new handler; that
        /// handler's constructor leaves the already filled LicenseEnvironment lists untouched.
        /// </summary>
        private static LicenseHandler _instance;
        /// <summary>
        /// Create LicenseHandler Instance
        /// </summary>
        /// <returns></returns>
        public static LicenseHandler Singletone()
        {
            // The first call runs the constructor, which reads network and OS hardware
            // information.
            if (_instance == null)
            {
                _instance = new LicenseHandler();
            }
            return _instance;
        }

        /// <summary>
        /// Release LicenseHandler Instance
        /// </summary>
        public static void Release()
        {
            if (_instance != null)
            {
                // The worker is stopped before the reference is dropped, because once it is nulled
                // nothing else could reach the handler to stop it.
                _instance.StopThread();
                _instance = null;
            }
        }
        #endregion

        #region  --------------- Event --------------
        /// <summary>
        /// Event notification of license state changes
        /// </summary>
        public event EventHandler<LicenseStatusChangedEventArg> StatusChanged;
        #endregion

        #region --------------------- Thread -------------
        /// <summary>
        /// Created fresh by each StartThread; cancelling it interrupts the one-second delays in
        /// DoWork and ends its loop.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        private CancellationToken cancellationToken;

        /// <summary>
        /// Non-null while a worker is started; StartThread uses it to refuse a second start and
        /// StopThread clears it.
        /// </summary>
        private Task task;

        /// <summary>
        /// Thread Status
        /// </summary>
        private bool _isRuning;
        #endregion
        /// <summary>
        /// Check Interval
        /// </summary>
        private int checkIntervalSec = 10;
        private int checkIntervalMinute = 30;

        /// <summary>
        /// Fills the shared LicenseEnvironment lists only when they are empty, so later instances
        /// reuse the first values. The machine code is the physical address of the first entry from
        /// the first of three NetworkUtil lookups that returns anything: primary interface, then
        /// interfaces that are up, then any interface. If all three are empty, the list stays empty
        /// and is retried on the next construction. The device id is the OS serial number with
        /// hyphens removed, stored as ASCII bytes, so a serial AB-12 becomes the bytes of AB12.
        /// </summary>
        public LicenseHandler()
        {
            if(LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                Dictionary<String, byte[]> result = null;
                result = LicenseWebAPI.Local.NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (result == null || result.Count == 0)
                {
                    result = LicenseWebAPI.Local.NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (result == null || result.Count == 0)
                    {
                        result = LicenseWebAPI.Local.NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }
                if(result != null && result.Count > 0)
                {
                    string sn = result.First().Key;
                    byte[] phisical = result.First().Value;
                    LicenseEnvironment.ByteMachineCodes.AddRange(phisical);
                }
            }
            if(LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                string snumber = LicenseWebAPI.Local.HardwareInfo.GetOSSerialNumber();
                snumber = snumber.Replace("-", "");
                byte[] serialnumber = Encoding.ASCII.GetBytes(snumber);
                LicenseEnvironment.ByteDeviceIds.AddRange(serialnumber);
            }

        }

        /// <summary>
        /// DoWork reads these credentials on every server check, so a ConnectString call made after
        /// StartThread takes effect from the next entry checked.
        /// </summary>
        private String Host { get; set; }
        private String Username { get; set; }
        private String Password { get; set; }
        public void ConnectString(String host, String user, String pass)
        {
            this.Host = host;
            this.Username = user;
            this.Password = pass;
        }

        /// <summary>
        /// Start Thread
        /// </summary>
        public void StartThread()
        {
            // A second call while a worker exists does nothing; StopThread must clear task before
            // the loop can be started again.
            if (task != null)
            {
                return;
            }
            // needExit is reset because StopThread leaves it true, and DoWork's loop would
            // otherwise end after one pass.
            needExit = false;
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;
            // DoWork runs on the thread pool, so StatusChanged handlers are invoked off the
            // caller's thread.
            task = Task.Run(DoWork, cancellationToken);
            _isRuning = true;
        }

        /// <summary>
        /// Running state
        /// </summary>
        /// <returns>
        ///  True: running
        ///  False: Stop
        /// </returns>
        public bool IsRunning()
        {
            // True from StartThread until DoWork's loop exits; StopThread itself does not reset
            // it.
            return _isRuning;
        }

        /// <summary>
        /// Cooperative stop flag checked by the entry loop, the wait loop and the outer loop;
        /// StopThread sets it alongside cancellation.
        /// </summary>
        private bool needExit = false;

        /// <summary>
        /// Stop Thread
        /// </summary>
        public void StopThread()
        {
            // Both the flag and the token are used because DoWork checks needExit between entries
            // and relies on the token to interrupt its delays.
            needExit = true;
            if (task == null)
            {
                return;
            }
            cancellationTokenSource.Cancel();
            try
            {
                // Waiting can throw when the task ends by cancellation; the exception is ignored
                // so the handler still clears task and disposes the source, which allows
                // StartThread to run again.
                task.Wait();
            }
            catch (Exception e)
            {
            }
            task = null;
            cancellationTokenSource.Dispose();
        }

        /// <summary>
        /// Static shortcuts that act on the shared instance, creating it if needed.
        /// </summary>
        public static void Start()
        {
            LicenseHandler.Singletone().StartThread();
        }

        public static void Stop()
        {
            LicenseHandler.Singletone().StopThread();
        }

        /// <summary>
        /// Sets the pause between passes in seconds. DoWork reads it at the end of each pass, so a
        /// new value applies from the next wait; zero or negative means no pause.
        /// </summary>
        public void SetCheckInterval(int intervalS)
        {
            this.checkIntervalSec = intervalS;
        }

        /// <summary>
        /// Writes to System.Diagnostics.Trace under the [LicenseHandler] category; errors caught in
        /// the worker are reported only here.
        /// </summary>
        protected void DebugLog(string txt)
        {
            System.Diagnostics.Trace.WriteLine(txt, "[LicenseHandler]");
        }

        /// <summary>
        /// Each pass builds the local system identity, checks every stored license entry, saves and
        /// notifies if anything changed, then waits checkIntervalSec seconds. Errors are logged and
        /// the loop continues; it ends only when needExit is set or the token is cancelled.
        /// </summary>
        private async void DoWork()
        {
            do
            {
                try
                {
                    // First, read the latest information to create an array with Name and Value.
                    List<NameParameter> systemInfos = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
                    // The SerialNumber used in validation comes from the stored device id when
                    // present, the OS serial with hyphens removed and the same bytes passed to the
                    // server client. The raw OS serial is used only if the device id list is
                    // empty.
                    string snumber = HardwareInfo.GetOSSerialNumber();
                    if(LicenseEnvironment.ByteDeviceIds.Count>0)
                    {
                        snumber = Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
                    }

                    systemInfos.Add(new NameParameter(){Name="SerialNumber", Value=snumber});

                    // Load file
                    bool dirty = false;
                    LicenseMasterFile lmf = LicenseMasterFile.Create();
                    // needExit and the token are both rechecked before every entry, so a stop
                    // request ends the pass early.
                    for (int i = 0; i < lmf.Count() && !needExit; i++)
                    {
                        LicenseFileInfo lfinfo = lmf.ElementAt(i);
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                        DebugLog(string.Format("[CHECK]{0}",lfinfo.LicenseKey));

                        // LicenseFile and LicenseKey are required to use these
                        if (String.IsNullOrWhiteSpace(lfinfo.LicenseFile) || String.IsNullOrWhiteSpace(lfinfo.LicenseKey) )
                        {
                            continue;
                        }
                        try
                        {
                            // License file must have encrypted data.
                            byte[] fbuffer = Convert.FromBase64String(lfinfo.LicenseFile);
                            // The stored license file is Base64 text of AES-encrypted JSON. A
                            // decoding failure, empty text or unparsable JSON throws into the
                            // outer catch, which removes the whole entry from the master file.
                            String filetext = LicenseWebAPI.Local.SecureExtension.GetAesDecryptString(LicenseWebAPI.Local.SecureExtension.SecureKey, fbuffer);
                            if(String.IsNullOrWhiteSpace(filetext))
                            {
                                throw new Exception("No contents");
                            }
                            LicenseFileModel fileModel = filetext.FromJson<LicenseFileModel>();
                            if (fileModel == null)
                            {
                                throw new Exception("Invalid contents");
                            }

                            // Store existing status
                            String saveStatus = lfinfo.LicenseStatus;

                            // Local verification
                            LicenseDecodeInfo decodeInfo = null;
                            RequestCodeModel reqModel = null;
                            ActiveCodeDecodeInfo actInfo = null;

                            // Throws on any mismatch with this machine, or between the license
                            // key, request code and activation code, which sends the entry to
                            // removal. Its return value is not used, only the decoded activation
                            // info.
                            LicenseFileModelValidationEx(fileModel, systemInfos, out decodeInfo, out reqModel, out actInfo );

                            // If the current time is valid, the state is activated state
                            if (actInfo.ExpireDate > DateTime.UtcNow)
                            {
                                // Decided from local time only; for example an activation expiring
                                // one hour from now gives Activated, and one that expired an hour
                                // ago gives Expired.
                                lfinfo.LicenseStatus = LicenseClientStatus.Activated.ToString();
                            }
                            else
                            {
                                lfinfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                            }
                            // If there is a change in status, store it.
                            if (saveStatus.ToLower() != lfinfo.LicenseStatus.ToLower())
                            {
                                // A local status change skips the server for this pass; on the
                                // next pass the saved status matches, so the server check runs.
                                dirty = true;
                                DebugLog(String.Format("CHECK: {0} {1}", lfinfo.LicenseKey, lfinfo.LicenseStatus));
                                continue;
                            }


                            /************ Server Check *********
                             * Only those with valid local verification values are checked on the server.
                             *  
                             * The local state is updated based on the server information.
                             * 
                             * *****************/

                            try
                            {
                                // The server check has its own catch: network or client failures
                                // are only logged and the entry keeps its status, unlike local
                                // failures, which remove the entry.
                                LicenseInfoGetResult resultinfo = new LicenseInfoGetResult();
                                // Get Nonce
                                GetNonceResult clientinfo = LicenseWebAPIClient.Create(Host, Username, Password, LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, Uri.UriSchemeHttps).getNonce();
                                ResultUtil.Copy(clientinfo, resultinfo);
                                if (clientinfo.Error == 0)
                                {
                                    // Verify license using GetNonce value if authentication is successful
                                    resultinfo = LicenseWebAPIClient.Create(Host, clientinfo.ClientId, clientinfo.ClientSecret,  LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, Uri.UriSchemeHttps).LicenseVerify(lfinfo.LicenseFile);

                                    // Update local depending on the received result
                                    if (resultinfo.Error == 0)
                                    {
                                        // The server's numeric status is turned into its
                                        // LicenseClientStatus name and compared case-insensitively
                                        // with the local status, which here is Activated or
                                        // Expired and unchanged this pass.
                                        string remoteStatus = ((LicenseClientStatus)resultinfo.License.LicenseStatus).ToString().ToLower();
                                        if (remoteStatus != lfinfo.LicenseStatus.ToLower())
                                        {
                                            // When the status is changed
                                            dirty = true;
                                            // Expired and Revoked are copied, and Deleted is
                                            // recorded locally as Expired; these three also clear
                                            // the license file. Suspend only marks the entry dirty
                                            // and keeps the local status, and any other differing
                                            // status likewise only marks it dirty.
                                            if (remoteStatus == LicenseClientStatus.Expired.ToString().ToLower())
                                            {
                                                lfinfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                // Clearing LicenseFile makes later passes skip the
                                                // entry at the empty-file check, so the recorded
                                                // status stays fixed from then on.
                                                lfinfo.LicenseFile = "";
                                                dirty = true;
                                                DebugLog(String.Format("REMOTE: {0} {1}", lfinfo.LicenseKey, lfinfo.LicenseStatus));

                                            }
                                            else if (remoteStatus == LicenseClientStatus.Revoked.ToString().ToLower())
                                            {
                                                lfinfo.LicenseStatus = LicenseClientStatus.Revoked.ToString();
                                                lfinfo.LicenseFile = "";
                                            }
                                            else if (remoteStatus == LicenseClientStatus.Deleted.ToString().ToLower())
                                            {
                                                lfinfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                lfinfo.LicenseFile = "";
                                            }
                                            else if (remoteStatus == LicenseClientStatus.Suspend.ToString().ToLower())
                                            {
                                                // When PAUSED, the function is disabled by changing the state, but no effect is required.
                                                dirty = true;
                                                DebugLog(String.Format("REMOTE: Suspend {0} {1}", lfinfo.LicenseKey, lfinfo.LicenseStatus));
                                            }

                                        }
                                        else if (remoteStatus == LicenseClientStatus.Activated.ToString().ToLower())
                                        {
                                            // Even when both sides agree on Activated, server time
                                            // is checked against the file's expiry with one day of
                                            // grace: a file expiring on day D becomes Expired once
                                            // server time passes D plus one day.
                                            if (resultinfo.SystemTime > fileModel.ExpireDate.Value.AddDays(1))
                                            {
                                                dirty = true;
                                                lfinfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                                lfinfo.LicenseFile = "";
                                                DebugLog(String.Format("REMOTE:Expired {0} {1}", lfinfo.LicenseKey, lfinfo.LicenseStatus));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // If the error code is wrong
                                        if (resultinfo.Error > 600)
                                        {
                                            // Delete file to expire and accept immediately
                                            dirty = true;
                                            // Error codes above 600, such as 601, expire the entry
                                            // and clear its file at once; codes of 600 and below,
                                            // such as 500, leave the entry unchanged until the
                                            // next pass.
                                            lfinfo.LicenseStatus = LicenseClientStatus.Expired.ToString();
                                            lfinfo.LicenseFile = "";
                                            DebugLog(String.Format("REMOTE: {0} {1}: {2}/{3}", lfinfo.LicenseKey, lfinfo.LicenseStatus, resultinfo.Error, resultinfo.ErrorMessage));
                                        }
                                        else
                                        {
                                            // TEMPORARY server error, KEEP the current data
                                        }
                                    }
                                }
                            }
                            catch(Exception e)
                            {
                                DebugLog(e.ToString());
                            }


                        }
                        catch (Exception e)
                        {
                            DebugLog(string.Format("INVALID: KEY:{0}: {1} ", lfinfo.LicenseKey, e.Message));
                            lmf.Remove(lfinfo);
                            dirty = true;
                        }
                    }

                    try
                    {
                        // If the information has been modified from the previous one, it should be saved to the file.
                        if (dirty)
                        {
                            // The master file is rewritten only on passes that changed something;
                            // removals of invalid entries also set dirty.
                            lmf.Save();
                        }
                        // Event raise
                        if (dirty && StatusChanged != null)
                        {
                            // Raised after the save with error 0; if Save throws, the catch runs
                            // first and the event is skipped for that pass.
                            StatusChanged(this, new LicenseStatusChangedEventArg() { error = 0, ErrorMsg = "Changed" });
                        }
                    }
                    catch (Exception e)
                    {
                        DebugLog(e.ToString());
                    }

                    // Waiting for next execution
                    try
                    {
                        // The wait is split into one-second steps so needExit is noticed within
                        // about a second; the default of 10 gives ten delays. Cancelling the token
                        // makes Task.Delay throw, which is logged here, and the do-while condition
                        // then ends the loop.
                        int waitCount = this.checkIntervalSec;
                        while (!needExit && waitCount > 0)
                        {
                            // 1 second wait.
                            waitCount--;
                            await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
                        }
                    }
                    catch (Exception e)
                    {
                        DebugLog(e.ToString());
                    }
                }
                catch (Exception e)
                {
                    DebugLog(e.ToString());
                }

            } while (!cancellationToken.IsCancellationRequested && !needExit);
            DebugLog("DoWorker end");
            // _isRuning is cleared only here, after the loop ends.
            _isRuning = false;
        }


        /// <summary>
        /// Cross-checks the three decoded parts of a license file and, when system info is
        /// supplied, this machine. It returns true or throws LicenseScriptException with a
        /// description taken from LicenseErrorHelper.
        /// </summary>
        private static bool LicenseFileModelValidationEx(LicenseFileModel fileModel, IEnumerable<NameParameter> systemInfos, out LicenseDecodeInfo licenseDecodeInfo, out RequestCodeModel requestCodeModel, out ActiveCodeDecodeInfo activeCodeDecodeInfo)
        {
            LicenseHelper helper = new LicenseHelper();

            licenseDecodeInfo = helper.DecodeLicenseKey(fileModel.LicenseKey);
            if (licenseDecodeInfo == null)
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            // The key's creation time must not be before the fixed lower bound, nor more than one
            // day after the current UTC time.
            if (licenseDecodeInfo.Created < new DateTime(2020, 1, 1) || licenseDecodeInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);
            if (requestCodeModel == null)
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheSerialIsDifferentFromThat].Description);
            }

            activeCodeDecodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);
            if (activeCodeDecodeInfo == null)
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheSerialIsNotRegisteredInTheServer].Description);
            }

            if (licenseDecodeInfo.ProductCode != requestCodeModel.ProductCode)
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheSerialIsDifferentFromThat].Description);
            }
            // Only the first two bytes of btPartialId are compared: first key to request code,
            // then key to activation code. A mismatch with the activation code reports Unknown.
            if (licenseDecodeInfo.btPartialId[0] != requestCodeModel.btPartialId[0] || licenseDecodeInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheSerialIsDifferentFromThat].Description);
            }
            if (licenseDecodeInfo.btPartialId[0] != activeCodeDecodeInfo.btPartialId[0] || licenseDecodeInfo.btPartialId[1] != activeCodeDecodeInfo.btPartialId[1])
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.Unknown].Description);
            }

            // Activation may precede the key's creation by at most one day; a key created at noon
            // accepts an activation from noon of the previous day onward.
            if (activeCodeDecodeInfo.ActiveDate < licenseDecodeInfo.Created.AddDays(-1))
            {
                throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheSerialIsNotRegisteredInTheServer].Description);
            }

            // DoWork always adds a SerialNumber entry, so calls from there always run these
            // hardware checks.
            if (systemInfos.Count() > 0)
            {
                // The request's machine code is uppercased and accepted if it equals any system
                // value as is, or with '-' and ':' removed; 001a2b3c4d5e matches an address listed
                // as 00-1A-2B-3C-4D-5E. More than one exact match makes SingleOrDefault throw.
                var masc = requestCodeModel.MachineCode.ToUpper();
                var uc = systemInfos.SingleOrDefault(x => x.Value == masc);
                if (uc == null)
                {
                    var mcs = systemInfos.Select(x => x.Value.Replace("-", "").Replace(":", ""));
                    if (!mcs.Contains(masc))
                    {
                        throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheSerialIsDifferentFromThat].Description);
                    }
                }

                var rsc = systemInfos.SingleOrDefault(x => x.Name == "SerialNumber");
                // Only the last three characters of the serial number are compared with
                // TargetSerialNo, so serial AB12345 needs target 345. A serial shorter than three
                // characters makes Substring throw, which DoWork treats as an invalid entry.
                if (rsc.Value.Substring(rsc.Value.Length - 3, 3) != requestCodeModel.TargetSerialNo)
                {
                    throw new Local.LicenseScriptException(Local.LicenseErrorHelper.GetInstance()[Local.EmumLicenseError.TheSerialIsDifferentFromThat].Description);
                }
            }

            return true;
        }

    }
}
