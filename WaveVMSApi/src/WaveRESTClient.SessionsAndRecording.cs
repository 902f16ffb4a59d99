/*
 * Sends login and device-update requests to a Wave REST server as part of WaveRESTClient. A
 * session is created by POSTing Username, Password and setCookie as JSON to the login/sessions
 * path, in three ways: a blocking HttpWebRequest chain of Begin/End callbacks joined by a
 * ManualResetEvent, a blocking HttpClient call, and an awaitable HttpClient call. Device changes
 * are PATCHed to the devices/{id} path with a hand-built JSON body and an Authorization header.
 * CameraRecordingEnable and its async twin use that PATCH to switch a camera's recording schedule
 * on or off. Failures inside the request are recorded in Error and ErrorMessage on the returned
 * result rather than thrown, with timeouts mapped to WaveApiResultError.Timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace WaveVMSApi
{
    public partial class WaveRESTClient : IDisposable
    {
        #region postCreateSession

        /// <summary>
        /// Wave REST Call - Create Session
        /// </summary>
        /// <param name="setCookie">Used to send the value of the session token as a cookie in addition to returning it in the Json response</param>
        /// <returns>{CreateSessionResult}</returns>
        public CreateSessionResult postCreateSession(bool setCookie)
        {
            // Shared between this thread and the thread-pool callbacks below. The callbacks write
            // Server, Response, Error and ErrorMessage into it, and the caller reads it only after
            // allDone is signalled.
            CreateSessionResult _CreateSessionResult = new CreateSessionResult();
            var method = "POST";
            // Path for the session endpoint; it is combined later with the scheme and host to form
            // the absolute URL.
            var strCommand = MakeUriPath("login", "sessions"); ;
            var strParameters = "";

            // Empty as written, so the query-string step below is skipped and strParameters stays
            // empty.
            var parameters = new Dictionary<string, string>
            {
            };

            if (parameters.Count() > 0)
            {
                // Keys and values are joined as given, without escaping; a map of a=1 and b=2
                // would give "?a=1&b=2".
                strParameters = strParameters + "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // build the request body
            var paramObj = new CreateSessionRequestDto()
            {
                username = Username,
                password = Password,
                setCookie = setCookie
            };
            // The JSON text is captured by the request-stream callback and written there as UTF-8.
            string reqBody = Utility.ToJson(paramObj);

            // create the url
            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri relUri = new Uri(strCommand + strParameters, UriKind.Relative);
            var combinedURL = new Uri(baseUri, relUri);

            var uriBuilder = new UriBuilder(combinedURL);

            // create the web request
            var webRequest = (HttpWebRequest)WebRequest.Create(uriBuilder.ToString());

            // prepare the web request
            webRequest.Method = method;
            // Accepts the server certificate only when the platform reports no SSL policy errors.
            webRequest.ServerCertificateValidationCallback += (requestMessage, certificate, chain, sslErrors) => sslErrors == SslPolicyErrors.None;

            // The same millisecond value bounds the whole request, the 100-Continue wait and each
            // stream read or write.
            webRequest.Timeout = _ConnectionTimeout;
            webRequest.ContinueTimeout = _ConnectionTimeout;
            webRequest.ReadWriteTimeout = _ConnectionTimeout;
            webRequest.ContentType = "application/json";
            webRequest.KeepAlive = true;

            // To synchronize BeginGetRequestStream to ensure End is called before Close
            ManualResetEvent allDone = new ManualResetEvent(false);

            // prepare asynchronous write to stream and BeginGetResponse
            ThreadPool.RegisterWaitForSingleObject(webRequest.BeginGetRequestStream(new AsyncCallback(asyncResult1 =>
            {
                // send the write request to complete asynchronously
                HttpWebRequest request = (HttpWebRequest)asyncResult1.AsyncState;
                // This callback runs on a thread-pool thread once the request stream is ready. Any
                // failure here is caught so that allDone is still set and the waiting caller is
                // released.
                try
                {
                    // write the request body to the stream
                    Stream postStream = request.EndGetRequestStream(asyncResult1);
                    // The body is encoded once and written in a single call. Closing the stream
                    // finishes the upload before BeginGetResponse is started.
                    byte[] byteArray = Encoding.UTF8.GetBytes(reqBody);
                    postStream.Write(byteArray, 0, byteArray.Length);
                    postStream.Close();

                    // prepare asynchronous read response
                    ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback(asyncResult2 =>
                    {
                        // The request object travels as AsyncState, so this nested callback can
                        // finish the same request.
                        HttpWebRequest request2 = (HttpWebRequest)asyncResult2.AsyncState;
                        // Each branch of this try and its catches ends at allDone.Set below, which
                        // releases the waiting caller.
                        try
                        {
                            // read the response
                            HttpWebResponse response = (HttpWebResponse)request2.EndGetResponse(asyncResult2);
                            // The stream and the reader sit in using blocks, so they are disposed
                            // even if JSON parsing throws.
                            using (Stream streamResponse = response.GetResponseStream())
                            {
                                // parse the headers
                                _CreateSessionResult.Server = response.Headers["Server"];

                                // parse the json string
                                using (StreamReader streamRead = new StreamReader(streamResponse))
                                {
                                    string readToEnd = streamRead.ReadToEnd();
                                    // Deserializes the whole body into UserSessionDto. An
                                    // exception from parsing lands in the general catch below as
                                    // GenericFailure.
                                    _CreateSessionResult.Response = Utility.FromJson<UserSessionDto>(readToEnd);
                                }
                            }

                            response.Close();
                        }
                        catch (WebException ex)
                        {
                            // ProtocolError means the server answered with an error status. When a
                            // response object is present, its HTTP status code replaces the
                            // WebExceptionStatus value, so a 401 reply stores 401.
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                _CreateSessionResult.Error = (int)ex.Status;
                                _CreateSessionResult.ErrorMessage = ex.Message;

                                if (ex.Response != null)
                                {
                                    var exResponse = (ex.Response as HttpWebResponse);
                                    _CreateSessionResult.Error = (int)exResponse.StatusCode;
                                    _CreateSessionResult.ErrorMessage = ex.Message;
                                    // Closing the error response releases its connection.
                                    ex.Response.Close();
                                }
                            }
                            else if (ex.Status != WebExceptionStatus.RequestCanceled)
                            {
                                // Reached for statuses other than ProtocolError and
                                // RequestCanceled, such as a failed name lookup, and stores the
                                // numeric WebExceptionStatus. RequestCanceled is skipped because
                                // Abort in the timeout callback produces it, so the Timeout code
                                // set there is kept.
                                _CreateSessionResult.Error = (int)ex.Status;
                                _CreateSessionResult.ErrorMessage = ex.Message;
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any non-web failure, such as a parse error, is reported as
                            // GenericFailure with the exception message.
                            _CreateSessionResult.Error = (int)WaveApiResultError.GenericFailure;
                            _CreateSessionResult.ErrorMessage = ex.Message;
                        }
                        // Signals completion whichever branch ran above.
                        allDone.Set();
                    }), 
                    request).AsyncWaitHandle, 
                    new WaitOrTimerCallback((state, timedOut) =>
                    {
                        // If the callback method executes because the WaitHandle is signaled, 
                        // timedOut will be false.
                        if (timedOut)
                        {
                            // Acts only when the response did not arrive within ConnectionTimeout.
                            // The registration is one-shot, and on normal completion timedOut is
                            // false, so this callback does nothing.
                            _CreateSessionResult.Error = (int)WaveApiResultError.Timeout;
                            _CreateSessionResult.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                            // check if state is not null
                            HttpWebRequest wr = state as HttpWebRequest;
                            // Aborting makes the pending EndGetResponse throw with
                            // RequestCanceled, which the handler above ignores, so this Timeout
                            // result stands.
                            if (wr != null)
                            {
                                // Abort the request.
                                wr.Abort();
                            }

                            // Releases the caller without waiting for the aborted callback to
                            // finish.
                            allDone.Set();
                        }
                    }), 
                    request, 
                    ConnectionTimeout, 
                    true);
                }
                catch (Exception ex)
                {
                    // Covers failures while getting or writing the request stream, including
                    // connection errors raised by EndGetRequestStream, all reported as
                    // GenericFailure.
                    _CreateSessionResult.Error = (int)WaveApiResultError.GenericFailure;
                    _CreateSessionResult.ErrorMessage = ex.Message;
                    allDone.Set();
                }
            }),
            webRequest).AsyncWaitHandle,
            new WaitOrTimerCallback((state, timedOut) =>
            {
                // If the callback method executes because the WaitHandle is signaled, 
                // timedOut will be false.
                if (timedOut)
                {
                    // Same timeout handling as the response stage, but for the wait on the request
                    // stream. It records Timeout, aborts webRequest and releases the caller.
                    _CreateSessionResult.Error = (int)WaveApiResultError.Timeout;
                    _CreateSessionResult.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    // check if state is not null
                    HttpWebRequest wr = state as HttpWebRequest;
                    if (wr != null)
                    {
                        // Abort the request.
                        wr.Abort();
                    }

                    allDone.Set();
                }
            }), 
            webRequest, 
            ConnectionTimeout, 
            true);

            // wait for asynchronous method to complete
            allDone.WaitOne();

            webRequest = null;

            // Returned after allDone is signalled, holding whatever the callbacks recorded.
            return _CreateSessionResult;
        }

        /// <summary>
        /// Wave REST Call - Create Session - HttpClient
        /// </summary>
        /// <param name="setCookie">Used to send the value of the session token as a cookie in addition to returning it in the Json response</param>
        /// <returns>{CreateSessionResult}</returns>
        public CreateSessionResult postCreateSessionClient(bool setCookie)
        {
            // set up the return object
            CreateSessionResult wResult = new CreateSessionResult();

            // Same endpoint, body and URL construction as postCreateSession. The empty parameter
            // map again leaves the query string empty.
            var strCommand = MakeUriPath("login", "sessions"); ;
            var strParameters = "";

            var parameters = new Dictionary<string, string>
            {
            };

            if (parameters.Count() > 0)
            {
                strParameters = strParameters + "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // build the request body
            var paramObj = new CreateSessionRequestDto()
            {
                username = Username,
                password = Password,
                setCookie = setCookie
            };
            var strbody = Utility.ToJson(paramObj);

            // create the url
            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relUri = new Uri(strCommand + strParameters, UriKind.Relative);
            var combinedURL = new Uri(baseUri, relUri);

            var uriBuilder = new UriBuilder(combinedURL);

            // Unlike the HttpWebRequest login, this handler sends the default credentials of the
            // current security context. It keeps the same no-errors certificate rule.
            var httpClientHandler = new HttpClientHandler
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) => sslErrors == SslPolicyErrors.None
            };

            // The client owns the handler. Disposing the client after the try/catch also disposes
            // the handler.
            var client = new HttpClient(httpClientHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // Converts milliseconds to whole seconds by integer division: 30000 gives 30 s and
                // 1500 gives 1 s. Any value under 1000 gives zero, which HttpClient.Timeout
                // rejects with ArgumentOutOfRangeException; that exception is caught below as
                // GenericFailure.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                var content = new StringContent(strbody, Encoding.UTF8, "application/json");
                // Blocks on the POST. EnsureSuccessStatusCode turns any non-2xx reply into an
                // HttpRequestException, so only successful replies reach the parsing below.
                var response = client.PostAsync(uriBuilder.ToString(), content).GetAwaiter().GetResult().EnsureSuccessStatusCode();

                // parse the response headers
                var Server = response.Headers.Server;
                // The Server header may be absent, in which case wResult.Server is left unset.
                if (Server != null) wResult.Server = Server.ToString();

                // .Result also blocks. A failure here arrives wrapped in AggregateException and is
                // handled by the general catch.
                var strresponse = response.Content.ReadAsStringAsync().Result;

                wResult.Response = Utility.FromJson<UserSessionDto>(strresponse);
            }
            catch (HttpRequestException exc)
            {
                // HResult is a provisional code, replaced below when the message names a known
                // HTTP status.
                wResult.Error = exc.HResult;
                wResult.ErrorMessage = exc.Message;

                if ((exc as HttpRequestException).InnerException != null)
                {
                    // The inner exception's message is appended on a new line so lower-level
                    // detail is kept.
                    wResult.ErrorMessage = wResult.ErrorMessage + System.Environment.NewLine + exc.InnerException.Message;
                }

                // Enum.GetValues lists members in ascending numeric order. The first member from
                // 200 to 505 whose number appears anywhere in the message wins; for example, a
                // message containing "404 (Not Found)" sets Error to 404 when WaveApiResultError
                // defines 404.
                foreach (var item in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList())
                {
                    var strerrnum = ((int)item).ToString();
                    if (wResult.ErrorMessage.Contains(strerrnum))
                    {
                        wResult.Error = (int)item;
                        break;
                    }
                }

            }
            catch (TaskCanceledException exc)
            {
                // HttpClient reports its own timeout as TaskCanceledException, which is mapped
                // here to the standard Timeout code and message.
                wResult.Error = (int)WaveApiResultError.Timeout;
                wResult.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];

            }
            catch (Exception exc)
            {
                // Anything else becomes GenericFailure. Up to two levels of inner messages are
                // appended, which keeps the detail of an AggregateException thrown by .Result.
                wResult.Error = (int)WaveApiResultError.GenericFailure;
                wResult.ErrorMessage = exc.Message;
                if (exc.InnerException != null)
                {
                    wResult.ErrorMessage = wResult.ErrorMessage + System.Environment.NewLine + exc.InnerException.Message;
                }
                if (exc.InnerException?.InnerException != null)
                {
                    wResult.ErrorMessage = wResult.ErrorMessage + System.Environment.NewLine + exc.InnerException.InnerException.Message;
                }

                // Same status-number scan as above, so a wrapped HTTP failure can still yield a
                // specific code.
                foreach (var item in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList())
                {
                    var strerrnum = ((int)item).ToString();
                    if (wResult.ErrorMessage.Contains(strerrnum))
                    {
                        wResult.Error = (int)item;
                        break;
                    }
                }

            }

            // Reached on success and after each caught failure, since every exception inside the
            // try is handled above.
            client.Dispose();
            client = null;

            return wResult;

        }

        /// <summary>
        /// Awaitable twin of postCreateSessionClient. It uses the same URL, body, handler, timeout
        /// conversion and status scan, but awaits instead of blocking.
        /// </summary>
        public async Task<CreateSessionResult> postCreateSessionAsync(bool setCookie)
        {
            // set up the return object
            CreateSessionResult wResult = new CreateSessionResult();

            var strCommand = MakeUriPath("login", "sessions"); ;
            var strParameters = "";

            var parameters = new Dictionary<string, string>
            {
            };

            if (parameters.Count() > 0)
            {
                strParameters = strParameters + "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // build the request body
            var paramObj = new CreateSessionRequestDto()
            {
                username = Username,
                password = Password,
                setCookie = setCookie
            };
            var strbody = Utility.ToJson(paramObj);

            // create the url
            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relUri = new Uri(strCommand + strParameters, UriKind.Relative);
            var combinedURL = new Uri(baseUri, relUri);

            var uriBuilder = new UriBuilder(combinedURL);

            var httpClientHandler = new HttpClientHandler
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) => sslErrors == SslPolicyErrors.None
            };

            var client = new HttpClient(httpClientHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                var content = new StringContent(strbody, Encoding.UTF8, "application/json");
                // Awaiting unwraps the task, so failures arrive as their own exception types
                // rather than as AggregateException.
                var response = (await client.PostAsync(uriBuilder.ToString(), content)).EnsureSuccessStatusCode();

                var Server = response.Headers.Server;
                if (Server != null) wResult.Server = Server.ToString();

                var strresponse = await response.Content.ReadAsStringAsync();

                wResult.Response = Utility.FromJson<UserSessionDto>(strresponse);
            }
            catch (HttpRequestException exc)
            {
                wResult.Error = exc.HResult;
                wResult.ErrorMessage = exc.Message;

                if ((exc as HttpRequestException).InnerException != null)
                {
                    wResult.ErrorMessage = wResult.ErrorMessage + System.Environment.NewLine + exc.InnerException.Message;
                }

                // Same provisional HResult and ascending status-number scan as the blocking
                // version.
                foreach (var item in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200 && (int)x <= 505)).ToList())
                {
                    var strerrnum = ((int)item).ToString();
                    if (wResult.ErrorMessage.Contains(strerrnum))
                    {
                        wResult.Error = (int)item;
                        break;
                    }
                }
            }
            catch (TaskCanceledException exc)
            {
                // Timeout from HttpClient surfaces as TaskCanceledException and gets the standard
                // Timeout code.
                wResult.Error = (int)WaveApiResultError.Timeout;
                wResult.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];

            }
            catch (Exception exc)
            {
                // Unlike the blocking version, only the top-level message is kept here, with no
                // inner messages and no status scan.
                wResult.Error = (int)WaveApiResultError.GenericFailure;
                wResult.ErrorMessage = exc.Message;
            }

            client.Dispose();
            return wResult;

        }


        #endregion postCreateSession

        #region patchDeviceRecord

        //Camera. Record start and stop
        public WaveResult CameraRecordingEnable(string deviceId, bool enable)
        {
            WaveResult wResult = new WaveResult();

            // Only schedule is set, and patchDeviceRecord inserts schedule without quotes. So
            // enable=true sends the body {"schedule":{"isEnabled": true }} and no other device
            // field.
            var record0 = new DeviceRecordData()
            {
                schedule = "{\"isEnabled\": " + (enable ? "true" : "false") + " }",
            };
            var record1 = patchDeviceRecord(deviceId, record0);

            // Passes the DeviceRecordResult to WaveResultUtility.CopyTo to fill the plain
            // WaveResult returned to the caller.
            WaveResultUtility.CopyTo(record1, wResult);

            return wResult;
        }

        public async Task<WaveResult> CameraRecordingEnableAsync(string deviceId, bool enable)
        {
            // set up the return object
            WaveResult wResult = new WaveResult();

            var record0 = new DeviceRecordData()
            {
                schedule = "{\"isEnabled\": " + (enable ? "true" : "false") + " }",
            };
            // Awaits patchDeviceRecordAsync with the same schedule-only payload as the blocking
            // version.
            var record1 = await patchDeviceRecordAsync(deviceId, record0);

            WaveResultUtility.CopyTo(record1, wResult);

            return wResult;
        }

        /// <summary>
        /// Wave REST Call - PATCH - /devices/{id}
        /// </summary>
        /// <param name="deviceId">Unique object identifier of device</param>
        /// <param name="reqData">{DeviceRecordData} object containing modified data</param>
        /// <returns>{DeviceRecordResult}</returns>
        public DeviceRecordResult patchDeviceRecord(string deviceId, DeviceRecordData reqData)
        {
            // Filled by the thread-pool callbacks and returned after allDone is signalled, as in
            // postCreateSession.
            DeviceRecordResult _PatchDeviceRecord = new DeviceRecordResult();
            var method = "PATCH";
            // deviceId becomes the last path segment. The URL is then built the same way as in the
            // session call.
            var strCommand = MakeUriPath("devices", deviceId);
            var strParameters = "";

            var parameters = new Dictionary<string, string>
            {
            };

            if (parameters.Count() > 0)
            {
                strParameters = strParameters + "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // build the request body
            var paramObj = new Dictionary<string, string>();

            // Fields that are null, empty or whitespace are left out, so only supplied fields are
            // patched. Text fields are wrapped in double quotes without escaping, so a value
            // holding a quote or backslash would break the JSON.
            if (!String.IsNullOrWhiteSpace(reqData.physicalId)) { paramObj.Add("physicalId", "\"" + reqData.physicalId + "\""); }
            if (!String.IsNullOrWhiteSpace(reqData.url)) { paramObj.Add("url", "\"" + reqData.url + "\""); }
            if (!String.IsNullOrWhiteSpace(reqData.typeId)) { paramObj.Add("typeId", "\"" + reqData.typeId + "\""); }
            if (!String.IsNullOrWhiteSpace(reqData.name)) { paramObj.Add("name", "\"" + reqData.name + "\""); }
            if (!String.IsNullOrWhiteSpace(reqData.mac)) { paramObj.Add("mac", "\"" + reqData.mac + "\""); }
            if (!String.IsNullOrWhiteSpace(reqData.serverId)) { paramObj.Add("serverId", "\"" + reqData.serverId + "\""); }
            // isManuallyAdded is sent as a quoted string, not as a JSON boolean.
            if (!String.IsNullOrWhiteSpace(reqData.isManuallyAdded)) { paramObj.Add("isManuallyAdded", "\"" + reqData.isManuallyAdded + "\""); }
            // group, credentials, parameters, options, schedule and motion are inserted verbatim.
            // Callers must pass ready-made JSON such as an object, array, number or true/false.
            if (!String.IsNullOrWhiteSpace(reqData.group)) { paramObj.Add("group", reqData.group); }
            if (!String.IsNullOrWhiteSpace(reqData.credentials)) { paramObj.Add("credentials", reqData.credentials); }
            if (!String.IsNullOrWhiteSpace(reqData.parameters)) { paramObj.Add("parameters", reqData.parameters); }
            if (!String.IsNullOrWhiteSpace(reqData.logicalId)) { paramObj.Add("logicalId", "\"" + reqData.logicalId + "\""); }
            if (!String.IsNullOrWhiteSpace(reqData.options)) { paramObj.Add("options", reqData.options); }
            if (!String.IsNullOrWhiteSpace(reqData.schedule)) { paramObj.Add("schedule", reqData.schedule); }
            if (!String.IsNullOrWhiteSpace(reqData.motion)) { paramObj.Add("motion", reqData.motion); }
            if (!String.IsNullOrWhiteSpace(reqData.status)) { paramObj.Add("status", "\"" + reqData.status + "\""); }
            // isLicenseUsed is also unquoted, so it must already be a JSON literal such as true.
            if (!String.IsNullOrWhiteSpace(reqData.isLicenseUsed)) { paramObj.Add("isLicenseUsed", reqData.isLicenseUsed); }
            if (!String.IsNullOrWhiteSpace(reqData.backupQuality)) { paramObj.Add("backupQuality", "\"" + reqData.backupQuality + "\""); }

            string reqBody = "";
            // With no fields set, the body stays empty and a PATCH with no content is still sent.
            if (paramObj.Count() > 0)
            {
                // Each entry becomes "key":value. For example, name=Cam and schedule={"isEnabled":
                // false } yield a body such as {"name":"Cam","schedule":{"isEnabled": false }}.
                reqBody = reqBody + "{" + String.Join(",", paramObj.Select(x => "\"" + x.Key + "\":" + x.Value)) + "}";
            }

            // create the url
            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri relUri = new Uri(strCommand + strParameters, UriKind.Relative);
            var combinedURL = new Uri(baseUri, relUri);

            var uriBuilder = new UriBuilder(combinedURL);

            // create the web request
            var webRequest = (HttpWebRequest)WebRequest.Create(uriBuilder.ToString());

            // prepare the web request
            webRequest.Method = method;
            // Unlike the HttpWebRequest login, this request carries default credentials and an
            // explicit user agent.
            webRequest.Credentials = CredentialCache.DefaultCredentials;
            webRequest.ServerCertificateValidationCallback += (requestMessage, certificate, chain, sslErrors) => sslErrors == SslPolicyErrors.None;

            webRequest.Timeout = _ConnectionTimeout;
            webRequest.ContinueTimeout = _ConnectionTimeout;
            webRequest.ReadWriteTimeout = _ConnectionTimeout;
            webRequest.ContentType = "application/json";
            webRequest.KeepAlive = true;
            webRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";

            // The Authorization value is built on each call from GetAuthScheme and
            // GetAuthorizationParam, so it reflects whatever those return at this moment.
            webRequest.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            // To synchronize BeginGetRequestStream to ensure End is called before Close
            ManualResetEvent allDone = new ManualResetEvent(false);

            // prepare asynchronous write to stream and BeginGetResponse
            ThreadPool.RegisterWaitForSingleObject(webRequest.BeginGetRequestStream(new AsyncCallback(asyncResult1 =>
            {
                // send the write request to complete asynchronously
                HttpWebRequest request = (HttpWebRequest)asyncResult1.AsyncState;
                // Same two-stage chain as postCreateSession: write the body, then wait for the
                // response, with each stage guarded by its own ConnectionTimeout wait.
                try
                {
                    // write the request body to the stream
                    Stream postStream = request.EndGetRequestStream(asyncResult1);
                    byte[] byteArray = Encoding.UTF8.GetBytes(reqBody);
                    postStream.Write(byteArray, 0, byteArray.Length);
                    // Closing the request stream ends the upload; an empty reqBody writes zero
                    // bytes.
                    postStream.Close();

                    // prepare asynchronous read response
                    ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback(asyncResult2 =>
            {
                        HttpWebRequest request2 = (HttpWebRequest)asyncResult2.AsyncState;
                        try
                        {
                            // read the response
                            HttpWebResponse response = (HttpWebResponse)request2.EndGetResponse(asyncResult2);
                            using (Stream streamResponse = response.GetResponseStream())
                            {
                                // parse the headers
                                _PatchDeviceRecord.Server = response.Headers["Server"];

                                // parse the json string
                                using (StreamReader streamRead = new StreamReader(streamResponse))
                                {
                                    string readToEnd = streamRead.ReadToEnd();
                                // The reply is deserialized into DeviceRecordResponseData. An
                                // exception from parsing is caught below as GenericFailure.
                                _PatchDeviceRecord.Response = Utility.FromJson<DeviceRecordResponseData>(readToEnd);
                        }
                    }

                    response.Close();
                }
                        catch (WebException ex)
                        {
                            // As in the session call, a server error status replaces the
                            // WebExceptionStatus code. RequestCanceled, which a timeout abort
                            // produces, is ignored so the Timeout code stays.
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                _PatchDeviceRecord.Error = (int)ex.Status;
                                _PatchDeviceRecord.ErrorMessage = ex.Message;

                                if (ex.Response != null)
                                {
                                    var exResponse = (ex.Response as HttpWebResponse);
                                    _PatchDeviceRecord.Error = (int)exResponse.StatusCode;
                                    _PatchDeviceRecord.ErrorMessage = ex.Message;
                                    ex.Response.Close();
                                }
                            }
                            else if (ex.Status != WebExceptionStatus.RequestCanceled)
                            {
                                _PatchDeviceRecord.Error = (int)ex.Status;
                                _PatchDeviceRecord.ErrorMessage = ex.Message;
                            }
                }
                catch (Exception ex)
                {
                            _PatchDeviceRecord.Error = (int)WaveApiResultError.GenericFailure;
                            _PatchDeviceRecord.ErrorMessage = ex.Message;
                }
                // Released on success and after each handled error, so the caller's WaitOne
                // returns.
                allDone.Set();
            }),
                request).AsyncWaitHandle,
                new WaitOrTimerCallback((state, timedOut) =>
                {
                    // If the callback method executes because the WaitHandle is signaled, 
                    // timedOut will be false.
                    if (timedOut)
                    {
            // Acts only if the response wait times out. It records Timeout, aborts the request and
            // releases the caller.
            _PatchDeviceRecord.Error = (int)WaveApiResultError.Timeout;
                        _PatchDeviceRecord.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        // check if state is not null
                        HttpWebRequest wr = state as HttpWebRequest;
                        if (wr != null)
                        {
                            // Abort the request.
                            wr.Abort();
                        }

                        allDone.Set();
                    }
                }),
                request,
                ConnectionTimeout,
                true);
                }
                catch (Exception ex)
            {
                    // Failures while getting or writing the request stream store the exception's
                    // HResult here, rather than GenericFailure as in postCreateSession.
                    _PatchDeviceRecord.Error = (int)ex.HResult;
                    _PatchDeviceRecord.ErrorMessage = ex.Message;
                    allDone.Set();
                }
                }),
                webRequest).AsyncWaitHandle,
                new WaitOrTimerCallback((state, timedOut) =>
            {
                    // If the callback method executes because the WaitHandle is signaled, 
                    // timedOut will be false.
                    if (timedOut)
                    {
                        // Timeout while waiting for the request stream. It records Timeout, aborts
                        // webRequest and releases the caller.
                        _PatchDeviceRecord.Error = (int)WaveApiResultError.Timeout;
                        _PatchDeviceRecord.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        // check if state is not null
                        HttpWebRequest wr = state as HttpWebRequest;
                        if (wr != null)
                        {
                            // Abort the request.
                            wr.Abort();
                        }

                        allDone.Set();
                    }
                }),
                webRequest,
                ConnectionTimeout,
                true);

            // wait for asynchronous method to complete
            allDone.WaitOne();

            webRequest = null;

            // Returned once allDone is set, with the fields the callbacks recorded.
            return _PatchDeviceRecord;
        }
        #endregion patchDeviceRecord
    }
}
