/*
 * Wraps the server's createEvent and getEvents HTTP endpoints as methods of the partial client
 * class. Each method builds a query string from optional values and resolves it against UriScheme
 * and HostAddress. It sends an Authorization header made from GetAuthScheme plus an authorization
 * parameter, and fills a result object with the Server header, the parsed response and an error
 * code and message. The async methods use a fresh HttpClient per call. The synchronous getEvents
 * overloads use HttpWebRequest with a completion callback and a thread-pool timer, blocking the
 * caller on a ManualResetEvent until one of them signals. Failures inside the request block are
 * stored in Error and ErrorMessage instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    public partial class WaveServerAPIClient : IDisposable
    {
        #region createEvent API
        /// <summary>
        /// createEvent API POST
        /// /api/createEvent
        /// </summary>
        public async Task<CreateEventResult> postCreateEventAsync(CreateEventRequest reqData)
        {
            // The result is always returned; on any failure Response stays unset and Error and
            // ErrorMessage describe the failure.
            CreateEventResult result = new CreateEventResult();

            string reqAction = "POST";
            string apiName = "api/createEvent";
            string uriparam = "";
            // The auth key for the "POST" action travels in the query string, so the final URL
            // ends in api/createEvent?auth=<key>.
            Dictionary<string, string> parameters = new Dictionary<string, string>{
                { "auth", CreateAuthKeyString(reqAction) }
            };
            // The dictionary always holds the single auth entry here, so the query string is
            // always added.
            if (parameters.Count() > 0)
            {
                // Keys and values are joined without URL encoding, so the auth key must already be
                // URL-safe.
                uriparam += "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // Maps each JSON field name to value text that is already valid JSON, inserted
            // verbatim after the colon. reqData must not be null: this runs outside the try block,
            // so a null would throw to the caller.
            Dictionary<string, string> reqData2 = new Dictionary<string, string>();
            if (!string.IsNullOrWhiteSpace(reqData.event_type))
            {
                // Each text field is placed between double quotes just as it is; only the caption
                // and the description are JSON-escaped. Fields that are null, empty or whitespace
                // are left out of the body entirely.
                reqData2.Add("event_type", string.Format("\"{0}\"", reqData.event_type));
            }
            if (!string.IsNullOrWhiteSpace(reqData.eventResourceId))
            {
                // The wrapping only adds quotes, so a value that itself contains a double quote or
                // backslash produces invalid JSON.
                reqData2.Add("eventResourceId", string.Format("\"{0}\"", reqData.eventResourceId));
            }
            if (!string.IsNullOrWhiteSpace(reqData.timestamp))
            {
                reqData2.Add("timestamp", string.Format("\"{0}\"", reqData.timestamp));
            }
            if (!string.IsNullOrWhiteSpace(reqData.source))
            {
                reqData2.Add("source", string.Format("\"{0}\"", reqData.source));
            }
            if (!string.IsNullOrWhiteSpace(reqData.caption))
            {
                // Whatever Utility.ToJson returns becomes the caption's value unchanged.
                reqData2.Add("caption", Utility.ToJson(reqData.caption));
            }
            if (!string.IsNullOrWhiteSpace(reqData.description))
            {
                reqData2.Add("description", Utility.ToJson(reqData.description));
            }
            if (!string.IsNullOrWhiteSpace(reqData.metadata))
            {
                // Metadata gets no quotes or escaping, so the caller must pass JSON text, e.g.
                // metadata {"k":1} yields "metadata":{"k":1}.
                reqData2.Add("metadata", reqData.metadata);
            }
            if (!string.IsNullOrWhiteSpace(reqData.state))
            {
                reqData2.Add("state", string.Format("\"{0}\"", reqData.state));
            }
            if (!string.IsNullOrWhiteSpace(reqData.reasonCode))
            {
                reqData2.Add("reasonCode", string.Format("\"{0}\"", reqData.reasonCode));
            }
            if (!string.IsNullOrWhiteSpace(reqData.inputPortId))
            {
                reqData2.Add("inputPortId", string.Format("\"{0}\"", reqData.inputPortId));
            }
            if (!string.IsNullOrWhiteSpace(reqData.analyticsEngineId))
            {
                reqData2.Add("analyticsEngineId", string.Format("\"{0}\"", reqData.analyticsEngineId));
            }

            string jsonString = "";
            // With no fields set, the body stays an empty string but is still posted as
            // application/json.
            if (reqData2.Count() > 0)
            {
                // E.g. event_type "motion" and source "cam1" give
                // {"event_type":"motion","source":"cam1"}.
                jsonString = "{" + String.Join(",", reqData2.Select(x => "\"" + x.Key + "\":" + x.Value )) + "}";
            }

            // Standard URI resolution applies, so if HostAddress carries a path without a trailing
            // slash, its last segment is replaced by api/createEvent.
            Uri baseUri = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relativeUri = new Uri(apiName + uriparam, UriKind.Relative);
            Uri targetUri = new Uri(baseUri, relativeUri);
            UriBuilder targetUriBuilder = new UriBuilder(targetUri);

            // A new handler and client are made per call, using the process's default Windows
            // credentials, and are disposed once the try/catch has finished.
            var handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            var client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // This method awaits GetAuthorizationParamAsync, while the getEvents methods call
                // the synchronous GetAuthorizationParam.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), await GetAuthorizationParamAsync());
                // _ConnectionTimeout is in milliseconds and integer division drops the remainder,
                // e.g. 5500 gives 5 seconds. A value under 1000 gives zero, which HttpClient
                // rejects with ArgumentOutOfRangeException, caught below as a generic error.
                client.Timeout = new TimeSpan(0, 0, (_ConnectionTimeout / 1000));
                var stringContent = new StringContent(jsonString, Encoding.UTF8, "application/json");
                HttpResponseMessage actionresult = await client.PostAsync(targetUriBuilder.ToString(), stringContent);
                // A non-2xx status throws HttpRequestException, which this method handles in the
                // generic catch.
                actionresult.EnsureSuccessStatusCode();
                HttpResponseHeaders headers = actionresult.Headers;
                var serverheader = headers.Server;
                if (serverheader != null) { result.Server = serverheader.ToString(); }
                string content = await actionresult.Content.ReadAsStringAsync();
                // Unlike getEvents, no server-side error field is copied into result.Error here.
                result.Response = Utility.FromJson<CreateEventResponse>(content);
            }
            catch (TaskCanceledException e)
            {
                // Connection Timeout
                result.Error = e.HResult;
                // Error keeps the exception's HResult here, whereas the getEventsAsync overloads
                // store WaveApiResultError.Timeout instead.
                result.ErrorMessage = "Unable to connect to the remote server";
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                // Only this method writes the exception to the console.
                Console.WriteLine(e);
            }
            // Every exception is caught above, so this line is reached on all paths.
            client.Dispose();

            return result;
        }
        #endregion

        #region getEvents API
        /// <summary>
        /// getEvents API GET
        /// /api/getEvents
        /// </summary>
        public getEventsAPIResult getEvents(DateTime? dtFrom, DateTime? dtTo = null, string cameraId = null,
                    enumEventType? eventType = enumEventType.undefinedEvent, enumEventActionType? actionType = enumEventActionType.undefinedAction, string ruleId = null)
        {
            // The same result instance is written from thread-pool callbacks below and returned
            // once allDone is signalled.
            getEventsAPIResult result = new getEventsAPIResult();

            string reqAction = "GET";
            string apiName = "api/getEvents";
            string uriparam = "";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Dates are treated as local time and sent as UTC milliseconds.
            if (dtFrom != null) { parameters.Add("from", Utility.LocalDateTimeToUtcMs((DateTime)dtFrom).ToString()); }
            if (dtTo != null) { parameters.Add("to", Utility.LocalDateTimeToUtcMs((DateTime)dtTo).ToString()); }
            if (!string.IsNullOrWhiteSpace(cameraId)) { parameters.Add("cameraId", cameraId); }
            // undefinedEvent and undefinedAction act as "no filter"; otherwise the enum member
            // name is sent as text.
            if (eventType != null && eventType != enumEventType.undefinedEvent) { parameters.Add("event_type", eventType.ToString()); }
            if (actionType != null && actionType != enumEventActionType.undefinedAction) { parameters.Add("action_type", actionType.ToString()); }
            // The rule id is sent under the query key brule_id.
            if (!string.IsNullOrWhiteSpace(ruleId)) { parameters.Add("brule_id", ruleId); }
            // Values are not URL-encoded, so a cameraId or ruleId containing '&' or '=' would
            // change the query; callers must pass URL-safe text.
            if (parameters.Count() > 0)
            {
                uriparam += "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            // This base URI omits UriKind.Absolute, so the string must still parse as absolute for
            // the relative join to work.
            Uri baseUri = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri relativeUri = new Uri(apiName + uriparam, UriKind.Relative);
            Uri targetUri = new Uri(baseUri, relativeUri);
            UriBuilder targetUriBuilder = new UriBuilder(targetUri);
            var request = (HttpWebRequest)WebRequest.Create(targetUriBuilder.ToString());
            request.Method = reqAction;
            request.Credentials = CredentialCache.DefaultCredentials;
            // Timeout governs only synchronous GetResponse, so the asynchronous BeginGetResponse
            // below depends on the registered wait for its time limit.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header value is the scheme, one space, then the parameter.
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            // Gzip and deflate bodies are decompressed before the stream is read.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // for Timeout
            var allDone = new ManualResetEvent(false);
            // The completion callback runs when the response arrives or the request is aborted. It
            // writes into the shared result and always sets allDone, since every exception is
            // caught inside.
            var responseAsyncResult = request.BeginGetResponse(new AsyncCallback((asyncResult) =>
            {
                // AsyncState is the request passed as the final argument of BeginGetResponse.
                var webRequest = (HttpWebRequest)asyncResult.AsyncState;

                try
                {
                    var actionresult = (HttpWebResponse)webRequest.EndGetResponse(asyncResult);

                    using (var stream = actionresult.GetResponseStream())
                    {
                        result.Server = actionresult.Headers["Server"];
                        using (var sr = new StreamReader(stream))
                        {
                            string content = sr.ReadToEnd();
                            result.Response = Utility.FromJson<getEventsAPIResponse>(content);
                            // The server's own error code and text are copied, so a successful
                            // HTTP reply can still report an error.
                            result.Error = result.Response.error;
                            result.ErrorMessage = result.Response.errorString;
                        }
                    }

                    actionresult.Close();
                }
                catch (WebException e)
                {
                    // ProtocolError means the server replied with a non-success status. Error
                    // briefly holds the WebExceptionStatus value and is then overwritten with the
                    // HTTP code, e.g. 404.
                    if (e.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)e.Status;
                        result.ErrorMessage = e.Message;
                        if (e.Response != null)
                        {
                            var response = e.Response as HttpWebResponse;
                            var status = response.StatusCode;
                            result.Error = (int)response.StatusCode;
                            // Closing the error response frees its connection.
                            e.Response.Close();
                        }
                    }
                    else
                    {
                        // RequestCanceled is what Abort causes, so it is skipped to keep the
                        // Timeout values the timer callback already wrote.
                        if (e.Status != WebExceptionStatus.RequestCanceled)
                        {
                            result.Error = (int)e.Status;
                            result.ErrorMessage = e.Message;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Anything else, including a failure while parsing, maps to
                    // WaveApiResultError.UnknownError.
                    result.Error = (int)WaveApiResultError.UnknownError;
                    result.ErrorMessage = e.Message;
                }
                allDone.Set();
            }), request);
            // Waits on the request's async handle for ConnectionTimeout * 2 milliseconds and fires
            // once, e.g. 5000 gives 10000 ms. It passes the request as state so the callback can
            // abort it.
            ThreadPool.RegisterWaitForSingleObject(responseAsyncResult.AsyncWaitHandle,
           new WaitOrTimerCallback((state, timedOut) =>
           {
               // If the handle is signalled first, nothing happens here and the completion
               // callback alone sets allDone.
               if (timedOut)
               {
                   result.Error = (int)WaveApiResultError.Timeout;
                   result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                   var webRequest = state as WebRequest;
                   if (webRequest != null)
                   {
                       // Aborting makes the pending EndGetResponse throw RequestCanceled, which
                       // the completion callback ignores.
                       webRequest.Abort();
                   }

                   // Both callbacks may call Set; a ManualResetEvent stays signalled, so a second
                   // Set has no effect.
                   allDone.Set();
               }
           }), request, ConnectionTimeout * 2, true);
            // Blocks the calling thread until the reply is handled or the timer expires; calling
            // this from a UI thread freezes it for that time.
            allDone.WaitOne();
            request = null;

            return result;
        }

        /// <summary>
        /// getEvents API GET
        /// </summary>
        public async Task<getEventsAPIResult> getEventsAsync(DateTime? dtFrom, DateTime? dtTo = null, string cameraId = null,
                    enumEventType eventType = enumEventType.undefinedEvent, enumEventActionType actionType = enumEventActionType.undefinedAction, string ruleId = null)
        {
            // Takes non-nullable enums, so only the undefined sentinels are checked when building
            // filters.
            getEventsAPIResult result = new getEventsAPIResult();

            string apiName = "api/getEvents";
            string uriparam = "";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (dtFrom != null) { parameters.Add("from", Utility.LocalDateTimeToUtcMs((DateTime)dtFrom).ToString()); }
            if (dtTo != null) { parameters.Add("to", Utility.LocalDateTimeToUtcMs((DateTime)dtTo).ToString()); }
            if (!string.IsNullOrWhiteSpace(cameraId)) { parameters.Add("cameraId", cameraId); }
            if (eventType != enumEventType.undefinedEvent) { parameters.Add("event_type", eventType.ToString()); }
            if (actionType != enumEventActionType.undefinedAction) { parameters.Add("action_type", actionType.ToString()); }
            if (!string.IsNullOrWhiteSpace(ruleId)) { parameters.Add("brule_id", ruleId); }
            if (parameters.Count() > 0)
            {
                uriparam += "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relativeUri = new Uri(apiName + uriparam, UriKind.Relative);
            Uri targetUri = new Uri(baseUri, relativeUri);
            UriBuilder targetUriBuilder = new UriBuilder(targetUri);

            var handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            var client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // The authorization value is fetched synchronously here, unlike in
                // postCreateEventAsync.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // The whole-seconds rule from _ConnectionTimeout applies here as well.
                client.Timeout = new TimeSpan(0, 0, (_ConnectionTimeout / 1000));
                HttpResponseMessage actionresult = await client.GetAsync(targetUriBuilder.ToString());
                // A non-2xx status throws HttpRequestException, which the first catch handles.
                actionresult.EnsureSuccessStatusCode();
                HttpResponseHeaders headers = actionresult.Headers;
                var serverheader = headers.Server;
                if (serverheader != null) { result.Server = serverheader.ToString(); }
                string content = await actionresult.Content.ReadAsStringAsync();
                result.Response = Utility.FromJson<getEventsAPIResponse>(content);
                // As in the synchronous overload, the server's error fields are copied even on
                // HTTP success.
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (HttpRequestException e)
            {
                // Starts from the HResult and message, adding the inner exception's message on a
                // new line when present.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }

                // Scans WaveApiResultError members whose values lie between 200 and 505, in
                // ascending value order. It takes the first whose number appears anywhere in the
                // message, e.g. text containing "404" sets Error to that member if it exists.
                foreach (var x in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    string s = ((int)x).ToString();
                    if (result.ErrorMessage.Contains(s))
                    {
                        // With no match, Error keeps the HResult.
                        result.Error = (int)x;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Connection Timeout
                result.Error = (int)WaveApiResultError.Timeout;
                // Timeouts are reported with the shared Timeout code and its text from the
                // WaveApiResultErrorDictionary singleton, the same values the synchronous
                // overloads use.
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // Every exception is caught above, so the client is always disposed here.
            client.Dispose();

            return result;
        }

        /// <summary>
        /// getEvents API GET
        /// </summary>
        public getEventsAPIResult getEvents(getEventsAPIRequest reqData)
        {
            // Behaves like the parameter-based synchronous overload but reads filters from
            // reqData, which must not be null, and adds eventsOnly.
            getEventsAPIResult result = new getEventsAPIResult();

            string reqAction = "GET";
            string apiName = "api/getEvents";
            string uriparam = "";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (reqData.dtFrom != null) { parameters.Add("from", Utility.LocalDateTimeToUtcMs((DateTime)reqData.dtFrom).ToString()); }
            if (reqData.dtTo != null) { parameters.Add("to", Utility.LocalDateTimeToUtcMs((DateTime)reqData.dtTo).ToString()); }
            if (!string.IsNullOrWhiteSpace(reqData.cameraId)) { parameters.Add("cameraId", reqData.cameraId); }
            if (reqData.event_type != null && reqData.event_type != enumEventType.undefinedEvent) { parameters.Add("event_type", reqData.event_type.ToString()); }
            if (reqData.action_type != null && reqData.action_type != enumEventActionType.undefinedAction) { parameters.Add("action_type", reqData.action_type.ToString()); }
            if (!string.IsNullOrWhiteSpace(reqData.brule_id)) { parameters.Add("brule_id", reqData.brule_id); }
            // eventsOnly is sent whenever it is set, as whatever its ToString returns.
            if (reqData.eventsOnly != null) { parameters.Add("eventsOnly", reqData.eventsOnly.ToString()); }

            // Values are joined without URL encoding, as in the other overloads.
            if (parameters.Count() > 0)
            {
                uriparam += "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            Uri relativeUri = new Uri(apiName + uriparam, UriKind.Relative);
            Uri targetUri = new Uri(baseUri, relativeUri);
            UriBuilder targetUriBuilder = new UriBuilder(targetUri);
            var request = (HttpWebRequest)WebRequest.Create(targetUriBuilder.ToString());
            request.Method = reqAction;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            // Request setup matches the other synchronous overload, so the async-timeout rule
            // applies again.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // for Timeout
            var allDone = new ManualResetEvent(false);
            var responseAsyncResult = request.BeginGetResponse(new AsyncCallback((asyncResult) =>
            {
                var webRequest = (HttpWebRequest)asyncResult.AsyncState;

                try
                {
                    // Completion handling mirrors the other synchronous overload: the server error
                    // fields are copied on success and the HTTP code is used on a protocol error.
                    var actionresult = (HttpWebResponse)webRequest.EndGetResponse(asyncResult);

                    using (var stream = actionresult.GetResponseStream())
                    {
                        result.Server = actionresult.Headers["Server"];
                        using (var sr = new StreamReader(stream))
                        {
                            string content = sr.ReadToEnd();
                            result.Response = Utility.FromJson<getEventsAPIResponse>(content);
                            result.Error = result.Response.error;
                            result.ErrorMessage = result.Response.errorString;
                        }
                    }

                    actionresult.Close();
                }
                catch (WebException e)
                {
                    if (e.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)e.Status;
                        result.ErrorMessage = e.Message;
                        if (e.Response != null)
                        {
                            var response = e.Response as HttpWebResponse;
                            var status = response.StatusCode;
                            result.Error = (int)response.StatusCode;
                            e.Response.Close();
                        }
                    }
                    else
                    {
                        // Canceled requests are skipped so that the timer's Timeout values survive
                        // the abort.
                        if (e.Status != WebExceptionStatus.RequestCanceled)
                        {
                            result.Error = (int)e.Status;
                            result.ErrorMessage = e.Message;
                        }
                    }
                }
                catch (Exception e)
                {
                    result.Error = (int)WaveApiResultError.UnknownError;
                    result.ErrorMessage = e.Message;
                }
                allDone.Set();
            }), request);
            // The same doubled-timeout wait aborts the request and releases allDone if no reply
            // arrives in time.
            ThreadPool.RegisterWaitForSingleObject(responseAsyncResult.AsyncWaitHandle,
           new WaitOrTimerCallback((state, timedOut) =>
           {
               if (timedOut)
               {
                   result.Error = (int)WaveApiResultError.Timeout;
                   result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                   var webRequest = state as WebRequest;
                   if (webRequest != null)
                   {
                       webRequest.Abort();
                   }

                   allDone.Set();
               }
           }), request, ConnectionTimeout * 2, true);
            // Blocks the caller exactly as the other synchronous overload does.
            allDone.WaitOne();
            request = null;

            return result;
        }

        /// <summary>
        /// getEvents API GET
        /// </summary>
        public async Task<getEventsAPIResult> getEventsAsync(getEventsAPIRequest reqData)
        {
            // Async twin of the request-object overload, using HttpClient instead of
            // HttpWebRequest.
            getEventsAPIResult result = new getEventsAPIResult();

            string apiName = "api/getEvents";
            string uriparam = "";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (reqData.dtFrom != null) { parameters.Add("from", Utility.LocalDateTimeToUtcMs((DateTime)reqData.dtFrom).ToString()); }
            if (reqData.dtTo != null) { parameters.Add("to", Utility.LocalDateTimeToUtcMs((DateTime)reqData.dtTo).ToString()); }
            if (!string.IsNullOrWhiteSpace(reqData.cameraId)) { parameters.Add("cameraId", reqData.cameraId); }
            if (reqData.event_type != null && reqData.event_type != enumEventType.undefinedEvent) { parameters.Add("event_type", reqData.event_type.ToString()); }
            if (reqData.action_type != null && reqData.action_type != enumEventActionType.undefinedAction) { parameters.Add("action_type", reqData.action_type.ToString()); }
            if (!string.IsNullOrWhiteSpace(reqData.brule_id)) { parameters.Add("brule_id", reqData.brule_id); }
            // eventsOnly is added here too, unlike the parameter-based async overload.
            if (reqData.eventsOnly != null) { parameters.Add("eventsOnly", reqData.eventsOnly.ToString()); }

            if (parameters.Count() > 0)
            {
                uriparam += "?" + String.Join("&", parameters.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relativeUri = new Uri(apiName + uriparam, UriKind.Relative);
            Uri targetUri = new Uri(baseUri, relativeUri);
            UriBuilder targetUriBuilder = new UriBuilder(targetUri);

            var handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            var client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Requires _ConnectionTimeout of at least 1000 milliseconds to produce a nonzero
                // timeout.
                client.Timeout = new TimeSpan(0, 0, (_ConnectionTimeout / 1000));
                HttpResponseMessage actionresult = await client.GetAsync(targetUriBuilder.ToString());
                actionresult.EnsureSuccessStatusCode();
                HttpResponseHeaders headers = actionresult.Headers;
                var serverheader = headers.Server;
                if (serverheader != null) { result.Server = serverheader.ToString(); }
                string content = await actionresult.Content.ReadAsStringAsync();
                result.Response = Utility.FromJson<getEventsAPIResponse>(content);
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }

                // Same status-code extraction from the message text as the other async overload.
                foreach (var x in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    string s = ((int)x).ToString();
                    if (result.ErrorMessage.Contains(s))
                    {
                        result.Error = (int)x;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Connection Timeout
                result.Error = (int)WaveApiResultError.Timeout;
                // HttpClient timeouts surface as TaskCanceledException and map to
                // WaveApiResultError.Timeout.
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // Runs after any of the catches because all exceptions are handled above.
            client.Dispose();

            return result;
        }
        #endregion
    }
}
