/*
 * Serves licence queries queued by an HTTP listener on one background thread, so it answers
 * requests one at a time in arrival order. Add queues a context and signals addedEvent; the worker
 * wakes, empties the queue and waits again until stopEvent is set. getNonce makes a random client
 * id and secret and stores the id with a SHA-256 hash of the secret. getLicenseCheck accepts only
 * Basic credentials that match a stored pair, and answers with the master file's licences,
 * filtered by product. Replies are JSON with status 200, 400, 401 or 404; a request that throws is
 * aborted instead.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LicenseClientCS;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;

namespace LicensingManagerService
{
    /// <summary>
    /// Answers the plug-ins' licence queries that the listener hands on: a queue and one worker
    /// thread. POST {prefix}getNonce issues a client id and secret (kept in
    /// ManagerApiAuthorizationService); POST {prefix}getLicenseCheck {"ProductCode"} answers a
    /// client signed in with them (Basic credentials) with the licences of hta.lic.
    /// </summary>
    class ClientManageProcess
    {
        /// <summary>
        /// Holds the instance between Start and Stop; Stop clears it, so a later Start builds a new
        /// one with fresh events and an empty queue.
        /// </summary>
        private static ClientManageProcess _instance;
        private Thread mainThread;
        private AutoResetEvent addedEvent = new AutoResetEvent(false);
        private ManualResetEvent stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Order matters: WaitAny returns the lowest signalled index, so 0 (new work) keeps the
        /// loop running and 1 (stop) ends it. If both are set, new work wins and the stop is seen
        /// on the next wait.
        /// </summary>
        private WaitHandle[] waitHandle = new WaitHandle[2];
        private ConcurrentQueue<HttpListenerContext> contexts = new ConcurrentQueue<HttpListenerContext>();

        public static ClientManageProcess Instnace()
        {
            if (_instance == null)
            {
                _instance = new ClientManageProcess();
            }
            return _instance;
        }

        public static void Start()
        {
            Instnace().StartThread();
        }

        public static void Stop()
        {
            if (_instance != null)
            {
                _instance.StopThread();
                _instance = null;
            }
        }

        private ClientManageProcess()
        {
            waitHandle[0] = addedEvent;
            waitHandle[1] = stopEvent;
        }

        public void Add(HttpListenerContext context)
        {
            // Queue first, then signal, so the woken worker finds the context; several quick adds
            // may give a single wake-up, and the inner loop empties the whole queue.
            contexts.Enqueue(context);
            addedEvent.Set();
        }

        private void StartThread()
        {
            // A second Start while the thread runs does nothing.
            if (mainThread == null)
            {
                stopEvent.Reset();
                // A background thread doesn't keep the process alive.
                mainThread = new Thread(DoWork) { IsBackground = true };
                mainThread.Start();
            }
        }

        private void StopThread()
        {
            if (mainThread != null)
            {
                // Join waits for the request in hand to finish; contexts still in the queue are
                // not processed.
                stopEvent.Set();
                mainThread.Join();
                mainThread = null;
            }
        }

        private void DoWork()
        {
            while (WaitHandle.WaitAny(waitHandle) == 0)
            {
                HttpListenerContext context;
                while (contexts.TryDequeue(out context))
                {
                    try
                    {
                        Process(context);
                    }
                    catch (Exception ex)
                    {
                        // A failure in one request is traced and its connection aborted, and the
                        // loop moves on to the next.
                        TraceLog(ex.ToString());
                        context.Response.Abort();
                    }
                }
            }
        }

        private void Process(HttpListenerContext context)
        {
            // With the trailing slash removed, routes are matched by case-insensitive suffix, so
            // any prefix before /getNonce or /getLicenseCheck is accepted.
            string route = context.Request.Url.AbsolutePath.TrimEnd('/');
            string body;
            // The body is read in full before routing, even for routes that don't use it.
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            TraceLog(context.Request.HttpMethod + " " + route + " from " + context.Request.RemoteEndPoint);

            IResult result;
            int status = 200;
            if (route.EndsWith("/getNonce", StringComparison.OrdinalIgnoreCase))
            {
                // Two random GUIDs, each written as 32 hex digits without dashes.
                GetNonceResult nonce = new GetNonceResult { ClientId = Guid.NewGuid().ToString("N"), ClientSecret = Guid.NewGuid().ToString("N") };
                // Only a hash of the secret is stored; the caller's X-Machine-Code header is kept
                // as the user name and is null when the header is absent.
                ManagerApiAuthorizationService.Instance().Add(new IdentityApi
                {
                    ApiId = nonce.ClientId,
                    UserName = context.Request.Headers["X-Machine-Code"],
                    PasswordHash = Hash(nonce.ClientSecret),
                    CreatedDate = DateTime.UtcNow,
                    ModifiedDate = DateTime.UtcNow,
                });
                result = nonce;
            }
            else if (route.EndsWith("/getLicenseCheck", StringComparison.OrdinalIgnoreCase))
            {
                LicenseCheckRequest request = null;
                // Credentials are checked before the body is parsed, so an unsigned request gets
                // 401 even if its body is bad.
                if (!Authorized(context.Request.Headers["Authorization"]))
                {
                    status = 401;
                    result = new LicenseCheckInfoResult { Error = (int)EmumLicenseError.AccessDenied, ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.AccessDenied].Description };
                }
                else if (!string.IsNullOrWhiteSpace(body) && (request = ReadRequest(body)) == null)
                {
                    // Reached only when a body is present and can't be parsed; an empty body is
                    // allowed and means all products.
                    status = 400;
                    result = new LicenseCheckInfoResult { Error = (int)EmumLicenseError.BadRequest, ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.BadRequest].Description };
                }
                else
                {
                    // A missing or null ProductCode becomes empty, which GetLicenses takes as
                    // every product.
                    string productCode = request?.ProductCode;
                    LicenseEntireResource licenses = LicenseController.GetLicenses(productCode ?? "");
                    // Each licence is copied into the reply type, and the service's current UTC
                    // time is added as SystemTime.
                    result = new LicenseCheckInfoResult
                    {
                        Created = licenses.Created,
                        Expired = licenses.Expired,
                        Activated = licenses.Activated,
                        Other = licenses.Other,
                        SystemTime = DateTime.UtcNow,
                        Licenses = licenses.Licenses.Select(x => new LicenseCheckInfo
                        {
                            LicenseKey = x.LicenseKey,
                            Channels = x.Channels,
                            ActivatedDate = x.ActivatedDate,
                            ExpireDate = x.ExpireDate,
                            Product = x.Product,
                            LicenseStatus = x.LicenseStatus,
                            ErrorMessage = x.ErrorMessage,
                            LicenseType = x.LicenseType,
                        }).ToList(),
                    };
                }
            }
            else
            {
                // Unknown routes get 404, and GetNonceResult serves only to carry the error.
                status = 404;
                result = new GetNonceResult { Error = (int)EmumLicenseError.NotFound, ErrorMessage = LicenseErrorHelper.GetInstance()[EmumLicenseError.NotFound].Description };
            }

            byte[] data = Encoding.UTF8.GetBytes(result.ToJson());
            // Status and content type are set before the body is written, because writing to the
            // output stream starts sending the headers.
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>
        /// True for Basic credentials of a client id and secret that getNonce issued; false for
        /// credentials that can't be read.
        /// </summary>
        private static bool Authorized(string authorization)
        {
            // The scheme check is case-sensitive, so "basic " is refused.
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                return false;
            }
            string[] pair;
            try
            {
                // Splits at the first colon only, so a secret that contains ':' stays whole.
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
            }
            catch (FormatException)
            {
                return false;
            }
            // The presented secret is hashed the same way as when it was issued and compared with
            // the stored hash.
            return pair.Length == 2 && ManagerApiAuthorizationService.Instance().Any(x => x.ApiId == pair[0] && x.PasswordHash == Hash(pair[1]));
        }

        /// <summary>
        /// The licence check request of a JSON body; null for a body that can't be read.
        /// </summary>
        private static LicenseCheckRequest ReadRequest(string body)
        {
            try
            {
                return body.FromJson<LicenseCheckRequest>();
            }
            catch (Exception ex)
            {
                TraceLog(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the SHA-256 of the UTF-8 text as base64; getNonce and sign-in both use it, so
        /// their values can be compared.
        /// </summary>
        private static string Hash(string secret)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(secret)));
            }
        }

        private static void TraceLog(string txt)
        {
            Trace.WriteLine("[ClientManageProcess]" + txt);
        }

        private class LicenseCheckRequest
        {
            public string ProductCode { get; set; }
        }
    }
}
