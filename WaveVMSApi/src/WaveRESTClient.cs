/*
 * Sends HTTP requests to the host formed from UriScheme and HostAddress: a GET of the site root,
 * and creating or deleting layout records. Each call fills a result object with the response's
 * Server header, an error code and message, and, for creation, the deserialized response body. The
 * HttpWebRequest variants start the request asynchronously and register its wait handle on the
 * thread pool with ConnectionTimeout as the limit. Either the completion callback or the timeout
 * callback sets a ManualResetEvent that the calling thread blocks on, and both callbacks write to
 * the same result object. The HttpClient variants use a fresh client with default credentials per
 * call and turn exceptions into error codes. Only the layout calls send an Authorization header
 * built from GetAuthScheme and GetAuthorizationParam.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    using RESTResponse = System.Net.Http.HttpResponseMessage;
    using RESTRequest = System.Net.Http.HttpRequestMessage;

    public partial class WaveRESTClient : IDisposable
    {
        private string[] _Version = new string[] { "4", "3"};

        /// <summary>
        /// Blocks the caller until a GET of the host root either finishes or times out. It sends no
        /// Authorization header, and it reports only the Server header or an error.
        /// </summary>
        public WaveResult getWebHome()
        {
            WaveResult result = new WaveResult();
            string reqType = "GET";
            string reqPath = "";
            string reqQueries = "";

            // The dictionary is a copy of an empty one, so Count is 0 and no query string is
            // added. Entries would be joined without URL encoding, so a=1 and b=2 would give
            // "?a=1&b=2".
            Dictionary<string, string> reqQueryParams = new Dictionary<string, string>(new Dictionary<string, string>());
            if (reqQueryParams.Count() > 0)
            {
                reqQueries += "?" + string.Join("&", reqQueryParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri uriBase = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            Uri uriRelative = new Uri(reqPath + reqQueries, UriKind.Relative);
            Uri uri = new Uri(uriBase, uriRelative);
            string requestUri = new UriBuilder(uri).ToString();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUri);

            request.Method = reqType;
            request.Credentials = CredentialCache.DefaultCredentials;

            // These properties govern synchronous use of the request. The asynchronous
            // BeginGetResponse below is bounded by the registered wait that follows, not by
            // Timeout.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            request.KeepAlive = true;

            // Starts unsignaled. Only the completion callback or the timeout callback sets it, and
            // the method's thread waits on it before reading the result.
            var allDone = new ManualResetEvent(false);
            // BeginGetResponse runs the lambda when the response arrives, with request passed as
            // its state. Its AsyncWaitHandle is registered so that the second lambda runs once,
            // since executeOnlyOnce is true: either when the handle is signaled, with timedOut
            // false, or after ConnectionTimeout elapses, with timedOut true.
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetResponse(asyncResult =>
                {
                    // The request passed as state to BeginGetResponse comes back here, and
                    // EndGetResponse must be called on that same instance.
                    var myRequest = (HttpWebRequest)asyncResult.AsyncState;
                    try
                    {
                        using (HttpWebResponse response = (HttpWebResponse)myRequest.EndGetResponse(asyncResult))
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                // Only the Server header is copied into the result. The body is
                                // read to the end before the response is closed.
                                result.Server = response.Headers["Server"];
                                using (StreamReader sr = new StreamReader(responseStream))
                                {
                                    string responseData = sr.ReadToEnd();
                                }
                            }
                            response.Close();
                        }
                    }
                    catch (WebException we)
                    {
                        // ProtocolError means the server answered with a non-success status. The
                        // enum status is recorded first and then replaced by the HTTP status code,
                        // for example 404, whenever a response object is attached. Closing that
                        // response releases its connection.
                        if (we.Status == WebExceptionStatus.ProtocolError)
                        {
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                            if (we.Response != null)
                            {
                                var webResponse = we.Response as HttpWebResponse;
                                result.Error = (int)webResponse.StatusCode;
                                we.Response.Close();
                            }
                        }
                        else if (we.Status != WebExceptionStatus.RequestCanceled)
                        {
                            // RequestCanceled is skipped because it is what EndGetResponse throws
                            // after the timeout callback calls Abort. Skipping it keeps the
                            // Timeout code already stored from being overwritten.
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any other failure, such as reading the stream, is reported with the
                        // generic Error code and the exception text.
                        result.Error = (int)WaveApiResultError.Error;
                        result.ErrorMessage = e.Message;
                    }

                    // This runs on every completion path, including after an abort. Setting an
                    // already-set ManualResetEvent has no further effect.
                    allDone.Set();

                }, request).AsyncWaitHandle,
                (state, timedOut) =>
                {
                    // When the handle is signaled in time, timedOut is false and this callback
                    // does nothing, because the completion lambda has already set allDone.
                    if (timedOut)
                    {
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        HttpWebRequest webRequest = state as HttpWebRequest;

                        if (webRequest != null)
                        {
                            // Aborting makes the pending BeginGetResponse complete with a
                            // RequestCanceled WebException. That path skips the error fields, so
                            // the Timeout values stay in place.
                            webRequest.Abort();
                        }

                        allDone.Set();
                    }
                }, request, ConnectionTimeout, true);
            // After this returns, result holds whatever the callbacks wrote: Server on success, or
            // Error and ErrorMessage.
            allDone.WaitOne();
            request = null;
            return result;
        }

        /// <summary>
        /// Does the same GET of the host root through HttpClient and awaits it instead of blocking
        /// on an event.
        /// </summary>
        public async Task<WaveResult> getWebHomeAsync()
        {
            WaveResult result = new WaveResult();

            string reqPath = "";
            string reqQueries = "";

            Dictionary<string, string> reqQueryParams = new Dictionary<string, string>(new Dictionary<string, string>());
            if (reqQueryParams.Count() > 0)
            {
                reqQueries += "?" + string.Join("&", reqQueryParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri uriBase = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            Uri uriRelative = new Uri(reqPath + reqQueries, UriKind.Relative);
            UriBuilder uriBuilder = new UriBuilder(new Uri(uriBase, uriRelative));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(handler);
            try
            {
                // Integer division truncates to whole seconds, so a _ConnectionTimeout of 2500
                // gives a 2 second client timeout.
                client.Timeout = new TimeSpan(0, 0, (_ConnectionTimeout / 1000));
                // A non-2xx status throws HttpRequestException here, so the Server header is read
                // only from successful responses.
                RESTResponse response_message = (await client.GetAsync(uriBuilder.ToString())).EnsureSuccessStatusCode();
                var server_headers = response_message.Headers.Server;
                if (server_headers != null) result.Server = server_headers.ToString();
                // The body is read by blocking on the task, and nothing from it is kept in the
                // result.
                string response_data = response_message.Content.ReadAsStringAsync().Result;
            }
            catch (HttpRequestException ex)
            {
                // Error starts as the exception's HResult and changes only if the loop below finds
                // a status number in the message text.
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null) result.ErrorMessage += (Environment.NewLine + ex.InnerException.Message);
                // Enum.GetValues returns members sorted by value, so the lowest member between 200
                // and 505 whose digits appear anywhere in the message wins. For example, "Response
                // status code does not indicate success: 404 (Not Found)." sets Error to 404 if
                // the enum defines a member with that value. The match is by substring, so digits
                // elsewhere in the inner message also count.
                foreach (WaveApiResultError error in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                { // (200 ~ 503) 與 504 Gateway Timeout、505 HTTP Version Not Supported
                    string ms = ((int)error).ToString();
                    if (result.ErrorMessage.Contains(ms))
                    {
                        result.Error = (int)error;
                        break; //force break
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // HttpClient reports its own Timeout expiry as a TaskCanceledException, which
                // becomes the library's Timeout code and message.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // Disposing the client also disposes the handler it was built with. Every exception is
            // caught above, so this line is reached on each path that returns normally.
            client.Dispose();
            return result;
        }

        #region Layout

        /// <summary>
        /// Posts the layout as JSON in two asynchronous stages, getting the request stream and then
        /// the response. Each stage has its own ConnectionTimeout wait, and the caller blocks until
        /// one of them signals allDone.
        /// </summary>
        public GetLayoutRecordResult CreateLayoutRecord(CreateLayoutDto reqData)
        {
            GetLayoutRecordResult result = new GetLayoutRecordResult();
            string reqType = "POST";
            string reqPath = MakeUriPath("layouts");
            string reqQueries = "";
            // The body is serialized once here and captured by the stream callback, which encodes
            // it as UTF-8.
            string reqBody = Utility.ToJson<CreateLayoutDto>(reqData);

            Dictionary<string, string> reqQueryParams = new Dictionary<string, string>(new Dictionary<string, string>());
            if (reqQueryParams.Count() > 0)
            {
                reqQueries += "?" + string.Join("&", reqQueryParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri uriBase = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            Uri uriRelative = new Uri(reqPath + reqQueries, UriKind.Relative);
            Uri uri = new Uri(uriBase, uriRelative);
            string requestUri = new UriBuilder(uri).ToString();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUri);
            request.Method = reqType;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header value is the scheme and the parameter joined by one space, so "X" and "Y"
            // give "X Y".
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            var allDone = new ManualResetEvent(false);
            // The outer registered wait covers only obtaining the request stream. The inner one,
            // registered inside that callback, covers the response, so the total wait can reach
            // about twice ConnectionTimeout.
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetRequestStream(asyncResult1 =>
                {
                    var myRequest = (HttpWebRequest)asyncResult1.AsyncState;
                    try
                    {
                        using (var postStream = myRequest.EndGetRequestStream(asyncResult1))
                        {
                            // The byte count rather than the string length is written, which
                            // matters when the JSON holds characters that take several UTF-8
                            // bytes.
                            var byteArray = System.Text.Encoding.UTF8.GetBytes(reqBody);
                            postStream.Write(byteArray, 0, byteArray.Length);
                            // Closing the stream completes the body before BeginGetResponse starts
                            // the second stage, and myRequest is passed on as that stage's state.
                            postStream.Close();
                        }

                        // Wait for the response  
                        ThreadPool.RegisterWaitForSingleObject(
                            myRequest.BeginGetResponse(asyncResult2 =>
                            {
                                var myRequest2 = (HttpWebRequest)asyncResult2.AsyncState;
                                try
                                {
                                    using (HttpWebResponse response = (HttpWebResponse)myRequest2.EndGetResponse(asyncResult2))
                                    {
                                        using (Stream responseStream = response.GetResponseStream())
                                        {
                                            result.Server = response.Headers["Server"];
                                            using (StreamReader sr = new StreamReader(responseStream))
                                            {
                                                string responseData = sr.ReadToEnd();
                                                // On success the response JSON is parsed into
                                                // result.Response. A parse failure falls to the
                                                // generic catch below with the Error code.
                                                result.Response = Utility.FromJson<GetLayoutRecordResponse>(responseData);
                                            }
                                        }
                                        response.Close();
                                    }
                                }
                                catch (WebException we)
                                {
                                    // This follows the same rules as the GET above: the HTTP
                                    // status replaces the enum status when a response exists, and
                                    // RequestCanceled from an abort leaves the Timeout values in
                                    // place.
                                    if (we.Status == WebExceptionStatus.ProtocolError)
                                    {
                                        result.Error = (int)we.Status;
                                        result.ErrorMessage = we.Message;
                                        if (we.Response != null)
                                        {
                                            var webResponse = we.Response as HttpWebResponse;
                                            result.Error = (int)webResponse.StatusCode;
                                            we.Response.Close();
                                        }
                                    }
                                    else if (we.Status != WebExceptionStatus.RequestCanceled)
                                    {
                                        result.Error = (int)we.Status;
                                        result.ErrorMessage = we.Message;
                                    }
                                }
                                catch (Exception e)
                                {
                                    result.Error = (int)WaveApiResultError.Error;
                                    result.ErrorMessage = e.Message;
                                }

                                allDone.Set();
                            }, myRequest).AsyncWaitHandle,
                            (state1, timedOut1) =>
                            {
                                // Fires only if the response does not arrive within
                                // ConnectionTimeout after the body was written. It aborts the
                                // request and releases the caller.
                                if (timedOut1)
                                {
                                    result.Error = (int)WaveApiResultError.Timeout;
                                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                                    HttpWebRequest webRequest1 = state1 as HttpWebRequest;

                                    if (webRequest1 != null)
                                    {
                                        webRequest1.Abort();
                                    }

                                    allDone.Set();
                                }
                            }, myRequest, ConnectionTimeout, true);
                    }
                    catch (Exception e)
                    {
                        // A failure getting or writing the request stream, or registering the
                        // second wait, lands here. This path must set allDone itself, because the
                        // inner callbacks that would otherwise set it never ran.
                        result.Error = e.HResult;
                        result.ErrorMessage = e.Message;
                        allDone.Set();
                    }

                }, request).AsyncWaitHandle,
                (state, timedOut) =>
                {
                    // Fires only when the request stream is not obtained in time. In that case the
                    // response stage was never started.
                    if (timedOut)
                    {
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        HttpWebRequest webRequest = state as HttpWebRequest;

                        if (webRequest != null)
                        {
                            webRequest.Abort();
                        }

                        allDone.Set();
                    }
                }, request, ConnectionTimeout, true);
            // The thread blocks here until whichever callback finishes first sets the event.
            allDone.WaitOne();
            request = null;
            return result;
        }

        /// <summary>
        /// Same request as CreateLayoutRecord, but through HttpClient, and blocking on the task
        /// rather than on a wait handle.
        /// </summary>
        public GetLayoutRecordResult CreateLayoutRecordClient(CreateLayoutDto reqData)
        {
            // Error stays at the result's default value unless one of the catch blocks below
            // assigns it.
            GetLayoutRecordResult result = new GetLayoutRecordResult();
            string reqPath = MakeUriPath("layouts");
            string reqQueries = "";
            string reqBody = Utility.ToJson(reqData);

            Dictionary<string, string> reqQueryParams = new Dictionary<string, string>(new Dictionary<string, string>());
            if (reqQueryParams.Count() > 0)
            {
                reqQueries += "?" + string.Join("&", reqQueryParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri uriBase = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            Uri uriRelative = new Uri(reqPath + reqQueries, UriKind.Relative);
            UriBuilder uriBuilder = new UriBuilder(new Uri(uriBase, uriRelative));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            // This client and handler live only for this call and are disposed before the method
            // returns.
            HttpClient client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // The Authorization value is set through AuthenticationHeaderValue, which is sent
                // as scheme, a space, then the parameter.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());

                // Like getWebHomeAsync, the limit is whole seconds taken from milliseconds by
                // integer division.
                client.Timeout = new TimeSpan(0, 0, (_ConnectionTimeout / 1000));

                var content = new StringContent(reqBody, System.Text.Encoding.UTF8, "application/json");
                // GetResult blocks without wrapping failures in AggregateException, so the
                // HttpRequestException and TaskCanceledException handlers below apply.
                var response_message = client.PostAsync(uriBuilder.ToString(), content).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                var server_headers = response_message.Headers.Server;
                if (server_headers != null) result.Server = server_headers.ToString();
                // The body is read by blocking on the task, and the caller's thread is held until
                // it completes.
                var response_data = response_message.Content.ReadAsStringAsync().Result;
                result.Response = Utility.FromJson<GetLayoutRecordResponse>(response_data);
            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null) result.ErrorMessage += (Environment.NewLine + ex.InnerException.Message);
                // This uses the same status-code search as getWebHomeAsync: the lowest matching
                // enum value between 200 and 505 found in the message text wins.
                foreach (WaveApiResultError error in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                { // (200 ~ 503) 與 504 Gateway Timeout、505 HTTP Version Not Supported
                    string ms = ((int)error).ToString();
                    if (result.ErrorMessage.Contains(ms))
                    {
                        result.Error = (int)error;
                        break; //force break
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // Clearing the local after Dispose has no effect outside this method.
            client.Dispose();
            client = null;
            return result;
        }

        /// <summary>
        /// Awaits the same JSON POST that CreateLayoutRecordClient performs. Its results and error
        /// codes are the same, but no thread is blocked.
        /// </summary>
        public async Task<GetLayoutRecordResult> CreateLayoutRecordAsync(CreateLayoutDto reqData)
        {
            GetLayoutRecordResult result = new GetLayoutRecordResult();
            string reqPath = MakeUriPath("layouts");
            string reqQueries = "";
            string reqBody = Utility.ToJson(reqData);

            Dictionary<string, string> reqQueryParams = new Dictionary<string, string>(new Dictionary<string, string>());
            if (reqQueryParams.Count() > 0)
            {
                reqQueries += "?" + string.Join("&", reqQueryParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri uriBase = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            Uri uriRelative = new Uri(reqPath + reqQueries, UriKind.Relative);
            UriBuilder uriBuilder = new UriBuilder(new Uri(uriBase, uriRelative));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());

                client.Timeout = new TimeSpan(0, 0, (_ConnectionTimeout / 1000));

                var content = new StringContent(reqBody, System.Text.Encoding.UTF8, "application/json");
                // PostAsync is awaited, so a timeout surfaces directly as TaskCanceledException,
                // and a non-success status throws from EnsureSuccessStatusCode.
                RESTResponse response_message = (await client.PostAsync(uriBuilder.ToString(), content)).EnsureSuccessStatusCode();
                var server_headers = response_message.Headers.Server;
                if (server_headers != null) result.Server = server_headers.ToString();
                // Unlike the blocking variants, the body read is awaited too before it is
                // deserialized into result.Response.
                string response_data = await response_message.Content.ReadAsStringAsync();
                result.Response = Utility.FromJson<GetLayoutRecordResponse>(response_data);
            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null) result.ErrorMessage += (Environment.NewLine + ex.InnerException.Message);
                foreach (WaveApiResultError error in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                { // (200 ~ 503) 與 504 Gateway Timeout、505 HTTP Version Not Supported
                    string ms = ((int)error).ToString();
                    if (result.ErrorMessage.Contains(ms))
                    {
                        result.Error = (int)error;
                        break; //force break
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Sends a DELETE for one layout and blocks until it completes or ConnectionTimeout
        /// elapses. Only the Server header and error fields are reported.
        /// </summary>
        public WaveResult DeleteLayoutRecord(string layoutId)
        {
            WaveResult result = new WaveResult();
            string reqType = "DELETE";
            // layoutId is passed to MakeUriPath as a second segment after "layouts".
            string reqPath = MakeUriPath("layouts", layoutId);
            string reqQueries = "";

            Dictionary<string, string> reqQueryParams = new Dictionary<string, string>(new Dictionary<string, string>());
            // With this one entry the relative URI ends in "?_format=JSON".
            reqQueryParams.Add("_format", "JSON");
            if (reqQueryParams.Count() > 0)
            {
                reqQueries += "?" + string.Join("&", reqQueryParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri uriBase = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            Uri uriRelative = new Uri(reqPath + reqQueries, UriKind.Relative);
            Uri uri = new Uri(uriBase, uriRelative);
            string requestUri = new UriBuilder(uri).ToString();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUri);

            request.Method = reqType;
            request.Credentials = CredentialCache.DefaultCredentials;

            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            var allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetResponse(asyncResult =>
                {
                    var myRequest = (HttpWebRequest)asyncResult.AsyncState;
                    try
                    {
                        using (HttpWebResponse response = (HttpWebResponse)myRequest.EndGetResponse(asyncResult))
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                result.Server = response.Headers["Server"];
                                using (StreamReader sr = new StreamReader(responseStream))
                                {
                                    // The response body is drained but not parsed, so a successful
                                    // delete leaves only Server set in the result.
                                    string responseData = sr.ReadToEnd();
                                }
                            }
                            response.Close();
                        }
                    }
                    catch (WebException we)
                    {
                        if (we.Status == WebExceptionStatus.ProtocolError)
                        {
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                            if (we.Response != null)
                            {
                                var webResponse = we.Response as HttpWebResponse;
                                result.Error = (int)webResponse.StatusCode;
                                we.Response.Close();
                            }
                        }
                        else if (we.Status != WebExceptionStatus.RequestCanceled)
                        {
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                        }
                    }
                    catch (Exception e)
                    {
                        result.Error = (int)WaveApiResultError.Error;
                        result.ErrorMessage = e.Message;
                    }

                    allDone.Set();

                }, request).AsyncWaitHandle,
                (state, timedOut) =>
                {
                    if (timedOut)
                    {
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        HttpWebRequest webRequest = state as HttpWebRequest;

                        if (webRequest != null)
                        {
                            webRequest.Abort();
                        }

                        allDone.Set();
                    }
                }, request, ConnectionTimeout, true);
            // Blocks until the completion callback or the timeout callback sets the event. After
            // that, result holds the outcome of the delete.
            allDone.WaitOne();
            request = null;
            return result;
        }
        #endregion
    }
}
