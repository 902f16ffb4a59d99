/*
 * Queries the ec2 system API: the event log, the event rules, recorded time periods, and switching
 * a camera's recording on or off. It wraps a WaveServerAPIClient for the host, scheme,
 * authorization, version, timeout and session sign-in, so signing in through this class sets the
 * session its requests use. Each public method builds a parameter dictionary and calls SendAsync.
 * The body is deserialized only when one came back, because SendAsync has already written any
 * failure into the same result. The synchronous methods block on SendAsync, and the async ones
 * await it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    /// <summary>
    /// Client of the server's ec2 system API: event log, event rules, recorded periods and the
    /// recording switch. Connection settings, version and session are those of a
    /// WaveServerAPIClient with the same arguments.
    /// </summary>
    public class WaveSystemApiClient : IDisposable
    {
        /// <summary>
        /// Holds all the connection state, and Dispose passes through to it.
        /// </summary>
        private readonly WaveServerAPIClient _Client;

        public WaveSystemApiClient(string hostAddress, string username, string password, string authType, string uriScheme)
        {
            _Client = new WaveServerAPIClient(hostAddress, username, password, authType, uriScheme);
        }

        /// <summary>
        /// Forwarded to the inner client, so setting it here changes the version that client uses.
        /// </summary>
        public string[] Version { get { return _Client.Version; } set { _Client.Version = value; } }

        public Task<string> GetSessionTokenAsync()
        {
            return _Client.GetSessionTokenAsync();
        }

        public string GetSessionTokenClient()
        {
            return _Client.GetSessionTokenClient();
        }

        //*** /ec2/getEvents?from&to&format=json&cameraId&event_type&action_type&brule_id&limit
        public async Task<getEventsEC2Result> getEventsAsync(DateTime? dtFrom, DateTime? dtTo = null, string cameraId = null,
            enumEventType? eventType = null, enumEventActionType? actionType = null, string ruleId = null, int limit = 50)
        {
            Dictionary<string, string> pars = new Dictionary<string, string>();
            // Each bound goes through Utility.LocalDateTimeToUtcMs and is sent as the decimal
            // string of the returned number; an unset bound is left out.
            if (dtFrom.HasValue) pars.Add("from", Utility.LocalDateTimeToUtcMs(dtFrom.Value).ToString());
            if (dtTo.HasValue) pars.Add("to", Utility.LocalDateTimeToUtcMs(dtTo.Value).ToString());
            pars.Add("format", "json");
            if (!string.IsNullOrWhiteSpace(cameraId)) pars.Add("cameraId", cameraId);
            // Value 0 of either enum means every type, so the parameter is left out.
            if (eventType.HasValue && eventType != 0) pars.Add("event_type", eventType.ToString());
            // ToString sends member names, so an eventType of cameraMotionEvent adds
            // event_type=cameraMotionEvent; action_type works the same way.
            if (actionType.HasValue && actionType != 0) pars.Add("action_type", actionType.ToString());
            if (!string.IsNullOrWhiteSpace(ruleId)) pars.Add("brule_id", ruleId);
            // A limit of 0 or less drops the parameter, and the default sends limit=50.
            if (limit > 0) pars.Add("limit", limit.ToString());

            getEventsEC2Result result = new getEventsEC2Result();
            // ConfigureAwait(false) lets the rest run without the caller's context, so callers
            // that block on .Result, as the example does, don't need that context to be free.
            string body = await SendAsync(HttpMethod.Get, "ec2/getEvents", pars, null, result).ConfigureAwait(false);
            if (body != null)
            {
                // Only a received body overrides the transport result; the server's error and
                // errorString then replace Error and ErrorMessage.
                result.Response = Utility.FromJson<getEventsAPIResponse>(body);
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            return result;
        }

        //*** /ec2/getEventRules?format=json&id
        public getEventRulesResult getEventRules(string ruleId)
        {
            Dictionary<string, string> pars = new Dictionary<string, string> { { "format", "json" } };
            // A blank ruleId sends no id, so the query carries no rule filter.
            if (!string.IsNullOrWhiteSpace(ruleId)) pars.Add("id", ruleId);

            getEventRulesResult result = new getEventRulesResult();
            string body = SendAsync(HttpMethod.Get, "ec2/getEventRules", pars, null, result).GetAwaiter().GetResult();
            if (body != null)
            {
                // The reply is a bare array without error fields, so Error keeps whatever
                // SendAsync set, which is 0 on success.
                result.Response = Utility.FromJson<getEventRuleDto[]>(body);
            }
            return result;
        }

        //*** /ec2/recordedTimePeriods?cameraId&startTime&endTime&format=json&detail
        public getRecordedTimePeriodsResult getRecordedTimePeriods(string cameraId, DateTime dtFrom, DateTime dtTo, string detail)
        {
            // Both bounds are required here, unlike in getEventsAsync, and they go through the
            // same local-to-UTC conversion.
            Dictionary<string, string> pars = new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "startTime", Utility.LocalDateTimeToUtcMs(dtFrom).ToString() },
                { "endTime", Utility.LocalDateTimeToUtcMs(dtTo).ToString() },
                { "format", "json" },
            };
            if (!string.IsNullOrWhiteSpace(detail)) pars.Add("detail", detail);

            getRecordedTimePeriodsResult result = new getRecordedTimePeriodsResult();
            string body = SendAsync(HttpMethod.Get, "ec2/recordedTimePeriods", pars, null, result).GetAwaiter().GetResult();
            if (body != null)
            {
                result.Response = Utility.FromJson<getRecordedTimePeriodsResponse>(body);
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            return result;
        }

        //*** POST /ec2/saveCameraUserAttributes {"cameraId", "scheduleEnabled"}
        public async Task<WaveResult> CameraRecordingEnableAsync(string cameraId, bool enable)
        {
            WaveResult result = new WaveResult();
            // The flag goes in as a bool, not as text.
            string reqBody = Utility.ToJson(new Dictionary<string, object> { { "cameraId", cameraId }, { "scheduleEnabled", enable } });
            // An empty dictionary gives no query string, because SendAsync adds ? only when there
            // are parameters.
            string body = await SendAsync(HttpMethod.Post, "ec2/saveCameraUserAttributes", new Dictionary<string, string>(), reqBody, result).ConfigureAwait(false);
            // Whitespace counts as no body here, whereas the GET methods check only for null.
            if (!string.IsNullOrWhiteSpace(body))
            {
                result.Response = Utility.FromJson<WaveResponse>(body);
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            return result;
        }

        /// <summary>
        /// Sends one request with the client's authorization and returns the body, or null with
        /// Error set: the HTTP status code of a failed reply, Timeout, or the exception's HResult.
        /// </summary>
        private async Task<string> SendAsync(HttpMethod method, string path, Dictionary<string, string> pars, string reqBody, IWaveResult result)
        {
            // {from: 1000, format: json} gives ?from=1000&format=json, and no parameters give an
            // empty query.
            string query = pars.Count > 0 ? "?" + string.Join("&", pars.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value))) : "";
            Uri baseUri = new Uri(string.Format("{0}{1}{2}", _Client.UriScheme, Uri.SchemeDelimiter, _Client.HostAddress), UriKind.Absolute);
            HttpRequestMessage request = new HttpRequestMessage(method, new Uri(baseUri, new Uri(path + query, UriKind.Relative)));
            // Read on every request, so the header follows the inner client's current Session.
            request.Headers.Authorization = new AuthenticationHeaderValue(_Client.GetAuthScheme(), _Client.GetAuthorizationParam());
            if (reqBody != null)
            {
                request.Content = new StringContent(reqBody, Encoding.UTF8, "application/json");
            }
            using (HttpClient client = new HttpClient(new HttpClientHandler { UseDefaultCredentials = true }))
            {
                // The full millisecond value is used, so 2500 gives 2.5 s.
                client.Timeout = TimeSpan.FromMilliseconds(_Client.ConnectionTimeout);
                try
                {
                    HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                    if (response.Headers.Server != null) result.Server = response.Headers.Server.ToString();
                    if (!response.IsSuccessStatusCode)
                    {
                        // A non-2xx reply stores the numeric status, for example 401, with its
                        // reason phrase, and returns null so callers skip deserializing.
                        result.Error = (int)response.StatusCode;
                        result.ErrorMessage = response.ReasonPhrase;
                        return null;
                    }
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                    // HttpClient signals its timeout as a cancelled task, which is mapped to the
                    // library's Timeout code and text.
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                }
                catch (Exception e)
                {
                    result.Error = e.HResult;
                    // The inner exception's message is appended on a new line when there is one.
                    result.ErrorMessage = e.InnerException != null ? e.Message + Environment.NewLine + e.InnerException.Message : e.Message;
                }
            }
            // Reached only after a caught exception; success and status failures both return
            // inside the try.
            return null;
        }

        public void Dispose()
        {
            _Client.Dispose();
        }
    }
}
