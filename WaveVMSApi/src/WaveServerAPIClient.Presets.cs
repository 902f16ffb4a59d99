/*
 * Sends the activate, remove and list PTZ preset commands to the server's api/ptz endpoint as GET
 * query strings, and offers each command as a blocking method and as a task-based method. Every
 * method builds its query from a small parameter dictionary, resolves it against UriScheme and
 * HostAddress, and sends an Authorization header built from GetAuthScheme and
 * GetAuthorizationParam. The blocking methods start an asynchronous HttpWebRequest and then wait
 * on a ManualResetEvent. Either the response callback or a thread-pool timeout callback sets that
 * event, and both write into one shared result object. The task-based methods create a new
 * HttpClient for each call. Failures met while the response is awaited or parsed are written to
 * the result's Error and ErrorMessage instead of being thrown, next to Server and the deserialized
 * Response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;
using System.Globalization;

namespace WaveVMSApi
{
    public partial class WaveServerAPIClient : IDisposable
    {
        /// <summary>
        /// Активация предустановки поворотного устройства слежения (PTZ)
        /// https://docs.cloud.network-optix.com/api.html#/reference/GET/api%2Fptz
        /// Authorization: Basic
        /// command={ActivatePresetPtzCommand}
        /// Дополнительные параметры: cameraId={id}, presetId={id}, speed={double}
        /// Content-Type:application/json
        /// Тип ответа в теле: ModeledResponse[string] с кодом HTTP 200
        /// </summary>
        /// <param name="cameraId">Id камеры</param>
        /// <param name="presetId">Id предустановки</param>
        /// <param name="speed">Скорость</param>
        /// <returns>Результат обращения к методу вида WaveResult</returns>
        public WaveResult ActivatePresetPtz(string cameraId, string presetId, double speed)
        {
            // Both thread-pool callbacks below capture this one object. It is returned only after
            // allDone is set, so the caller sees the fields written by whichever callback ended
            // the request.
            WaveResult result = new WaveResult();

            string method = "GET";
            string requestURI = "api/ptz";
            string getParams = "";
            // Speed is formatted with the invariant culture, so 0.5 is sent as "0.5" and not as
            // "0,5" when the process culture uses a decimal comma.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "ActivatePresetPtzCommand" },
                { "presetId", presetId },
                { "speed", speed.ToString(CultureInfo.InvariantCulture) },
            };

            // The dictionary always holds four entries here, so this branch is always taken and
            // the query always starts with "?".
            if (parameters.Count() > 0)
            {
                // With cameraId "abc", presetId "p1" and speed 1.5 this produces a query such as
                // "?cameraId=abc&command=ActivatePresetPtzCommand&presetId=p1&speed=1.5".
                getParams = getParams + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            var baseUri = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            // A relative path with no leading slash is resolved by the standard URI rules. It
            // lands at the root when the base has no path, and it replaces the last path segment
            // of any base path that does not end in a slash.
            var relativeUri = new Uri(requestURI + getParams, UriKind.Relative);
            var finalUri = new UriBuilder(new Uri(baseUri, relativeUri)).ToString();

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(finalUri);
            webRequest.Method = method;
            webRequest.Credentials = CredentialCache.DefaultCredentials;
            // HttpWebRequest does not enforce Timeout on BeginGetResponse, which is why the
            // registered wait below supplies the timeout for this asynchronous path.
            // ReadWriteTimeout still limits the reads from the response stream.
            webRequest.Timeout = _ConnectionTimeout;
            webRequest.ContinueTimeout = _ConnectionTimeout;
            webRequest.ReadWriteTimeout = _ConnectionTimeout;
            webRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header is added by hand, so the credentials go out with the first request. The
            // Credentials property above is only used when the server challenges.
            webRequest.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            // Compressed gzip or deflate bodies are unpacked before the StreamReader sees them, so
            // ReadToEnd returns plain JSON text.
            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            // Starts unsignaled. Exactly one of the two callbacks needs to set it to release the
            // WaitOne near the end of the method.
            ManualResetEvent allDone = new ManualResetEvent(false);

            // The IAsyncResult wait handle from BeginGetResponse is registered with the thread
            // pool, with a limit of ConnectionTimeout * 2 milliseconds and executeOnlyOnce set to
            // true. If the handle is signaled first, the second callback runs with timedOut false
            // and does nothing. If the limit passes first, that callback records a timeout and
            // aborts the request.
            ThreadPool.RegisterWaitForSingleObject(
                webRequest.BeginGetResponse(new AsyncCallback(
                    delegate (IAsyncResult asyncResult)
                    {
                        // AsyncState is the webRequest passed as state to BeginGetResponse, so
                        // this is the same request object.
                        HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;

                        try
                        {
                            // Get the Response
                            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);

                            // Get response stream
                            using (Stream stream = response.GetResponseStream())
                            {
                                // The Server header is copied before the body is read, so it is
                                // recorded even if the deserialization below throws.
                                result.Server = response.Headers["Server"];
                                using (StreamReader streamReader = new StreamReader(stream))
                                {
                                    string receivedData = streamReader.ReadToEnd();

                                    // The error code and message come from the JSON body. A 200
                                    // response can still carry a server-side error this way. If
                                    // deserialization yields null, reading .error throws and the
                                    // general catch reports OtherException.
                                    result.Response = Utility.FromJson<WaveResponse>(receivedData);
                                    result.Error = result.Response.error;
                                    result.ErrorMessage = result.Response.errorString;
                                }
                            }

                            // Closing the response releases its connection for reuse. Without
                            // this, further requests to the same host could stall waiting for a
                            // free connection.
                            response.Close();
                        }
                        catch (WebException webException)
                        {
                            // ProtocolError means the server answered with a non-success status.
                            // That is the only case in which webException.Response carries the
                            // HTTP response.
                            if (webException.Status == WebExceptionStatus.ProtocolError)
                            {
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;

                                // The switch has only a default branch, so every status code takes
                                // the same path. When Response is null, Error keeps the
                                // ProtocolError status value set just above.
                                if (webException.Response != null)
                                    switch ((webException.Response as HttpWebResponse).StatusCode)
                                    {
                                        default:
                                            var http_response = webException.Response as HttpWebResponse;
                                            // Replaces the WebExceptionStatus value with the HTTP
                                            // code, for example 404 for Not Found, while
                                            // ErrorMessage keeps the exception text.
                                            result.Error = (int)http_response.StatusCode;
                                            http_response.Close();
                                            break;
                                    }
                            }
                            else if (webException.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;
                            }
                        }
                        catch (Exception exception)
                        {
                            // Any other failure, such as malformed JSON or a null Response, is
                            // reported as OtherException with the exception's message.
                            result.Error = (int)WaveHttpResponse.OtherException;
                            result.ErrorMessage = exception.Message;
                        }

                        // Runs after every branch, so the waiting thread is released whether the
                        // request succeeded or failed. After a timeout the event is already set,
                        // and setting it again has no effect.
                        allDone.Set();
                    }
                ), webRequest).AsyncWaitHandle,
                new WaitOrTimerCallback(
                    delegate (object state, bool timedOut)
                    {
                        // With timedOut false the response callback has already run and set
                        // allDone, so nothing is left to do.
                        if (timedOut)
                        {
                            result.Error = (int)WaveHttpResponse.Timeout;
                            result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                            HttpWebRequest request = (state as HttpWebRequest);
                            if (request != null)
                            {
                                // Aborting makes the pending BeginGetResponse complete with a
                                // RequestCanceled WebException, which the response callback
                                // deliberately leaves unrecorded.
                                request.Abort();
                            }

                            // Releases the caller right away instead of waiting for the aborted
                            // request's callback.
                            allDone.Set();
                        }
                    }
                ), webRequest, ConnectionTimeout * 2, true
            );

            // Blocks the calling thread without a limit of its own and relies on the
            // ConnectionTimeout * 2 wait to guarantee that allDone is eventually set.
            allDone.WaitOne();
            webRequest = null;

            return result;
        }

        /// <summary>
        /// Task-based twin of ActivatePresetPtz that sends the same query through HttpClient. A
        /// non-success status becomes an HttpRequestException, and a timeout surfaces as task
        /// cancellation instead of a registered wait.
        /// </summary>
        public async Task<WaveResult> ActivatePresetPtzAsync(string cameraId, string presetId, double speed)
        {
            WaveResult result = new WaveResult();

            string requestURI = "api/ptz";
            string getParams = "";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "ActivatePresetPtzCommand" },
                { "presetId", presetId },
                { "speed", speed.ToString(CultureInfo.InvariantCulture) },
            };

            if (parameters.Count() > 0)
            {
                getParams = getParams + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // The absolute kind is explicit here, so a HostAddress that cannot form an absolute
            // URI with the scheme throws at this line, before the try block.
            var baseUri = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            var relativeUri = new Uri(requestURI + getParams, UriKind.Relative);
            var finalUri = new UriBuilder(new Uri(baseUri, relativeUri));

            // Default credentials are only used if the server challenges. The explicit
            // Authorization header set below is what authenticates the first request.
            HttpClientHandler handler = new HttpClientHandler
            {
                UseDefaultCredentials = true
            };

            // A new client is created for each call and disposed at the end of the method.
            // Disposing the client also disposes this handler, because the client was built from
            // it.
            HttpClient client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // ConnectionTimeout is treated as milliseconds and truncated to whole seconds, so
                // 5000 gives 5 seconds and 2500 gives 2 seconds.
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);

                var response = await client.GetAsync(finalUri.ToString());
                // Throws HttpRequestException for any non-2xx status. The exception message
                // includes the numeric status, which the catch below searches for.
                response.EnsureSuccessStatusCode();

                var server = response.Headers.Server;
                // The Server header collection is rendered as one string of product tokens,
                // matching the raw header text stored by the blocking method.
                if (server != null) result.Server = server.ToString();

                var receivedData = response.Content.ReadAsStringAsync().Result;

                // As in the blocking method, the error fields come from the JSON body, and a null
                // or malformed body ends in the general catch.
                result.Response = Utility.FromJson<WaveResponse>(receivedData);
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (HttpRequestException wrex)
            {
                // HResult is kept only as a fallback. It is replaced when the scan below finds a
                // status code in the message.
                result.Error = wrex.HResult;
                result.ErrorMessage = wrex.Message;
                // The inner exception text is appended because it often holds the network-level
                // cause. The scan below searches this combined text as well.
                if (wrex.InnerException != null) result.ErrorMessage = result.ErrorMessage + Environment.NewLine + wrex.InnerException.Message;

                // Enum.GetValues returns members sorted by value, so the scan stops at the
                // smallest member between 200 and 505 whose digits occur anywhere in the message.
                // For example, a message containing "404" yields 404 when the enum defines that
                // value.
                foreach (WaveApiResultError erCode in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    string code = ((int)erCode).ToString();
                    if (result.ErrorMessage.Contains(code))
                    {
                        result.Error = (int)erCode;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // An HttpClient timeout surfaces as TaskCanceledException, which is mapped to the
                // same Timeout code and message that the blocking method uses.
                result.Error = (int)WaveHttpResponse.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception exception)
            {
                // Any other exception, including a failed deserialization, is reported by its
                // HResult rather than as OtherException as in the blocking method.
                result.Error = exception.HResult;
                result.ErrorMessage = exception.Message;
            }

            // Reached after the try block and after each catch, so the client and its handler are
            // released on every path that does not throw.
            client.Dispose();

            return result;
        }

        /// <summary>
        /// Удаление предустановки поворотного устройства слежения (PTZ)
        /// https://docs.cloud.network-optix.com/api.html#/reference/GET/api%2Fptz
        /// Authorization: Basic
        /// command={RemovePresetPtzCommand}
        /// Дополнительные параметры: cameraId={id}, presetId={id}
        /// Content-Type:application/json
        /// Тип ответа в теле: ModeledResponse[string] с кодом HTTP 200
        /// </summary>
        /// <param name="cameraId">Id камеры</param>
        /// <param name="presetId">Id предустановки</param>
        /// <returns>Результат обращения к методу вида WaveResult</returns>
        public WaveResult RemovePresetPtz(string cameraId, string presetId)
        {
            // Shares the request, wait and error-mapping flow of ActivatePresetPtz. Only the
            // command and the absence of a speed parameter differ.
            WaveResult result = new WaveResult();

            string method = "GET";
            string requestURI = "api/ptz";
            string getParams = "";
            // The three entries produce a query such as
            // "?cameraId=abc&command=RemovePresetPtzCommand&presetId=p1".
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "RemovePresetPtzCommand" },
                { "presetId", presetId },
            };

            // The dictionary always has three entries, so the query always starts with "?".
            if (parameters.Count() > 0)
            {
                getParams = getParams + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            var baseUri = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            var relativeUri = new Uri(requestURI + getParams, UriKind.Relative);
            var finalUri = new UriBuilder(new Uri(baseUri, relativeUri)).ToString();

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(finalUri);
            webRequest.Method = method;
            webRequest.Credentials = CredentialCache.DefaultCredentials;
            webRequest.Timeout = _ConnectionTimeout;
            webRequest.ContinueTimeout = _ConnectionTimeout;
            webRequest.ReadWriteTimeout = _ConnectionTimeout;
            webRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            webRequest.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            ManualResetEvent allDone = new ManualResetEvent(false);

            // Same pairing as in ActivatePresetPtz: the response callback and a ConnectionTimeout
            // * 2 millisecond timeout race, and whichever finishes first sets allDone.
            ThreadPool.RegisterWaitForSingleObject(
                webRequest.BeginGetResponse(new AsyncCallback(
                    delegate (IAsyncResult asyncResult)
                    {
                        HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;

                        try
                        {
                            // Get the Response
                            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);

                            // Get response stream
                            using (Stream stream = response.GetResponseStream())
                            {
                                // Copied before the body is read, so it survives a later
                                // deserialization failure.
                                result.Server = response.Headers["Server"];
                                using (StreamReader streamReader = new StreamReader(stream))
                                {
                                    string receivedData = streamReader.ReadToEnd();

                                    // Server-side errors reported in the JSON body are copied into
                                    // Error and ErrorMessage even when the HTTP status is 200.
                                    result.Response = Utility.FromJson<WaveResponse>(receivedData);
                                    result.Error = result.Response.error;
                                    result.ErrorMessage = result.Response.errorString;
                                }
                            }

                            response.Close();
                        }
                        catch (WebException webException)
                        {
                            // Only a protocol error carries an HTTP response. Its status code
                            // replaces the WebExceptionStatus value when present.
                            if (webException.Status == WebExceptionStatus.ProtocolError)
                            {
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;

                                if (webException.Response != null)
                                    switch ((webException.Response as HttpWebResponse).StatusCode)
                                    {
                                        default:
                                            var http_response = webException.Response as HttpWebResponse;
                                            result.Error = (int)http_response.StatusCode;
                                            http_response.Close();
                                            break;
                                    }
                            }
                            else if (webException.Status != WebExceptionStatus.RequestCanceled)
                            {
                                // RequestCanceled is excluded above so that a timeout-triggered
                                // Abort does not overwrite the Timeout result.
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;
                            }
                        }
                        catch (Exception exception)
                        {
                            result.Error = (int)WaveHttpResponse.OtherException;
                            result.ErrorMessage = exception.Message;
                        }

                        allDone.Set();
                    }
                ), webRequest).AsyncWaitHandle,
                new WaitOrTimerCallback(
                    delegate (object state, bool timedOut)
                    {
                        // Only the timeout case acts. A normal completion has already set allDone
                        // from the response callback.
                        if (timedOut)
                        {
                            result.Error = (int)WaveHttpResponse.Timeout;
                            result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                            HttpWebRequest request = (state as HttpWebRequest);
                            if (request != null)
                            {
                                // Forces the pending request to end, which sends the response
                                // callback into the RequestCanceled branch that records nothing.
                                request.Abort();
                            }

                            allDone.Set();
                        }
                    }
                ), webRequest, ConnectionTimeout * 2, true
            );

            // Waits with no limit of its own, because the registered wait guarantees one of the
            // two callbacks sets the event.
            allDone.WaitOne();
            webRequest = null;

            return result;
        }

        /// <summary>
        /// Task-based twin of RemovePresetPtz with the same HttpClient flow and exception mapping
        /// as ActivatePresetPtzAsync.
        /// </summary>
        public async Task<WaveResult> RemovePresetPtzAsync(string cameraId, string presetId)
        {
            WaveResult result = new WaveResult();

            string requestURI = "api/ptz";
            string getParams = "";
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "RemovePresetPtzCommand" },
                { "presetId", presetId },
            };

            if (parameters.Count() > 0)
            {
                getParams = getParams + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // Built outside the try block, so a malformed scheme or host throws to the caller
            // instead of being recorded in the result.
            var baseUri = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            var relativeUri = new Uri(requestURI + getParams, UriKind.Relative);
            var finalUri = new UriBuilder(new Uri(baseUri, relativeUri));

            HttpClientHandler handler = new HttpClientHandler
            {
                UseDefaultCredentials = true
            };

            // Created per call and disposed at the end of the method together with its handler.
            HttpClient client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Truncated to whole seconds, so 1500 milliseconds becomes a 1 second timeout.
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);

                var response = await client.GetAsync(finalUri.ToString());
                // A non-2xx status jumps to the HttpRequestException catch, where the status
                // digits are searched for in the message.
                response.EnsureSuccessStatusCode();

                var server = response.Headers.Server;
                if (server != null) result.Server = server.ToString();

                var receivedData = response.Content.ReadAsStringAsync().Result;

                result.Response = Utility.FromJson<WaveResponse>(receivedData);
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (HttpRequestException wrex)
            {
                result.Error = wrex.HResult;
                result.ErrorMessage = wrex.Message;
                if (wrex.InnerException != null) result.ErrorMessage = result.ErrorMessage + Environment.NewLine + wrex.InnerException.Message;

                // The smallest WaveApiResultError value between 200 and 505 whose digits appear in
                // the message replaces HResult. If none appears, HResult stays.
                foreach (WaveApiResultError erCode in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    string code = ((int)erCode).ToString();
                    if (result.ErrorMessage.Contains(code))
                    {
                        result.Error = (int)erCode;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Timeouts arrive as TaskCanceledException and get the shared Timeout code and
                // localized message.
                result.Error = (int)WaveHttpResponse.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception exception)
            {
                result.Error = exception.HResult;
                result.ErrorMessage = exception.Message;
            }

            // Releases the client and handler once the result has been filled.
            client.Dispose();

            return result;
        }

        /// <summary>
        /// Получение предустановок конкретного поворотного устройства слежения (PTZ)
        /// https://docs.cloud.network-optix.com/api.html#/reference/GET/api%2Fptz
        /// Authorization: Basic
        /// command={GetPresetsPtzCommand}
        /// Дополнительные параметры: cameraId={id}
        /// Content-Type:application/json
        /// Тип ответа в теле: ModeledResponse[string] с кодом HTTP 200
        /// </summary>
        /// <param name="cameraId">Id камеры</param>
        /// <returns>Результат обращения к методу вида GetPresetsPtzResult</returns>
        public GetPresetsPtzResult GetPresetsPtz(string cameraId)
        {
            // Follows the same flow as the other blocking methods but fills GetPresetsPtzResult,
            // whose Response is deserialized as GetPresetsPtzResponse.
            GetPresetsPtzResult result = new GetPresetsPtzResult();

            string method = "GET";
            string requestURI = "api/ptz";
            string getParams = "";
            // Only the camera and the command are sent, giving a query such as
            // "?cameraId=abc&command=GetPresetsPtzCommand".
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "GetPresetsPtzCommand" },
            };

            // Always true with the two entries above.
            if (parameters.Count() > 0)
            {
                getParams = getParams + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            var baseUri = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            var relativeUri = new Uri(requestURI + getParams, UriKind.Relative);
            var finalUri = new UriBuilder(new Uri(baseUri, relativeUri)).ToString();

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(finalUri);
            webRequest.Method = method;
            webRequest.Credentials = CredentialCache.DefaultCredentials;
            webRequest.Timeout = _ConnectionTimeout;
            webRequest.ContinueTimeout = _ConnectionTimeout;
            webRequest.ReadWriteTimeout = _ConnectionTimeout;
            webRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            webRequest.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            ManualResetEvent allDone = new ManualResetEvent(false);

            // The response callback and the ConnectionTimeout * 2 millisecond timeout both write
            // into result, and whichever finishes first releases allDone.
            ThreadPool.RegisterWaitForSingleObject(
                webRequest.BeginGetResponse(new AsyncCallback(
                    delegate (IAsyncResult asyncResult)
                    {
                        HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;

                        try
                        {
                            // Get the Response
                            HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asyncResult);

                            // Get response stream
                            using (Stream stream = response.GetResponseStream())
                            {
                                result.Server = response.Headers["Server"];
                                using (StreamReader streamReader = new StreamReader(stream))
                                {
                                    string receivedData = streamReader.ReadToEnd();

                                    // The preset list and any server error both come from this
                                    // body, and error and errorString are copied into the result.
                                    result.Response = Utility.FromJson<GetPresetsPtzResponse>(receivedData);
                                    result.Error = result.Response.error;
                                    result.ErrorMessage = result.Response.errorString;
                                }
                            }

                            response.Close();
                        }
                        catch (WebException webException)
                        {
                            if (webException.Status == WebExceptionStatus.ProtocolError)
                            {
                                // The WebExceptionStatus value set here is replaced by the HTTP
                                // status code when the server's response is attached.
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;

                                if (webException.Response != null)
                                    switch ((webException.Response as HttpWebResponse).StatusCode)
                                    {
                                        default:
                                            var http_response = webException.Response as HttpWebResponse;
                                            // Closing the error response releases its connection,
                                            // as the success path does.
                                            result.Error = (int)http_response.StatusCode;
                                            http_response.Close();
                                            break;
                                    }
                            }
                            else if (webException.Status != WebExceptionStatus.RequestCanceled)
                            {
                                result.Error = (int)webException.Status;
                                result.ErrorMessage = webException.Message;
                            }
                        }
                        catch (Exception exception)
                        {
                            result.Error = (int)WaveHttpResponse.OtherException;
                            result.ErrorMessage = exception.Message;
                        }

                        allDone.Set();
                    }
                ), webRequest).AsyncWaitHandle,
                new WaitOrTimerCallback(
                    delegate (object state, bool timedOut)
                    {
                        // Only a real timeout records anything. The normal path already released
                        // the waiting thread.
                        if (timedOut)
                        {
                            result.Error = (int)WaveHttpResponse.Timeout;
                            result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                            HttpWebRequest request = (state as HttpWebRequest);
                            if (request != null)
                            {
                                request.Abort();
                            }

                            allDone.Set();
                        }
                    }
                ), webRequest, ConnectionTimeout * 2, true
            );

            // Blocks until one of the two callbacks sets the event.
            allDone.WaitOne();
            webRequest = null;

            return result;
        }

        /// <summary>
        /// Task-based twin of GetPresetsPtz that uses the HttpClient flow of the other async
        /// methods and returns GetPresetsPtzResult.
        /// </summary>
        public async Task<GetPresetsPtzResult> GetPresetsPtzAsync(string cameraId)
        {
            GetPresetsPtzResult result = new GetPresetsPtzResult();

            string requestURI = "api/ptz";
            string getParams = "";
            // Same two parameters as the blocking version, so both send the same query.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "GetPresetsPtzCommand" },
            };

            // Always taken with two entries, so the query always begins with "?".
            if (parameters.Count() > 0)
            {
                getParams = getParams + "?" + string.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            var baseUri = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            var relativeUri = new Uri(requestURI + getParams, UriKind.Relative);
            var finalUri = new UriBuilder(new Uri(baseUri, relativeUri));

            HttpClientHandler handler = new HttpClientHandler
            {
                UseDefaultCredentials = true
            };

            HttpClient client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // The milliseconds value is cut to whole seconds. For example, 3999 becomes 3
                // seconds.
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);

                var response = await client.GetAsync(finalUri.ToString());
                // Any non-2xx status throws here, and the body is not read in that case.
                response.EnsureSuccessStatusCode();

                var server = response.Headers.Server;
                if (server != null) result.Server = server.ToString();

                var receivedData = response.Content.ReadAsStringAsync().Result;

                // A body that fails to deserialize, or that yields null, ends in the general catch
                // with its HResult.
                result.Response = Utility.FromJson<GetPresetsPtzResponse>(receivedData);
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (HttpRequestException wrex)
            {
                result.Error = wrex.HResult;
                result.ErrorMessage = wrex.Message;
                if (wrex.InnerException != null) result.ErrorMessage = result.ErrorMessage + Environment.NewLine + wrex.InnerException.Message;

                // The sorted enum scan picks the smallest defined status between 200 and 505 that
                // occurs as digits in the message text.
                foreach (WaveApiResultError erCode in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    string code = ((int)erCode).ToString();
                    if (result.ErrorMessage.Contains(code))
                    {
                        result.Error = (int)erCode;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                result.Error = (int)WaveHttpResponse.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception exception)
            {
                result.Error = exception.HResult;
                result.ErrorMessage = exception.Message;
            }

            // Runs after success or any caught failure and disposes the client together with its
            // handler.
            client.Dispose();

            // The result carries either the preset list with any server error, or the
            // transport-level error recorded by the catches.
            return result;
        }
    }
}
