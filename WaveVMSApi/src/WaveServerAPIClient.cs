/*
 * Calls a server's HTTP API to list cameras and to create events, and offers each call in a
 * blocking form and an async form. Every method assembles its address the same way: `UriScheme`
 * plus "://" plus `HostAddress` as the base, with a relative path and query string resolved
 * against it. The blocking methods start an `HttpWebRequest` with Begin/End calls, bound it with a
 * thread-pool timed wait, and park the caller on a `ManualResetEvent` until a callback signals it.
 * The async methods use a short-lived `HttpClient` instead. Failures caught during the exchange
 * are reported through `Error` and `ErrorMessage` on the returned result instead of being
 * rethrown.
 */
using System;
using System.Text;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WaveVMSApi
{
    public partial class WaveServerAPIClient : IDisposable
    {
        private string[] _Version;

        /// <summary>
        /// Blocks the calling thread until the camera list arrives, the request fails, or the timed
        /// wait expires, and then returns the filled result.
        /// </summary>
        public getCamerasExResult getCamerasEx(string id)
        {
            getCamerasExResult result = new getCamerasExResult();
            var method = "GET";
            var uriPath = "ec2/getCamerasEx";
            var query = "";

            // A blank or whitespace `id` adds no parameter, so the request goes to
            // "ec2/getCamerasEx" with no query string; "abc" gives "ec2/getCamerasEx?id=abc", with
            // the value appended unescaped.
            var queryParams = new Dictionary<string, string>();
            if (!String.IsNullOrWhiteSpace(id))
            {
                queryParams.Add("id", id);
            }

            if(queryParams.Count() > 0)
            {
                query = query + "?" + String.Join("&", queryParams.Select(x => (x.Key + "=" + x.Value)));
            }

            var serviceUri = new System.Uri(String.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            var apiUri = new System.Uri(uriPath + query, UriKind.Relative);
            var uri = new Uri(serviceUri, apiUri);
            var uriB = new UriBuilder(uri);
            var req = (HttpWebRequest)WebRequest.Create(uriB.ToString());
            req.Method = method;
            req.Credentials = CredentialCache.DefaultCredentials;
            // `HttpWebRequest` reads these three timeouts as milliseconds, so `_ConnectionTimeout`
            // is used here in milliseconds.
            req.Timeout = _ConnectionTimeout;
            req.ContinueTimeout = _ConnectionTimeout;
            req.ReadWriteTimeout = _ConnectionTimeout;
            req.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header is the scheme and the parameter from the auth helpers, joined by one
            // space.
            req.Headers.Add("Authorization", $"{GetAuthScheme()} {GetAuthorizationParam()}");
            // Starts unsignalled; the calling thread waits on it, and whichever callback finishes
            // first (response or timeout) sets it.
            var allDone = new System.Threading.ManualResetEvent(false);

            // `BeginGetResponse` runs the completion delegate on a pool thread, and its wait
            // handle is registered below so that a second delegate fires if it is not signalled
            // within `ConnectionTimeout * 2` milliseconds; `executeOnlyOnce` is true, so that
            // delegate runs once, either on completion or on timeout.
            System.Threading.ThreadPool.RegisterWaitForSingleObject(req.BeginGetResponse(delegate (IAsyncResult asyncResult) {
                var request = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    var response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                    using (var streamResp = response.GetResponseStream())
                    {
                        // The `Server` header is copied before the body is read, so it is set even
                        // if JSON parsing then throws into the generic catch.
                        result.Server = response.Headers["Server"];
                        using (var streamReader = new System.IO.StreamReader(streamResp))
                        {
                            var results = streamReader.ReadToEnd();
                            result.Cameras = Utility.FromJson<getCameraExDto[]>(results);
                        }
                    }
                    response.Close();
                }
                catch (WebException ex)
                {
                    // For an HTTP error reply, `Error` first gets the `WebExceptionStatus` code
                    // and is then replaced by the HTTP status code when a response is attached; a
                    // 404 reply, for example, ends with `Error` 404.
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                        if (ex.Response != null)
                        {
                            var httpResponse = ex.Response as HttpWebResponse;
                            result.Error = (int)httpResponse.StatusCode;
                            ex.Response.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        // A cancelled request is skipped here because `Abort` in the timeout
                        // delegate raises exactly that status; skipping it keeps the Timeout error
                        // that the delegate already wrote.
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }
                }
                catch (Exception ex)
                {
                    // Anything that is not a `WebException`, such as a JSON parsing failure, is
                    // reported as `Unknown` with the exception text.
                    result.Error = (int)WaveApiResultError.Unknown;
                    result.ErrorMessage = ex.Message;
                }
                // Runs after every path through the try and catch blocks, so the waiting caller is
                // released whether the call succeeded or failed.
                allDone.Set();
            }, req).AsyncWaitHandle, new System.Threading.WaitOrTimerCallback(delegate (object state, bool timedOut) {
                // When `timedOut` is false the request already completed and its own delegate
                // signals the event, so nothing is done here.
                if (timedOut)
                {
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    var request = state as HttpWebRequest;
                    if (request != null)
                    {
                        // Aborting makes the pending `EndGetResponse` throw, which is why the
                        // completion delegate may also run after a timeout.
                        request.Abort();
                    }
                    allDone.Set();
                }
            }), req, ConnectionTimeout * 2, true);

            // Returns only after one of the delegates has set the event; the result object is
            // shared with those delegates and filled by them.
            allDone.WaitOne();
            req = null;

            return result;
        }

        /// <summary>
        /// Builds the same address as `getCamerasEx`, but sends the request through an `HttpClient`
        /// that is created and disposed on every call.
        /// </summary>
        public async System.Threading.Tasks.Task<getCamerasExResult> getCamerasExAsync(string id)
        {
            getCamerasExResult result = new getCamerasExResult();
            var uriPath = "ec2/getCamerasEx";
            var query = "";
            var queryParams = new Dictionary<string, string>();
            if (!String.IsNullOrWhiteSpace(id))
            {
                queryParams.Add("id", id);
            }

            if (queryParams.Count() > 0)
            {
                query = query + "?" + String.Join("&", queryParams.Select(x => (x.Key + "=" + x.Value)));
            }

            var serviceUri = new System.Uri(String.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            var apiUri = new System.Uri(uriPath + query, UriKind.Relative);
            var uri = new Uri(serviceUri, apiUri);
            var uriB = new UriBuilder(uri);

            // `UseDefaultCredentials` plays the role that `CredentialCache.DefaultCredentials`
            // plays in the blocking version.
            var handler = new System.Net.Http.HttpClientHandler();
            handler.UseDefaultCredentials = true;
            var client = new System.Net.Http.HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Converts milliseconds to whole seconds by integer division, so 5000 gives 5 s
                // and 2500 gives 2 s.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                // `EnsureSuccessStatusCode` turns any non-2xx reply into an
                // `HttpRequestException`, which is handled by the first catch below.
                var res = (await client.GetAsync(uriB.ToString())).EnsureSuccessStatusCode();
                var server = res.Headers.Server;
                if (server != null)
                {
                    result.Server = server.ToString();
                }
                // `.Result` waits synchronously for the body inside this async method.
                var body = res.Content.ReadAsStringAsync().Result;
                result.Cameras = Utility.FromJson<getCameraExDto[]>(body);
            }
            catch (System.Net.Http.HttpRequestException ex)
            {
                // Starts with the exception's `HResult` and message, appending the inner
                // exception's message on a new line when there is one.
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }
                // Gets the members of `WaveApiResultError` whose numeric values fall between 200
                // and 505, the HTTP status range, to look for them in the message text.
                var foo = System.Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x) >= 200 && ((int)x) <= 505).ToList();
                foreach (var e in foo)
                {
                    var match = ((int)e).ToString();
                    // The first member whose number appears anywhere in the message wins; if the
                    // message contains "401" and the enum has a member with that value, `Error`
                    // becomes 401; with no match `Error` keeps the `HResult`.
                    if (result.ErrorMessage.Contains(match))
                    {
                        result.Error = (int)e;
                        break;
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // `HttpClient` reports an expired `Timeout` as a `TaskCanceledException`, so that
                // case is mapped to the Timeout error and its dictionary message.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                result.Error = (int)WaveApiResultError.Unknown;
                result.ErrorMessage = ex.Message;
            }
            // Every exception in the try block is caught, so this line is reached on every
            // outcome; disposing the client also disposes the handler it was given.
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Sends the event fields as query parameters on a GET request and authenticates with an
        /// `auth` parameter rather than an Authorization header.
        /// </summary>
        public CreateEventResult getCreateEvent(CreateEventRequest reqData)
        {
            var result = new CreateEventResult();
            var method = "GET";
            var uriPath = "api/createEvent";
            var query = "";


            // Only fields that are not null, empty or whitespace are sent, so an empty request
            // still carries the `auth` parameter alone.
            var queryParams = new Dictionary<string, string>();
            if (!String.IsNullOrWhiteSpace(reqData.event_type))
            {
                queryParams.Add("event_type", reqData.event_type);
            }
            if (!String.IsNullOrWhiteSpace(reqData.eventResourceId))
            {
                queryParams.Add("eventResourceId", reqData.eventResourceId);
            }
            if (!String.IsNullOrWhiteSpace(reqData.timestamp))
            {
                queryParams.Add("timestamp", reqData.timestamp);
            }
            if (!String.IsNullOrWhiteSpace(reqData.source))
            {
                queryParams.Add("source", reqData.source);
            }
            if (!String.IsNullOrWhiteSpace(reqData.caption))
            {
                queryParams.Add("caption", reqData.caption);
            }
            if (!String.IsNullOrWhiteSpace(reqData.description))
            {
                queryParams.Add("description", reqData.description);
            }
            if (!String.IsNullOrWhiteSpace(reqData.metadata))
            {
                queryParams.Add("metadata", reqData.metadata);
            }
            if (!String.IsNullOrWhiteSpace(reqData.state))
            {
                queryParams.Add("state", reqData.state);
            }
            if (!String.IsNullOrWhiteSpace(reqData.reasonCode))
            {
                queryParams.Add("reasonCode", reqData.reasonCode);
            }
            if (!String.IsNullOrWhiteSpace(reqData.inputPortId))
            {
                queryParams.Add("inputPortId", reqData.inputPortId);
            }
            if (!String.IsNullOrWhiteSpace(reqData.analyticsEngineId))
            {
                queryParams.Add("analyticsEngineId", reqData.analyticsEngineId);
            }
            // The key is made for the GET method; `auth` is always added, so the query is never
            // empty and the count check below always passes.
            queryParams.Add("auth", CreateAuthKeyString(method));

            if (queryParams.Count() > 0)
            {
                // Each value is percent-encoded, so a caption "door open" is sent as
                // "caption=door%20open".
                query = query + "?" + String.Join("&", queryParams.Select(x => (x.Key + "=" + Uri.EscapeDataString(x.Value))));
            }

            var serviceUri = new System.Uri(String.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            var apiUri = new System.Uri(uriPath + query, UriKind.Relative);
            var uri = new Uri(serviceUri, apiUri);
            var uriB = new UriBuilder(uri);
            var req = (HttpWebRequest)WebRequest.Create(uriB.ToString());
            req.Method = method;
            req.Credentials = CredentialCache.DefaultCredentials;
            req.Timeout = _ConnectionTimeout;
            req.ContinueTimeout = _ConnectionTimeout;
            req.ReadWriteTimeout = _ConnectionTimeout;
            var allDone = new System.Threading.ManualResetEvent(false);

            // Uses the same begin, timed wait, and event pattern as `getCamerasEx`, with a
            // `ConnectionTimeout * 2` limit.
            System.Threading.ThreadPool.RegisterWaitForSingleObject(req.BeginGetResponse(delegate (IAsyncResult asyncResult) {
                var request = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    var response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                    using (var streamResp = response.GetResponseStream())
                    {
                        result.Server = response.Headers["Server"];
                        using (var streamReader = new System.IO.StreamReader(streamResp))
                        {
                            var results = streamReader.ReadToEnd();
                            result.Response = Utility.FromJson<CreateEventResponse>(results);
                        }
                    }
                    response.Close();
                }
                catch (Exception ex)
                {
                    // Every failure, including the `WebException` raised by an abort after
                    // timeout, writes its `HResult` and message, and any error response attached
                    // to a `WebException` is closed.
                    result.Error = ex.HResult;
                    result.ErrorMessage = ex.Message;
                    (ex as WebException)?.Response?.Close();
                }
                allDone.Set();
            }, req).AsyncWaitHandle, new System.Threading.WaitOrTimerCallback(delegate (object state, bool timedOut) {
                if (timedOut)
                {
                    // A timeout is reported as error 1 with a fixed message, and the request is
                    // aborted so that its pending callback ends.
                    result.Error = 1;
                    result.ErrorMessage = "Unable to connect to the remote server";
                    var request = state as HttpWebRequest;
                    if (request != null)
                    {
                        request.Abort();
                    }
                    allDone.Set();
                }
            }), req, ConnectionTimeout * 2, true);

            // Waits for either delegate; the result shared with them is returned once the event is
            // set.
            allDone.WaitOne();
            req = null;

            return result;
        }

        /// <summary>
        /// Async form of `getCreateEvent` that uses `HttpClient`, sending both the `auth` query
        /// parameter and an Authorization header.
        /// </summary>
        public async System.Threading.Tasks.Task<CreateEventResult> getCreateEventAsync(CreateEventRequest reqData)
        {
            var result = new CreateEventResult();
            var method = "GET";
            var uriPath = "api/createEvent";
            var query = "";

            var queryParams = new Dictionary<string, string>();
            if (!String.IsNullOrWhiteSpace(reqData.event_type))
            {
                queryParams.Add("event_type", reqData.event_type);
            }
            if (!String.IsNullOrWhiteSpace(reqData.eventResourceId))
            {
                queryParams.Add("eventResourceId", reqData.eventResourceId);
            }
            if (!String.IsNullOrWhiteSpace(reqData.timestamp))
            {
                queryParams.Add("timestamp", reqData.timestamp);
            }
            if (!String.IsNullOrWhiteSpace(reqData.source))
            {
                queryParams.Add("source", reqData.source);
            }
            if (!String.IsNullOrWhiteSpace(reqData.caption))
            {
                queryParams.Add("caption", reqData.caption);
            }
            if (!String.IsNullOrWhiteSpace(reqData.description))
            {
                queryParams.Add("description", reqData.description);
            }
            if (!String.IsNullOrWhiteSpace(reqData.metadata))
            {
                queryParams.Add("metadata", reqData.metadata);
            }
            if (!String.IsNullOrWhiteSpace(reqData.state))
            {
                queryParams.Add("state", reqData.state);
            }
            if (!String.IsNullOrWhiteSpace(reqData.reasonCode))
            {
                queryParams.Add("reasonCode", reqData.reasonCode);
            }
            if (!String.IsNullOrWhiteSpace(reqData.inputPortId))
            {
                queryParams.Add("inputPortId", reqData.inputPortId);
            }
            if (!String.IsNullOrWhiteSpace(reqData.analyticsEngineId))
            {
                queryParams.Add("analyticsEngineId", reqData.analyticsEngineId);
            }
            // As in the blocking form, `auth` is computed for "GET" and is always present, and all
            // values are escaped below.
            queryParams.Add("auth", CreateAuthKeyString(method));

            if (queryParams.Count() > 0)
            {
                query = query + "?" + String.Join("&", queryParams.Select(x => (x.Key + "=" + Uri.EscapeDataString(x.Value))));
            }

            var serviceUri = new System.Uri(String.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            var apiUri = new System.Uri(uriPath + query, UriKind.Relative);
            var uri = new Uri(serviceUri, apiUri);
            var uriB = new UriBuilder(uri);

            var handler = new System.Net.Http.HttpClientHandler();
            handler.UseDefaultCredentials = true;
            var client = new System.Net.Http.HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Same conversion from milliseconds to whole seconds as in `getCamerasExAsync`.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                var res = (await client.GetAsync(uriB.ToString())).EnsureSuccessStatusCode();
                var server = res.Headers.Server;
                if(server != null)
                {
                    result.Server = server.ToString();
                }
                // The body is read with `await` here, unlike in `getCamerasExAsync`.
                var body = await res.Content.ReadAsStringAsync();
                result.Response = Utility.FromJson<CreateEventResponse>(body);
            }
            catch (System.Threading.Tasks.TaskCanceledException ex)
            {
                // An expired `HttpClient` timeout arrives as a `TaskCanceledException`, which is
                // reported with its `HResult` and a fixed connection message.
                result.Error = ex.HResult;
                result.ErrorMessage = "Unable to connect to the remote server";
            }
            catch (Exception ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                // Other failures, including non-2xx replies from `EnsureSuccessStatusCode`, keep
                // `HResult` and message and are written to the console.
                System.Console.WriteLine(ex.ToString());
            }
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Sends the event as a JSON body on a POST, with `auth` in the query string, in two timed
        /// stages: first the request stream, then the response.
        /// </summary>
        public CreateEventResult postCreateEvent(CreateEventRequest reqData)
        {
            var result = new CreateEventResult();
            var method = "POST";
            var uriPath = "api/createEvent";
            var query = "";

            var queryParams = new Dictionary<string, string>();
            // The key is made for "POST", and its value is added to the query without escaping.
            queryParams.Add("auth", CreateAuthKeyString(method));

            if (queryParams.Count() > 0)
            {
                query = query + "?" + String.Join("&", queryParams.Select(x => (x.Key + "=" + x.Value)));
            }

            // Collects each field as a raw JSON value that is inserted as is between the braces
            // below.
            var parms = new Dictionary<string, string>();
            if (!String.IsNullOrWhiteSpace(reqData.event_type))
            {
                // Each value is wrapped in quotes exactly as given; only the caption and the
                // description are JSON-escaped.
                parms.Add("event_type", String.Format("\"{0}\"", reqData.event_type));
            }
            if (!String.IsNullOrWhiteSpace(reqData.eventResourceId))
            {
                parms.Add("eventResourceId", String.Format("\"{0}\"", reqData.eventResourceId));
            }
            if (!String.IsNullOrWhiteSpace(reqData.timestamp))
            {
                parms.Add("timestamp", String.Format("\"{0}\"", reqData.timestamp));
            }
            if (!String.IsNullOrWhiteSpace(reqData.source))
            {
                parms.Add("source", String.Format("\"{0}\"", reqData.source));
            }
            if (!String.IsNullOrWhiteSpace(reqData.caption))
            {
                // `Utility.ToJson` makes these values JSON string literals, so quotes or line
                // breaks inside them stay valid in the body.
                parms.Add("caption", Utility.ToJson(reqData.caption));
            }
            if (!String.IsNullOrWhiteSpace(reqData.description))
            {
                parms.Add("description", Utility.ToJson(reqData.description));
            }
            if (!String.IsNullOrWhiteSpace(reqData.metadata))
            {
                // `metadata` is inserted without quotes or escaping, so it must already be a JSON
                // value: `metadata` set to {"a":1} gives "metadata":{"a":1}.
                parms.Add("metadata", reqData.metadata);
            }
            if (!String.IsNullOrWhiteSpace(reqData.state))
            {
                parms.Add("state", String.Format("\"{0}\"", reqData.state));
            }
            if (!String.IsNullOrWhiteSpace(reqData.reasonCode))
            {
                parms.Add("reasonCode", String.Format("\"{0}\"", reqData.reasonCode));
            }
            if (!String.IsNullOrWhiteSpace(reqData.inputPortId))
            {
                parms.Add("inputPortId", String.Format("\"{0}\"", reqData.inputPortId));
            }
            if (!String.IsNullOrWhiteSpace(reqData.analyticsEngineId))
            {
                parms.Add("analyticsEngineId", String.Format("\"{0}\"", reqData.analyticsEngineId));
            }
            var reqBody = "";
            if (parms.Count() > 0)
            {
                // Joins the pairs into one object, so event_type "X" and source "cam" give
                // {"event_type":"X","source":"cam"}; with no fields set the body stays empty and
                // zero bytes are written.
                reqBody = reqBody + "{" + String.Join(",", parms.Select(x => "\"" + x.Key + "\":" + x.Value)) + "}";
            }

            var serviceUri = new System.Uri(String.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            var apiUri = new System.Uri(uriPath + query, UriKind.Relative);
            var uri = new Uri(serviceUri, apiUri);
            var uriB = new UriBuilder(uri);
            var req = (HttpWebRequest)WebRequest.Create(uriB.ToString());
            req.Method = method;
            req.Credentials = CredentialCache.DefaultCredentials;
            req.Timeout = _ConnectionTimeout;
            req.ContinueTimeout = _ConnectionTimeout;
            req.ReadWriteTimeout = _ConnectionTimeout;
            req.Headers.Add("Authorization", $"{GetAuthScheme()} {GetAuthorizationParam()}");
            // Declares the body as JSON so the server parses the hand-built object.
            req.ContentType = "application/json";
            var allDone = new System.Threading.ManualResetEvent(false);


            // First stage: waits for the request stream with a `ConnectionTimeout` limit, which is
            // not doubled as in the GET methods.
            System.Threading.ThreadPool.RegisterWaitForSingleObject(req.BeginGetRequestStream(delegate (IAsyncResult asyncResult1) {
                var request = (HttpWebRequest)asyncResult1.AsyncState;
                try
                {
                    // Writes the UTF-8 body and closes the stream, which must happen before the
                    // response is requested.
                    var streamReq = request.EndGetRequestStream(asyncResult1);
                    var postBytes = Encoding.UTF8.GetBytes(reqBody);
                    streamReq.Write(postBytes, 0, postBytes.Length);
                    streamReq.Close();

                    // Second stage: starts the response from inside the first callback and gives
                    // it its own `ConnectionTimeout` wait, so the whole call can take about two
                    // timeouts.
                    System.Threading.ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(delegate (IAsyncResult asyncResult2) {
                        var request1 = (HttpWebRequest)asyncResult2.AsyncState;
                        try
                        {
                            var response = (HttpWebResponse)request1.EndGetResponse(asyncResult2);
                            using (var streamResp = response.GetResponseStream())
                            {
                                result.Server = response.Headers["Server"];
                                using (var streamReader = new System.IO.StreamReader(streamResp))
                                {
                                    var resultContent = streamReader.ReadToEnd();
                                    result.Response = Utility.FromJson<CreateEventResponse>(resultContent);
                                }
                            }
                            response.Close();
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.ToString());
                            result.Error = ex.HResult;
                            result.ErrorMessage = ex.Message;
                            (ex as WebException)?.Response?.Close();
                        }
                        // On success or on any response-stage error, this is the signal that
                        // releases the caller.
                        allDone.Set();
                    }, request).AsyncWaitHandle, new System.Threading.WaitOrTimerCallback(delegate (object state, bool timedOut) {
                        // A response-stage timeout sets error 1 and aborts the request; the
                        // response callback then runs with the abort exception.
                        if (timedOut)
                        {
                            result.Error = 1;
                            result.ErrorMessage = "Unable to connect to the remote server";
                            var request1 = state as HttpWebRequest;
                            if (request1 != null)
                            {
                                request1.Abort();
                            }
                            allDone.Set();
                        }
                    }), request, ConnectionTimeout, true);
                }
                catch (Exception ex)
                {
                    // Failures while getting or writing the request stream end the call here, so
                    // the event is set because no response stage was started.
                    System.Console.WriteLine(ex.ToString());
                    result.Error = ex.HResult;
                    result.ErrorMessage = ex.Message;
                    allDone.Set();
                }
            }, req).AsyncWaitHandle, new System.Threading.WaitOrTimerCallback(delegate (object state, bool timedOut) {
                // Fires only when the request stream did not become available in time; if it did,
                // this delegate runs with `timedOut` false and does nothing.
                if (timedOut)
                {
                    result.Error = 1;
                    result.ErrorMessage = "Unable to connect to the remote server";
                    var request = state as HttpWebRequest;
                    if (request != null)
                    {
                        request.Abort();
                    }
                    allDone.Set();
                }
            }), req, ConnectionTimeout, true);

            // Blocks until one of the four exits (response done, response timeout, request-stream
            // failure or request-stream timeout) sets the event.
            allDone.WaitOne();
            req = null;
            return result;
        }
    }
}
