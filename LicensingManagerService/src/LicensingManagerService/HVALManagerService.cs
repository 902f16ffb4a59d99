/*
 * Runs an HTTP front end for license clients as a Windows service. OnStart and OnStop report
 * pending and final states to the service control manager around the static ServiceStartUp and
 * ServiceStop pair. Startup starts the client handlers, opens an HttpListener on every prefix from
 * ManageServerConfigFile, and opens a firewall port for each. A background loop accepts requests
 * one at a time and passes each context to ClientManageProcess. The static token source and task
 * list are shared state: ServiceStop cancels the loop and disposes each stored listener, so it
 * needs ServiceStartUp to have run first.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Security.Principal;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace LicensingManagerService
{
    public class HVALManagerService : ServiceBase
    {
        // トークンのソースオブジェクト
        static private CancellationTokenSource cancellationTokenSource = null;
        /// <summary>
        /// Token from cancellationTokenSource, created in ServiceStartUp; the accept loop checks it
        /// before each new BeginGetContext.
        /// </summary>
        static private CancellationToken cancellationToken;
        /// <summary>
        /// Listener tasks whose result was non-null at startup; ServiceStop disposes each result.
        /// </summary>
        static List<Task<System.IDisposable>> taskList = new List<Task<System.IDisposable>>();

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Target of the start, stop and continue messages; its source and log are set in the
        /// constructor.
        /// </summary>
        private System.Diagnostics.EventLog eventLog_Service;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);
        
        private int eventId = 1;
        /// <summary>
        /// The optional first and second arguments override the event source and log names; with no
        /// arguments both defaults are used.
        /// </summary>
        public HVALManagerService(string[] args)
        {
            TraceLog("Constructor");
            InitializeComponent();

            string eventSourceName = "HVALicenseManagerService";
            string logName = "HVALicenseManagerLog";
            if (args.Length > 0)
            {
                eventSourceName = args[0];
            }
            if (args.Length > 1)
            {
                logName = args[1];
            }

            // The source is created and bound to the log only on first use; an existing source
            // keeps whatever log it was registered with.
            if (!EventLog.SourceExists(eventSourceName))
            {
                EventLog.CreateEventSource(eventSourceName, logName);
            }
            eventLog_Service.Source = eventSourceName;
            eventLog_Service.Log = logName;
        }

        protected override void OnStart(string[] args)
        {
            DebugLog("OnStart start");

            eventLog_Service.WriteEntry("In OnStart.");

            // Update the service state to Start Pending.
            ServiceStatus serviceStatus = new ServiceStatus();
            serviceStatus.dwCurrentState = ServiceState.SERVICE_START_PENDING;
            // Wait hint in milliseconds: the control manager allows up to 100 seconds before the
            // next status update, covering the synchronous ServiceStartUp call.
            serviceStatus.dwWaitHint = 100000;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);
            
            //Service start up execute
            ServiceStartUp();
            
            // Update the service state to Running.
            serviceStatus.dwCurrentState = ServiceState.SERVICE_RUNNING;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);

            DebugLog("OnStart leave");
        }

        protected override void OnStop()
        {
            eventLog_Service.WriteEntry("In OnStop.");

            // Update the service state to Stop Pending.
            ServiceStatus serviceStatus = new ServiceStatus();
            serviceStatus.dwCurrentState = ServiceState.SERVICE_STOP_PENDING;
            serviceStatus.dwWaitHint = 100000;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);

            //Service stop execute
            ServiceStop();

            // Update the service state to Stopped.
            serviceStatus.dwCurrentState = ServiceState.SERVICE_STOPPED;
            SetServiceStatus(this.ServiceHandle, ref serviceStatus);
        }

        /// <summary>
        /// Only logs the event, then defers to the base behaviour.
        /// </summary>
        protected override void OnContinue()
        {
            eventLog_Service.WriteEntry("In OnContinue.");
            base.OnContinue();
        }

        /// <summary>
        /// 本サービス開始時の処理
        /// </summary>
        public static void ServiceStartUp()
        {
            // Client handlers start before the listener, so they exist before the first request is
            // queued.
            DebugLog("ServiceStartUp Enter");

            // クライアント処理開始
            LicenseClientCS.LicenseHandler.Start();
            ClientManageProcess.Start();


            // トークンのソースオブジェクトを生成
            cancellationTokenSource = new CancellationTokenSource();
            // キャンセルトークンの取得
            cancellationToken = cancellationTokenSource.Token;
            // HTTPListen開始
            var HttpServiceTask = ListenerTask();
            // Reading Result blocks until the listener is started or has failed and become null;
            // only a started listener is kept for disposal.
            if (HttpServiceTask.Result != null)
            {
                taskList.Add(HttpServiceTask);
            }

            foreach (string strHttpHost in LicensingManager.ManageServerConfigFile.GetInstance())
            {
                // FireWall Port 開放
                ServiceControl.FirewallPortAdd(int.Parse(strHttpHost.Replace("http://+:", "").Replace("https://+:", "").Replace("/api/", "").Replace("/api", "")));
            }


            DebugLog("ServiceStartUp leave");
        }

        /// <summary>
        /// 本サービス停止時の処理
        /// </summary>
        public static void ServiceStop()
        {
            // Cancel first so the accept loop leaves after its current wait; the firewall rules
            // are removed both before and after ClientManageProcess.Stop waits for clients.
            DebugLog("ServiceStop Enter");
            // キャンセルトークンに対してキャンセルを送信
            cancellationTokenSource.Cancel();

            //クライアント処理停止要請
            LicenseClientCS.LicenseHandler.Stop();


            //FireWall終了
            //HttpListenerとの通信解放後に実施
            ServiceControl.FirewallDelete();

            // クライアント処理停止完了待ち
            ClientManageProcess.Stop();

            //FireWall終了
            //HttpListenerとの通信解放漏れ対処用に実施
            ServiceControl.FirewallDelete();

            // Disposing each stored listener releases its prefixes.
            foreach (Task<System.IDisposable> tsk in taskList)
            {
                // HttpListenner終了
                tsk.Result.Dispose();
            }

            DebugLog("ServiceStop leave");
        }



        /// <summary>
        /// Builds a three-step chain: start a listener, run the accept loop on it, then close it.
        /// The returned task only waits for the first step and yields the started listener, or null
        /// if starting failed.
        /// </summary>
        public static Task<System.IDisposable> ListenerTask()
        {
            var HttpServiceTask = Task.Run(() =>
            {
                // Each prefix in the config is registered on the one listener; a single bad prefix
                // makes the whole start fail.
                LicensingManager.ManageServerConfigFile listnerPrefixeList = LicensingManager.ManageServerConfigFile.GetInstance();
                // HttpListenerオブジェクトを生成
                HttpListener listener = new HttpListener();
                try
                {
                    foreach (string strPrefix in listnerPrefixeList)
                    {
                        TraceLog("Prefixe: " + strPrefix);
                        //Listenさせるプレフィックスを登録する
                        listener.Prefixes.Add(strPrefix);
                    }

                    //HTTP接続待機開始
                    listener.Start();
                }
                catch (Exception e)
                {
                    // On any failure the half-built listener is torn down and null is returned in
                    // its place, which later steps treat as "not ready".
                    listener.Abort();
                    listener.Close();
                    listener = null;
                    TraceLog(e.ToString());
                }

                return listener;
            }, cancellationToken);

            // 結果を取得する
            HttpServiceTask.ContinueWith(antecedent =>
            {
                // リスナーオブジェクトを取得
                var response = antecedent.Result;

                try
                {
                    // A null listener is turned into an exception so the loop is skipped and only
                    // a trace line is written.
                    if (response == null)
                    {
                        throw new Exception("HttpListener not ready");
                    }

                    //クライアント処理開始要請
                    // キャンセルが要求されたかどうか
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // GetContext メソッドで要求があるまでブロックする。
                        // BeginGetContextとEndGetContextはペアで使用する。
                        // 以降の処理は、非同期で処理を実行する場合のサンプル
                        IAsyncResult result = response.BeginGetContext(new AsyncCallback(ServiceListenerCallback), (object)response);
                        // Each pass issues one asynchronous accept and blocks on its wait handle,
                        // so requests are taken strictly one after another; the callback hands the
                        // context off.
                        DebugLog("Waiting for request to be processed asyncronously.");


                        // クライアント アプリケーションからの要求で、この結果が返されるまで
                        // ブロック
                        result.AsyncWaitHandle.WaitOne();
                        DebugLog("Request processed asyncronously.");
                    }

                    //FireWall終了
                    //HttpListenerの終了時に、FireWallとの通信を切断しないで終了する場合が発生する為
                    //ここで、FireWallを終了する
                    ServiceControl.FirewallDelete();
                }
                catch (Exception e)
                {
                    TraceLog(e.ToString());
                }

                // The listener is passed on so the final step can close it.
                return response;

            }, cancellationToken).ContinueWith(antecedent =>
            {
                // Registered without the token, so this step runs whether or not the loop step
                // finished normally.
                HttpListener response = antecedent.Result;
                // リスナーオブジェクトを取得
                if (response != null)
                {
                    if (response.IsListening)
                    {
                        response.Abort();
                    }
                    response.Close();
                }
            }
            );//タスク完了時に実行する処理（オブジェクト破棄）

            // Waits only for the listener start, not for the accept loop, so the caller can check
            // for null at once.
            return Task.Run<System.IDisposable>(() => { return HttpServiceTask.Result; });
        }



        /// <summary>
        /// Completes the accept started in the loop and queues the context with
        /// ClientManageProcess.Instnace(); any exception, such as one raised after the listener is
        /// closed, is only traced.
        /// </summary>
        private static void ServiceListenerCallback(IAsyncResult result)
        {
            try
            {
                HttpListener listener = (HttpListener)result.AsyncState;

                // Call EndGetContext to complete the asynchronous operation.
                DebugLog("Call EndGetContext to complete the asynchronous operation.");

                // Obtain a response object.
                HttpListenerContext context = listener.EndGetContext(result);
                ClientManageProcess.Instnace().Add(context);
            }
            catch (Exception e)
            {
                TraceLog(e.ToString());
            }
        }

        /// <summary>
        /// Returns None for every request.
        /// </summary>
        private static AuthenticationSchemes AuthenticationSchemeForClient(HttpListenerRequest request)
        {
            DebugLog("Client authentication protocol selection in progress...");
            return AuthenticationSchemes.None;
        }

        /// <summary>
        /// Empty body: messages sent here are discarded, while TraceLog writes to the trace
        /// listeners.
        /// </summary>
        private static void DebugLog(string txt)
        {
        }
        private static void TraceLog(string txt)
        {
            Trace.WriteLine("[HVALManagerService]" + txt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ServiceName set here must match the name used by ProjectInstaller.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog_Service = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog_Service)).BeginInit();
            // 
            // HVALManagerService
            // 
            this.ServiceName = "HVALManagerService";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog_Service)).EndInit();

        }
    }
}
