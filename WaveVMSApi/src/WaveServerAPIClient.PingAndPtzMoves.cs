/*
 * Sends HTTP GET requests to a server at UriScheme and HostAddress: a nonce fetch, a ping, and two
 * PTZ commands, continuous focus and continuous move. Each method builds its URL from a relative
 * command path and an optional query string. It parses the JSON body with Utility.FromJson into a
 * fresh result object and reports failures through Error and ErrorMessage instead of throwing. The
 * sync methods block on a ManualResetEvent until either the response callback or a thread-pool
 * timeout callback sets it. The async methods create and dispose their own HttpClient for each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WaveVMSApi

{
    public partial class WaveServerAPIClient : IDisposable // Main Class

    {

        /// <summary>
        /// Sync
        /// </summary>
        /// <returns></returns>
        public getNonceResult getNonce()
        {
            // One result instance per call; the response and timeout callbacks run on pool threads
            // and write into it, and it is returned only after allDone is set.
            getNonceResult result = new getNonceResult();

            string MethodName = "GET";
            string UriCommand = "api/getNonce";
            string UriParam = "";

            Uri u = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri c = new Uri(UriCommand + UriParam, UriKind.Relative);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(u, c)).ToString());
            request.Method = MethodName;
            // Sends the Windows identity of the running process, so the server can authenticate
            // this call without an Authorization header.
            request.Credentials = CredentialCache.DefaultCredentials;

            // HttpWebRequest.Timeout does not apply to BeginGetResponse, which is why the
            // registered wait below enforces its own deadline; ReadWriteTimeout still limits the
            // stream reads done in the callback.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            // Signalled once, by the response callback or by the timeout callback; the calling
            // thread waits on it below.
            ManualResetEvent allDone = new ManualResetEvent(false);

            // BeginGetResponse starts the request with the request itself as state, and its
            // AsyncWaitHandle is what the thread pool watches to decide between completion and
            // timeout.
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback(asyncResult =>
            {
                HttpWebRequest innerRequest = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    // EndGetResponse throws WebException for 4xx and 5xx replies, so only a
                    // success status reaches the JSON parse.
                    HttpWebResponse innerResponse = (HttpWebResponse)innerRequest.EndGetResponse(asyncResult);

                    using (var stream = innerResponse.GetResponseStream())
                    using (var sr = new StreamReader(stream))
                    {
                        string _WebResponse = sr.ReadToEnd();
                        result.Response = Utility.FromJson<getNonceResponse>(_WebResponse);
                    }
                    innerResponse.Close();
                }
                catch (WebException innerEx)
                {
                    // Catch 4xx and 5xx
                    if (innerEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        // Error first holds the WebExceptionStatus value and is then replaced by
                        // the HTTP status code, for example 404, whenever the exception carries a
                        // response.
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                        if (innerEx.Response != null)
                        {
                            var response = innerEx.Response as HttpWebResponse;
                            var statusCode = response.StatusCode;

                            result.Error = (int)response.StatusCode;
                            // Closing the error response releases its connection back to the pool.
                            innerEx.Response.Close();
                        }
                    }
                    else if (innerEx.Status != WebExceptionStatus.RequestCanceled)
                    {
                        // RequestCanceled is skipped because Abort from the timeout callback
                        // produces it, and the Timeout error already stored must not be
                        // overwritten.
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                    }
                }
                catch (Exception e)
                {
                    // Catches anything else, including a JSON parse failure in FromJson, as
                    // ErrorCaughtException.
                    result.Error = (int)WaveApiResultError.ErrorCaughtException;
                    result.ErrorMessage = e.Message;
                }

                // Set runs on every path through the callback, so the waiting caller is released
                // after success or any caught error.
                allDone.Set();
            }), request).AsyncWaitHandle, new WaitOrTimerCallback((state, timedOut) =>
            {
                // Runs once, since executeOnlyOnce is true, after twice ConnectionTimeout;
                // timedOut is false when the response handle was signalled first, and then nothing
                // is done here.
                if (timedOut)
                {
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    var innerRequest = state as HttpWebRequest;
                    if (innerRequest != null)
                        innerRequest.Abort();

                    allDone.Set();
                }
            }), request, ConnectionTimeout * 2, true);

            // Blocks the calling thread until one of the two callbacks sets the event.
            allDone.WaitOne();
            request = null;

            return result;
        }

        /// <summary>
        /// Async
        /// </summary>
        /// <returns></returns>
        public async Task<getNonceResult> getNonceAsync()
        {
            getNonceResult result = new getNonceResult();

            string UriCommand = "api/getNonce";
            string UriParam = "";

            Uri Uri_u = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri Uri_c = new Uri(UriCommand + UriParam, UriKind.Relative);
            UriBuilder Uri_Build = new UriBuilder(new Uri(Uri_u, Uri_c));

            // A new handler and client for each call; the handler sends the process's default
            // credentials in place of an Authorization header.
            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(handler);

            try
            {
                // Converts milliseconds to whole seconds by integer division, so 5000 gives 5
                // seconds and 1500 gives 1 second.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                // GetStringAsync throws HttpRequestException when the status is not a success,
                // which sends 4xx and 5xx replies to the first catch.
                string _WebResponse = await client.GetStringAsync(Uri_Build.ToString());

                result.Response = Utility.FromJson<getNonceResponse>(_WebResponse);
            }
            catch (HttpRequestException e)
            {
                // Starts from the exception's HResult; the loop below may replace it with a status
                // code found in the message text.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + e.InnerException.Message;
                }

                // Takes the first WaveApiResultError value from 200 to 505 whose number appears in
                // the message. Enum.GetValues lists values in ascending order, so the lowest match
                // wins. A message containing "404 (Not Found)" yields 404 if that value is
                // defined. If nothing matches, Error keeps the HResult.
                foreach (WaveApiResultError m in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200) && ((int)x <= 505)).ToList())
                {
                    string code_str = ((int)m).ToString();
                    // A plain substring test over the whole message, inner-exception text
                    // included.
                    if (result.ErrorMessage.Contains(code_str))
                    {
                        result.Error = (int)m;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports its own timeout as TaskCanceledException; this catch must
                // stay after HttpRequestException and before the general Exception catch.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }

            // Every exception is caught above, so disposal is reached on all paths, and disposing
            // the client also disposes the handler it was given.
            client.Dispose();

            return result;
        }




        /// <summary>
        /// Sync
        /// </summary>
        /// <returns></returns>
        public getPingResult getPing()
        {
            // Same blocking pattern as getNonce, and it also records the Server response header.
            getPingResult result = new getPingResult();

            string MethodName = "GET";
            string UriCommand = "api/ping";
            string UriParam = "";

            Uri u = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri c = new Uri(UriCommand + UriParam, UriKind.Relative);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(u, c)).ToString());
            request.Method = MethodName;
            request.Credentials = CredentialCache.DefaultCredentials;

            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            ManualResetEvent allDone = new ManualResetEvent(false);

            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback(asyncResult =>
            {
                HttpWebRequest innerRequest = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    HttpWebResponse innerResponse = (HttpWebResponse)innerRequest.EndGetResponse(asyncResult);

                    using (var stream = innerResponse.GetResponseStream())
                    {
                        // Read from the response headers before the body; the indexer yields null
                        // when the server sends no Server header.
                        result.Server = innerResponse.Headers["Server"];

                        using (var sr = new StreamReader(stream))
                        {
                            string _WebResponse = sr.ReadToEnd();
                            // JSON from the ping endpoint; a parse failure lands in the general
                            // catch as ErrorCaughtException.
                            result.Response = Utility.FromJson<getPingResponse>(_WebResponse);
                        }
                    }
                    innerResponse.Close();
                }
                catch (WebException innerEx)
                {
                    // Catch 4xx and 5xx
                    if (innerEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                        if (innerEx.Response != null)
                        {
                            var response = innerEx.Response as HttpWebResponse;
                            var statusCode = response.StatusCode;

                            result.Error = (int)response.StatusCode;
                            innerEx.Response.Close();
                        }
                    }
                    else if (innerEx.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions other than WebException, such as a failed parse, are reported
                    // under ErrorCaughtException.
                    result.Error = (int)WaveApiResultError.ErrorCaughtException;
                    result.ErrorMessage = e.Message;
                }

                allDone.Set();
            }), request).AsyncWaitHandle, new WaitOrTimerCallback((state, timedOut) =>
            {
                if (timedOut)
                {
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    var innerRequest = state as HttpWebRequest;
                    if (innerRequest != null)
                        innerRequest.Abort();

                    allDone.Set();
                }
            }), request, ConnectionTimeout * 2, true);

            allDone.WaitOne();
            request = null;

            return result;
        }

        /// <summary>
        /// Async
        /// </summary>
        /// <returns></returns>
        public async Task<getPingResult> getPingAsync()
        {
            getPingResult result = new getPingResult();

            string UriCommand = "api/ping";
            string UriParam = "";

            Uri Uri_u = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri Uri_c = new Uri(UriCommand + UriParam, UriKind.Relative);
            UriBuilder Uri_Build = new UriBuilder(new Uri(Uri_u, Uri_c));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(handler);

            try
            {
                // Whole seconds from milliseconds, truncated; 2500 gives 2 seconds.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                HttpResponseMessage response = await client.GetAsync(Uri_Build.ToString());
                // Turns a non-success status into HttpRequestException so the status-code mapping
                // below applies, just as with GetStringAsync in getNonceAsync.
                response.EnsureSuccessStatusCode();

                var header_Server = response.Headers.Server;
                // Headers.Server is a typed collection; ToString joins its product tokens back
                // into one header string.
                if (header_Server != null)
                {
                    result.Server = header_Server.ToString();
                }

                // GetAsync buffers the whole body by default, so this .Result is reading content
                // that has already arrived.
                string _WebResponse = response.Content.ReadAsStringAsync().Result;

                result.Response = Utility.FromJson<getPingResponse>(_WebResponse);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + e.InnerException.Message;
                }

                // Same code-in-message lookup as in getNonceAsync: the first enum value from 200
                // to 505 found in the text replaces the HResult.
                foreach (WaveApiResultError m in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200) && ((int)x <= 505)).ToList())
                {
                    string code_str = ((int)m).ToString();
                    if (result.ErrorMessage.Contains(code_str))
                    {
                        result.Error = (int)m;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                // Unlike the other methods, this stores the full ToString, with type, stack trace
                // and inner exceptions, rather than only Message.
                result.ErrorMessage = e.ToString();
            }

            client.Dispose();

            return result;
        }






        /// <summary>
        /// Asks the server to run ContinuousFocusPtzCommand on one camera, passing the focus speed;
        /// it blocks the same way as getNonce, but also sends an Authorization header and returns
        /// any error reported in the JSON body.
        /// </summary>
        public WaveResult ContinuousFocusPtz(string cameraId, double speed)
        {
            WaveResult result = new WaveResult();

            string MethodName = "GET";
            string UriCommand = "api/ptz";
            string UriParam = "";

            // Query parameters in insertion order; the values are joined as they are, without URL
            // encoding.
            Dictionary<string, string> Params = new Dictionary<string, string>();
            Params.Add("cameraId", cameraId);
            Params.Add("command", "ContinuousFocusPtzCommand");
            // The invariant culture always uses a dot, and no precision is dropped.
            Params.Add("speed", speed.ToString(CultureInfo.InvariantCulture));

            // Always true here, since three parameters are added just above.
            if (Params.Count() > 0)
            {
                // For cameraId "cam1" and speed 0.5 this gives
                // "?cameraId=cam1&command=ContinuousFocusPtzCommand&speed=0.5", appended to
                // "api/ptz".
                UriParam = UriParam + "?" + String.Join("&", Params.Select(x => x.Key + "=" + x.Value));
            }

            Uri u = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri c = new Uri(UriCommand + UriParam, UriKind.Relative);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(u, c)).ToString());
            request.Method = MethodName;
            request.Credentials = CredentialCache.DefaultCredentials;

            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header value is the scheme and parameter joined by one space, both from the
            // client's own GetAuthScheme and GetAuthorizationParam; these are sent along with the
            // default credentials.
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            // Lets the server compress the reply with gzip or deflate; the stream read below is
            // already decompressed.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            ManualResetEvent allDone = new ManualResetEvent(false);

            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback(asyncResult =>
            {
                HttpWebRequest innerRequest = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    HttpWebResponse innerResponse = (HttpWebResponse)innerRequest.EndGetResponse(asyncResult);

                    using (var stream = innerResponse.GetResponseStream())
                    {
                        result.Server = innerResponse.Headers["Server"];

                        using (var sr = new StreamReader(stream))
                        {
                            string _WebResponse = sr.ReadToEnd();
                            result.Response = Utility.FromJson<WaveResponse>(_WebResponse);
                            // The server can answer with a success status yet report failure in
                            // the JSON, so its error and errorString become the call's own Error
                            // and ErrorMessage.
                            result.Error = result.Response.error;
                            result.ErrorMessage = result.Response.errorString;
                        }
                    }
                    innerResponse.Close();
                }
                catch (WebException innerEx)
                {
                    // Catch 4xx and 5xx
                    if (innerEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        // Same HTTP error mapping as getNonce: the status code replaces the
                        // WebExceptionStatus value when a response is attached.
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                        if (innerEx.Response != null)
                        {
                            var response = innerEx.Response as HttpWebResponse;
                            var statusCode = response.StatusCode;

                            result.Error = (int)response.StatusCode;
                            innerEx.Response.Close();
                        }
                    }
                    else if (innerEx.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                    }
                }
                catch (Exception e)
                {
                    // Any other failure, including a body that parses without the expected fields,
                    // is reported as ErrorCaughtException.
                    result.Error = (int)WaveApiResultError.ErrorCaughtException;
                    result.ErrorMessage = e.Message;
                }

                allDone.Set();
            }), request).AsyncWaitHandle, new WaitOrTimerCallback((state, timedOut) =>
            {
                if (timedOut)
                {
                    // The deadline is twice ConnectionTimeout; on expiry Error becomes Timeout and
                    // the request is aborted.
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    var innerRequest = state as HttpWebRequest;
                    if (innerRequest != null)
                        innerRequest.Abort();

                    allDone.Set();
                }
            }), request, ConnectionTimeout * 2, true);

            allDone.WaitOne();
            request = null;

            return result;
        }

        /// <summary>
        /// The HttpClient form of ContinuousFocusPtz: the same query and auth values, a fresh
        /// client per call, and the same code-in-message mapping for HTTP errors as getNonceAsync.
        /// </summary>
        public async Task<WaveResult> ContinuousFocusPtzAsync(string cameraId, double speed)
        {
            WaveResult result = new WaveResult();

            string UriCommand = "api/ptz";
            string UriParam = "";

            Dictionary<string, string> Params = new Dictionary<string, string>();
            Params.Add("cameraId", cameraId);
            Params.Add("command", "ContinuousFocusPtzCommand");
            Params.Add("speed", speed.ToString(CultureInfo.InvariantCulture));

            if (Params.Count() > 0)
            {
                UriParam = UriParam + "?" + String.Join("&", Params.Select(x => x.Key + "=" + x.Value));
            }

            Uri Uri_u = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri Uri_c = new Uri(UriCommand + UriParam, UriKind.Relative);
            UriBuilder Uri_Build = new UriBuilder(new Uri(Uri_u, Uri_c));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // Set on this call's own client, so the credentials do not outlive the request.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());

                // Whole seconds from milliseconds by integer division, as in the other async
                // methods.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                HttpResponseMessage response = await client.GetAsync(Uri_Build.ToString());
                // Non-success statuses become HttpRequestException here, before any body is read.
                response.EnsureSuccessStatusCode();

                var header_Server = response.Headers.Server;
                if (header_Server != null)
                {
                    result.Server = header_Server.ToString();
                }

                string _WebResponse = response.Content.ReadAsStringAsync().Result;

                result.Response = Utility.FromJson<WaveResponse>(_WebResponse);
                // Error and ErrorMessage come from the body, so a reply with success status can
                // still carry a server-side error code.
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + e.InnerException.Message;
                }

                // Looks for the first enum value from 200 to 505 that appears in the combined
                // message; if none is found, Error stays as the HResult.
                foreach (WaveApiResultError m in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200) && ((int)x <= 505)).ToList())
                {
                    string code_str = ((int)m).ToString();
                    if (result.ErrorMessage.Contains(code_str))
                    {
                        result.Error = (int)m;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // The HttpClient timeout arrives as TaskCanceledException and is reported as
                // Timeout.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }

            // Reached after success and after every caught exception; disposing the client also
            // disposes its handler.
            client.Dispose();

            return result;
        }

        /// <summary>
        /// Sends ContinuousMovePtzCommand with pan, tilt and zoom speeds in the invariant
        /// culture. The timeout, auth and error mapping are the same as ContinuousFocusPtz.
        /// </summary>
        public WaveResult ContinuousMovePtz(string cameraId, double xSpeed, double ySpeed, double zSpeed)
        {
            WaveResult result = new WaveResult();

            string MethodName = "GET";
            string UriCommand = "api/ptz";
            string UriParam = "";

            Dictionary<string, string> Params = new Dictionary<string, string>();
            Params.Add("cameraId", cameraId);
            Params.Add("command", "ContinuousMovePtzCommand");
            // Each speed is sent in full precision, so 0.04 stays a slow move.
            Params.Add("xSpeed", xSpeed.ToString(CultureInfo.InvariantCulture));
            Params.Add("ySpeed", ySpeed.ToString(CultureInfo.InvariantCulture));
            Params.Add("zSpeed", zSpeed.ToString(CultureInfo.InvariantCulture));

            if (Params.Count() > 0)
            {
                // For cameraId "cam1" with speeds 0.5, -0.25 and 0, the query is
                // "?cameraId=cam1&command=ContinuousMovePtzCommand&xSpeed=0.5&ySpeed=-0.25&zSpeed=0";
                // the minus sign is sent as it is.
                UriParam = UriParam + "?" + String.Join("&", Params.Select(x => x.Key + "=" + x.Value));
            }

            Uri u = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri c = new Uri(UriCommand + UriParam, UriKind.Relative);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(u, c)).ToString());
            request.Method = MethodName;
            request.Credentials = CredentialCache.DefaultCredentials;

            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // Built the same way as in ContinuousFocusPtz: the scheme, one space, then the
            // parameter.
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            ManualResetEvent allDone = new ManualResetEvent(false);

            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback(asyncResult =>
            {
                HttpWebRequest innerRequest = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    HttpWebResponse innerResponse = (HttpWebResponse)innerRequest.EndGetResponse(asyncResult);

                    using (var stream = innerResponse.GetResponseStream())
                    {
                        result.Server = innerResponse.Headers["Server"];

                        using (var sr = new StreamReader(stream))
                        {
                            string _WebResponse = sr.ReadToEnd();
                            result.Response = Utility.FromJson<WaveResponse>(_WebResponse);
                            // A reply with success status whose JSON carries an error code is
                            // reported through Error, not treated as success.
                            result.Error = result.Response.error;
                            result.ErrorMessage = result.Response.errorString;
                        }
                    }
                    innerResponse.Close();
                }
                catch (WebException innerEx)
                {
                    // Catch 4xx and 5xx
                    if (innerEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                        if (innerEx.Response != null)
                        {
                            var response = innerEx.Response as HttpWebResponse;
                            var statusCode = response.StatusCode;

                            // The HTTP status code, such as 401 or 500, replaces the
                            // WebExceptionStatus value whenever a response is attached.
                            result.Error = (int)response.StatusCode;
                            innerEx.Response.Close();
                        }
                    }
                    else if (innerEx.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)innerEx.Status;
                        result.ErrorMessage = innerEx.Message;
                    }
                }
                catch (Exception e)
                {
                    result.Error = (int)WaveApiResultError.ErrorCaughtException;
                    result.ErrorMessage = e.Message;
                }

                allDone.Set();
            }), request).AsyncWaitHandle, new WaitOrTimerCallback((state, timedOut) =>
            {
                if (timedOut)
                {
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    var innerRequest = state as HttpWebRequest;
                    if (innerRequest != null)
                        innerRequest.Abort();

                    allDone.Set();
                }
            }), request, ConnectionTimeout * 2, true);

            // Returns only after the response callback or the timeout callback has run and set the
            // event.
            allDone.WaitOne();
            request = null;

            return result;
        }



    }

}
