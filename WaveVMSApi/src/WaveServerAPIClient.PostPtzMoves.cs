/*
 * Sends a time query and continuous focus and continuous move PTZ commands to a server over HTTP,
 * and returns each outcome as a result object instead of throwing. Every method builds a query
 * string from key/value pairs, combines it with UriScheme and HostAddress into an absolute URI,
 * and adds the class's auth header and timeout. The synchronous PTZ methods use HttpWebRequest
 * with a thread-pool wait that enforces their own timeout. The async methods and
 * postContinuousMovePtzClient use a per-call HttpClient. All methods fill Server, Response, Error
 * and ErrorMessage, and map failures to WaveApiResultError codes or exception data.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using System.Linq;

using System.Security.Authentication;
using System.Web;
using Newtonsoft.Json;



namespace WaveVMSApi
{
    public partial class WaveServerAPIClient: IDisposable
    {
        // *** getTime
        public async Task<getTimeResult> getTimeAsync()
        {
            // Every path returns this object. Failures land in Error and ErrorMessage rather than
            // being thrown. The request is a GET with no query and no Authorization header, only
            // the default credentials set below.
            getTimeResult result = new getTimeResult();

            string basePath = "api/getTime";

            string stringPayload;
            // The payload stays empty, so the request path is just "api/getTime".
            stringPayload = "";


            System.Uri baseUri = new System.Uri($"{UriScheme}{System.Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            System.Uri relativeUri = new Uri(basePath + stringPayload, UriKind.Relative);
            System.UriBuilder u = new System.UriBuilder(new System.Uri(baseUri, relativeUri));


            System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler();
            // The current process user's Windows credentials are offered when the server
            // challenges for integrated authentication.
            handler.UseDefaultCredentials = true;


            // A new client is created for each call and disposed at the end. HttpClient disposes
            // the handler passed to it by default.
            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler);

            try
            {
                // The timeout is whole seconds from a millisecond value, using integer division:
                // 5000 gives 5 s and 1500 gives 1 s. Values under 1000 give a zero span, which
                // HttpClient rejects with an exception that the last catch records.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                // EnsureSuccessStatusCode throws HttpRequestException for any non-2xx status. Its
                // message contains the status number, which the first catch looks for.
                HttpResponseMessage r = (await client.GetAsync(u.ToString())).EnsureSuccessStatusCode();

                // The Server header may be absent. ToString joins its product tokens into one
                // string.
                var header = r.Headers.Server;
                if (header != null)
                {
                    result.Server = header.ToString();
                }
                // Read the Response output
                var stringData = r.Content.ReadAsStringAsync().Result;

                // Only the parsed body is stored here. Error and ErrorMessage keep their defaults
                // on success.
                result.Response = Utility.FromJson<getTimeResponse>(stringData);

            }
            catch (System.Net.Http.HttpRequestException httpRequestException)
            {
                // HResult is a first value, replaced below if a known status number appears in the
                // message.
                result.Error = httpRequestException.HResult;
                result.ErrorMessage = httpRequestException.Message;
                if (httpRequestException.InnerException != null)
                {
                    result.ErrorMessage += System.Environment.NewLine + httpRequestException.InnerException.Message;
                }

                // Enum.GetValues returns members sorted by value, so the lowest member from 200 to
                // 505 whose decimal text appears in the message wins. For "Response status code
                // does not indicate success: 401 (Unauthorized).", a member valued 401 becomes
                // Error. This is a substring match, so a number in the inner exception text can
                // match too.
                List<WaveApiResultError> errorList = Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505).ToList();
                foreach (WaveApiResultError error in errorList)
                {
                    string s = ((int)error).ToString();
                    if (result.ErrorMessage.Contains(s))
                    {
                        result.Error = (int)error;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                // Both the HttpClient timeout and an external cancellation end up here and are
                // reported the same way.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[ WaveApiResultError.Timeout];
            }
            catch (Exception error)
            {
                // Any other failure keeps its own HResult and message, including a JSON parse
                // failure or a rejected timeout value.
                result.Error = error.HResult;
                result.ErrorMessage = error.Message;
            }

            // Each catch falls through to this point, so the client is disposed before the result
            // is returned.
            client.Dispose();
            return result;
        }


        //*** /api/ptz?cameraId&command=ContinuousFocusPtzCommand&speed
        public WaveResult postContinuousFocusPtz(string cameraId, double speed)
        {
            // Synchronous: the calling thread blocks on allDone until the response callback or the
            // wait timeout signals it.
            WaveResult result = new WaveResult();

            string method = "POST";
            string basePath = "api/ptz";


            string stringPayload;
            Dictionary<string, string> keyValues = new Dictionary<string, string>();

            keyValues.Add("cameraId", cameraId);
            keyValues.Add("command", "ContinuousFocusPtzCommand");
            // The speed is written in the invariant culture, so the decimal separator is always
            // a point and no precision is dropped. Values are joined into the query unescaped.
            keyValues.Add("speed", speed.ToString(System.Globalization.CultureInfo.InvariantCulture));


            stringPayload = "";
            // The dictionary always holds three pairs here, so the query is always added.
            if (keyValues.Count() > 0)
            {
                // Pairs are joined as key=value with "&", for example "speed=-0.25". An "&" or "="
                // inside cameraId would be read by the server as extra separators.
                stringPayload = $"?{string.Join("&", keyValues.Select(x => x.Key + "=" + x.Value))}";
            }


            // The URI is built the same way as in getTimeAsync; see the example there.
            System.Uri baseUri = new System.Uri($"{UriScheme}{System.Uri.SchemeDelimiter}{HostAddress}");
            System.Uri relativeUri = new Uri(basePath + stringPayload, UriKind.Relative);
            System.UriBuilder u = new System.UriBuilder(new System.Uri(baseUri, relativeUri));

            // With HttpWebRequest, Timeout has no effect on BeginGetResponse. That is why a
            // separate thread-pool wait below enforces a limit.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(u.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;

            // All values are in milliseconds. ContinueTimeout bounds the wait for a 100-Continue
            // reply, and ReadWriteTimeout bounds stream reads and writes.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";

            // The header value is the scheme and the parameter joined by one space, for example
            // "<scheme> <param>".
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            // Gzip or deflate bodies are expanded before the StreamReader sees them, so the JSON
            // parser gets plain text.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // The event starts unset and both callbacks set it. A ManualResetEvent stays
            // signalled, so a second Set has no further effect.
            var allDone = new ManualResetEvent(false);
            // This watches the pending request's AsyncWaitHandle. If that handle is not signalled
            // within ConnectionTimeout * 2 milliseconds, the second lambda runs once, because
            // executeOnlyOnce is true. For example, ConnectionTimeout 5000 gives a 10 s limit.
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetResponse((asyncResult) =>
                {
                    // The request arrives as the AsyncState, passed as the second argument to
                    // BeginGetResponse.
                    var req = (HttpWebRequest)(asyncResult.AsyncState);
                    try
                    {
                        // EndGetResponse throws WebException for error statuses and for a request
                        // aborted by the timeout callback.
                        var resp = (HttpWebResponse)req.EndGetResponse(asyncResult);
                        using (var stream = resp.GetResponseStream())
                        {
                            result.Server = resp.Headers["Server"];
                            using (var reader = new System.IO.StreamReader(stream))
                            {
                                //*** IMPORTANT ***
                                //This deserializer works if a model class type is properly defined
                                //that just mirrors the payload structure received

                                string ddd = reader.ReadToEnd();
                                result.Response = Utility.FromJson<WaveResponse>(ddd);
                                // The body's own error and errorString fields become the result's
                                // error, so an HTTP 200 can still report a server-side failure.
                                result.Error = result.Response.error;
                                result.ErrorMessage = result.Response.errorString;
                            }
                           
                        }

                        resp.Close();
                    }
                    catch (WebException webException)
                    {
                        // ProtocolError means the server answered with an error status. Error
                        // first takes the WebExceptionStatus value, then the HTTP status code (for
                        // example 404) when the response is an HttpWebResponse.
                        if (webException.Status == WebExceptionStatus.ProtocolError)
                        {
                            result.Error = (int)webException.Status;
                            result.ErrorMessage = webException.Message;
                            if (webException.Response != null)
                            {
                                HttpWebResponse response = webException.Response as HttpWebResponse;
                                if (response != null)
                                {
                                    result.Error = (int)response.StatusCode;
                                    // Closing the error response releases its connection.
                                    response.Close();
                                }
                            }
                        }
                        else
                        {
                            // RequestCanceled comes from Abort in the timeout callback, which has
                            // already written the Timeout error. Skipping it keeps that error from
                            // being overwritten.
                            if (webException.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;
                            }
                        }

                    }
                    catch (Exception error)
                    {
                        // Failures while reading or parsing the body are reported as ErrorDetected
                        // with the exception's message.
                        result.Error = (int)WaveApiResultError.ErrorDetected;
                        result.ErrorMessage = error.Message;
                    }
                    finally
                    {
                        // Setting allDone in finally releases the waiting caller on every path
                        // through the callback.
                        allDone.Set();
                    }
                }, request).AsyncWaitHandle, (state, timedOut) =>
                {
                    // timedOut is false when the request's handle was signalled. The response
                    // callback then signals allDone itself, so nothing is done here.
                    if (timedOut)
                    {
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[ WaveApiResultError.Timeout];
                        var req = state as HttpWebRequest;
                        if (req != null)
                        {
                            // Aborting makes the pending EndGetResponse throw a RequestCanceled
                            // WebException, which the callback deliberately leaves alone.
                            req.Abort();
                        }
                        allDone.Set();
                    }
                }, request, ConnectionTimeout * 2, true);

            // The caller blocks here for at most about ConnectionTimeout * 2 milliseconds plus the
            // time the callback takes to finish.
            allDone.WaitOne();
            


            request = null;
            return result;

        }
        /// <summary>
        /// Async counterpart of postContinuousFocusPtz built on HttpClient. It sends the same query
        /// and reports errors through the same mapping as getTimeAsync.
        /// </summary>
        public async Task<WaveResult> postContinuousFocusPtzAsync(string cameraId, double speed)
        {
            WaveResult result = new WaveResult();
            string basePath = "api/ptz";

            string stringPayload;
            Dictionary<string, string> keyValues = new Dictionary<string, string>();

            keyValues.Add("cameraId", cameraId);
            keyValues.Add("command", "ContinuousFocusPtzCommand");
            // The invariant culture keeps a point as the decimal separator, for example 0.5
            // becomes "0.5" even under a comma-decimal culture.
            keyValues.Add("speed", speed.ToString(System.Globalization.CultureInfo.InvariantCulture));


            stringPayload = "";
            if (keyValues.Count() > 0)
            {
                stringPayload = $"?{string.Join("&", keyValues.Select(x => x.Key + "=" + x.Value))}";
            }


            System.Uri baseUri = new System.Uri($"{UriScheme}{System.Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            System.Uri relativeUri = new Uri(basePath + stringPayload, UriKind.Relative);
            System.UriBuilder u = new System.UriBuilder(new System.Uri(baseUri, relativeUri));


            System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler();
            handler.UseDefaultCredentials = true;


            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // Headers go on the client's defaults. Because the client lives only for this
                // call, they affect just this request.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());



                // Same whole-second truncation as in getTimeAsync. 2500 ms becomes 2 s.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                // The body is empty JSON text. Every parameter travels in the query string.
                StringContent stringContent = new StringContent("", System.Text.Encoding.UTF8, "application/json");
                // The class's CancellationTokenSource lets other code cancel the post. That
                // cancellation surfaces as TaskCanceledException and is reported as a timeout.
                HttpResponseMessage r = (await client.PostAsync(u.ToString(), stringContent, CancellationTokenSource.Token)).EnsureSuccessStatusCode();

                var header = r.Headers.Server;
                if (header != null)
                {
                    result.Server = header.ToString();
                }
                // Read the Response output
                var stringData = await r.Content.ReadAsStringAsync();

                //*** IMPORTANT ***
                //This deserializer works if a model class type is properly defined
                //that just mirrors the payload structure received
                result.Response = Utility.FromJson<WaveResponse>(stringData);


                // As in the synchronous version, a 2xx reply can still carry an error code and
                // text in its body.
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (System.Net.Http.HttpRequestException httpRequestException)
            {
                result.Error = httpRequestException.HResult;
                result.ErrorMessage = httpRequestException.Message;
                if (httpRequestException.InnerException != null)
                {
                    result.ErrorMessage += System.Environment.NewLine + httpRequestException.InnerException.Message;
                }

                // Same lowest-value substring match of status numbers against the message as in
                // getTimeAsync.
                List<WaveApiResultError> errorList = Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505).ToList();
                foreach (WaveApiResultError error in errorList)
                {
                    string s = ((int)error).ToString();
                    if (result.ErrorMessage.Contains(s))
                    {
                        result.Error = (int)error;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[ WaveApiResultError.Timeout];
            }
            catch (Exception error)
            {
                result.Error = error.HResult;
                result.ErrorMessage = error.Message;
            }

            client.Dispose();
            return result;
        }


        /// <summary>
        /// Synchronous continuous move. It uses the same HttpWebRequest, callback and thread-pool
        /// timeout scheme as postContinuousFocusPtz, with three speed parameters in place of one.
        /// </summary>
        public WaveResult postContinuousMovePtz(string cameraId, double xSpeed, double ySpeed, double zSpeed)
        {
            WaveResult result = new WaveResult();

            string method = "POST";
            string basePath = "api/ptz";


            string stringPayload;
            Dictionary<string, string> keyValues = new Dictionary<string, string>();

            keyValues.Add("cameraId", cameraId);
            keyValues.Add("command", "ContinuousMovePtzCommand");
            // The speeds are written in the invariant culture, with a decimal point and no
            // precision dropped.
            keyValues.Add("xSpeed", xSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            keyValues.Add("ySpeed", ySpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            keyValues.Add("zSpeed", zSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));


            stringPayload = "";
            if (keyValues.Count() > 0)
            {
                // For xSpeed 0.5, ySpeed -0.5 and zSpeed 0, the query carries
                // "xSpeed=0.5&ySpeed=-0.5&zSpeed=0" after the cameraId and command pairs.
                stringPayload = $"?{string.Join("&", keyValues.Select(x => x.Key + "=" + x.Value))}";
            }


            System.Uri baseUri = new System.Uri($"{UriScheme}{System.Uri.SchemeDelimiter}{HostAddress}");
            System.Uri relativeUri = new Uri(basePath + stringPayload, UriKind.Relative);
            System.UriBuilder u = new System.UriBuilder(new System.Uri(baseUri, relativeUri));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(u.ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;

            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";

            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            var allDone = new ManualResetEvent(false);
            // The caller is released by the first of two events: response completion, or the
            // ConnectionTimeout * 2 ms wait expiring and aborting the request.
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetResponse((asyncResult) =>
                {
                    var req = (HttpWebRequest)(asyncResult.AsyncState);
                    try
                    {
                        var resp = (HttpWebResponse)req.EndGetResponse(asyncResult);
                        using (var stream = resp.GetResponseStream())
                        {
                            result.Server = resp.Headers["Server"];
                            using (var reader = new System.IO.StreamReader(stream))
                            {
                                //*** IMPORTANT ***
                                //This deserializer works if a model class type is properly defined
                                //that just mirrors the payload structure received
                                string ddd = reader.ReadToEnd();
                                // The body is parsed into WaveResponse before its error fields are
                                // read. A parse failure falls to the generic catch as
                                // ErrorDetected.
                                result.Response = Utility.FromJson<WaveResponse>(ddd);
                                result.Error = result.Response.error;
                                result.ErrorMessage = result.Response.errorString;
                            }

                        }

                        resp.Close();
                    }
                    catch (WebException webException)
                    {
                        if (webException.Status == WebExceptionStatus.ProtocolError)
                        {
                            // The WebExceptionStatus value stands until an HttpWebResponse
                            // supplies the real HTTP status code.
                            result.Error = (int)webException.Status;
                            result.ErrorMessage = webException.Message;
                            if (webException.Response != null)
                            {
                                HttpWebResponse response = webException.Response as HttpWebResponse;
                                if (response != null)
                                {
                                    result.Error = (int)response.StatusCode;
                                }
                                // Here the error response is closed whenever one exists, even if
                                // it is not an HttpWebResponse.
                                webException.Response.Close();
                            }
                        }
                        else
                        {
                            // A RequestCanceled status is left alone so the Timeout error set by
                            // the wait callback remains.
                            if (webException.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;
                            }
                        }

                    }
                    catch (Exception error)
                    {
                        result.Error = (int)WaveApiResultError.ErrorDetected;
                        result.ErrorMessage = error.Message;
                    }
                    finally
                    {
                        allDone.Set();
                    }
                }, request).AsyncWaitHandle, (state, timedOut) =>
                {
                    if (timedOut)
                    {
                        // The timeout text comes from the shared WaveApiResultErrorDictionary
                        // instance, keyed by the Timeout member.
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[ WaveApiResultError.Timeout];
                        var req = state as HttpWebRequest;
                        if (req != null)
                        {
                            req.Abort();
                        }
                        allDone.Set();
                    }
                }, request, ConnectionTimeout * 2, true);

            // Blocks until allDone is set by either the response callback or the timeout callback.
            allDone.WaitOne();



            request = null;
            return result;

        }
        /// <summary>
        /// Synchronous signature over HttpClient: the post runs on the thread pool and this thread
        /// blocks until it finishes. The error mapping is the same as in the async methods.
        /// </summary>
        public WaveResult postContinuousMovePtzClient(string cameraId, double xSpeed, double ySpeed, double zSpeed)
        {
            WaveResult result = new WaveResult();
            string basePath = "api/ptz";


            string stringPayload;
            Dictionary<string, string> keyValues = new Dictionary<string, string>();

            keyValues.Add("cameraId", cameraId);
            keyValues.Add("command", "ContinuousMovePtzCommand");
            keyValues.Add("xSpeed", xSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            keyValues.Add("ySpeed", ySpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            keyValues.Add("zSpeed", zSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));

            stringPayload = "";
            if (keyValues.Count() > 0)
            {
                stringPayload = $"?{string.Join("&", keyValues.Select(x => x.Key + "=" + x.Value))}";
            }


            System.Uri baseUri = new System.Uri($"{UriScheme}{System.Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            System.Uri relativeUri = new Uri(basePath + stringPayload, UriKind.Relative);
            System.UriBuilder u = new System.UriBuilder(new System.Uri(baseUri, relativeUri));

            System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler();
            handler.UseDefaultCredentials = true;


            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());



                // Same whole-second truncation as the other HttpClient methods. Values under 1000
                // ms end in the generic catch.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                StringContent stringContent = new StringContent("", System.Text.Encoding.UTF8, "application/json");
                // The async call runs on the thread pool and this thread blocks until it ends.
                // GetResult rethrows the original exception, so the HttpRequestException and
                // TaskCanceledException handlers below still apply.
                HttpResponseMessage r = Task.Run(() => client.PostAsync(u.ToString(), stringContent, CancellationTokenSource.Token)).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                var header = r.Headers.Server;
                if (header != null)
                {
                    result.Server = header.ToString();
                }
                // Read the Response output
                var stringData = r.Content.ReadAsStringAsync().Result;


                // PostAsync buffers the whole body by default, so the blocking read just above
                // returns without further network waiting. An exception from that read arrives
                // wrapped in AggregateException and reaches the generic catch.
                result.Response = Utility.FromJson<WaveResponse>(stringData);

                // The server's own error code and text replace the defaults, even after a 2xx
                // status.
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (System.Net.Http.HttpRequestException httpRequestException)
            {
                result.Error = httpRequestException.HResult;
                result.ErrorMessage = httpRequestException.Message;
                if (httpRequestException.InnerException != null)
                {
                    result.ErrorMessage += System.Environment.NewLine + httpRequestException.InnerException.Message;
                }

                // Same lowest-value substring match of status numbers as the other HttpClient
                // methods.
                List<WaveApiResultError> errorList = Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505).ToList();
                foreach (WaveApiResultError error in errorList)
                {
                    string s = ((int)error).ToString();
                    if (result.ErrorMessage.Contains(s))
                    {
                        result.Error = (int)error;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                // A client timeout or an external cancellation through
                // CancellationTokenSource.Token ends here as Timeout.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[ WaveApiResultError.Timeout];
            }
            catch (Exception error)
            {
                result.Error = error.HResult;
                result.ErrorMessage = error.Message;
            }

            client.Dispose();
            client = null;
            return result;
        }
        /// <summary>
        /// Async counterpart of postContinuousMovePtz. It sends the same three speeds through
        /// HttpClient and awaits the post and the body read without blocking a thread.
        /// </summary>
        public async Task<WaveResult> postContinuousMovePtzAsync(string cameraId, double xSpeed, double ySpeed, double zSpeed)
        {
            WaveResult result = new WaveResult();
            string basePath = "api/ptz";

            string stringPayload;
            Dictionary<string, string> keyValues = new Dictionary<string, string>();

            keyValues.Add("cameraId", cameraId);
            keyValues.Add("command", "ContinuousMovePtzCommand");
            keyValues.Add("xSpeed", xSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            keyValues.Add("ySpeed", ySpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));
            keyValues.Add("zSpeed", zSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture));


            stringPayload = "";
            if (keyValues.Count() > 0)
            {
                // Same query shape as the synchronous move, for example
                // "?cameraId=...&command=ContinuousMovePtzCommand&xSpeed=1&ySpeed=0&zSpeed=0".
                stringPayload = $"?{string.Join("&", keyValues.Select(x => x.Key + "=" + x.Value))}";
            }


            System.Uri baseUri = new System.Uri($"{UriScheme}{System.Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            System.Uri relativeUri = new Uri(basePath + stringPayload, UriKind.Relative);
            System.UriBuilder u = new System.UriBuilder(new System.Uri(baseUri, relativeUri));


            System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler();
            handler.UseDefaultCredentials = true;


            System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // The Authorization header is set from the class's scheme and parameter on this
                // call's own client.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());



                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                StringContent stringContent = new StringContent("", System.Text.Encoding.UTF8, "application/json");
                // A non-2xx status throws here and is mapped to a status number by the first
                // catch.
                HttpResponseMessage r = (await client.PostAsync(u.ToString(), stringContent, CancellationTokenSource.Token)).EnsureSuccessStatusCode();

                var header = r.Headers.Server;
                if (header != null)
                {
                    result.Server = header.ToString();
                }
                // Read the Response output
                var stringData = await r.Content.ReadAsStringAsync();

                //*** IMPORTANT ***
                //This deserializer works if a model class type is properly defined
                //that just mirrors the payload structure received
                result.Response = Utility.FromJson<WaveResponse>(stringData);


                // A 2xx reply still takes its error code and text from the body's error and
                // errorString fields.
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (System.Net.Http.HttpRequestException httpRequestException)
            {
                result.Error = httpRequestException.HResult;
                result.ErrorMessage = httpRequestException.Message;
                if (httpRequestException.InnerException != null)
                {
                    result.ErrorMessage += System.Environment.NewLine + httpRequestException.InnerException.Message;
                }

                // The first enum member from 200 to 505 whose number appears in the combined
                // message text sets Error.
                List<WaveApiResultError> errorList = Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505).ToList();
                foreach (WaveApiResultError error in errorList)
                {
                    string s = ((int)error).ToString();
                    if (result.ErrorMessage.Contains(s))
                    {
                        result.Error = (int)error;
                        break;
                    }
                }

            }
            catch (TaskCanceledException)
            {
                // Timeouts and external cancellation share this Timeout code and its dictionary
                // text.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[ WaveApiResultError.Timeout];
            }
            catch (Exception error)
            {
                // Other failures keep the exception's HResult and message, including JSON parse
                // errors and a rejected zero timeout.
                result.Error = error.HResult;
                result.ErrorMessage = error.Message;
            }

            // The client, and the handler it owns, are disposed after any catch has run and before
            // the result is returned.
            client.Dispose();
            return result;
        }
    }
}
