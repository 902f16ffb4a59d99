/*
 * Sends pan-tilt-zoom commands to the server's api/ptz endpoint as GET requests: continuous moves,
 * absolute moves, and creating or updating presets, each named by a command value in the query
 * string. The async methods send through a fresh HttpClient and turn exceptions into error codes.
 * The blocking methods start an HttpWebRequest with BeginGetResponse, use a thread-pool wait as
 * the deadline, and hold the caller on a ManualResetEvent until a callback has filled the result.
 * Every method builds its URI from UriScheme and HostAddress and signs the request with
 * GetAuthScheme and GetAuthorizationParam. Each returns a WaveResult with the Server header, the
 * parsed WaveResponse and an error code and message, so failures during the exchange are recorded
 * rather than thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    /// <summary>
    /// ApiClient Wave Method endpoints
    /// </summary>
    public partial class WaveServerAPIClient
    {
        /// <summary>
        /// APIONLY: Manipulates a camera position in continuous mode.
        /// </summary>
        /// <param name="cameraId">Camera Id</param>
        /// <param name="xSpeed">This is the pan axis values are between -1 and 1, 0 means stop.</param>
        /// <param name="ySpeed">This is the tilt axis values are between -1 and 1, 0 means stop.</param>
        /// <param name="zSpeed">This is the zoom axis values are between -1 and 1, 0 means stop.</param>
        /// <returns>WaveResult</returns>
        public async Task<WaveResult> ContinuousMovePtzAsync(string cameraId, double xSpeed, double ySpeed, double zSpeed)
        {
            // One result object is filled step by step and returned on every path, so callers read
            // Error and ErrorMessage instead of catching exceptions from the exchange.
            WaveResult result = new WaveResult();

            string api = "api/ptz";

            string queryParam = "";
            Dictionary<string, string> param = new Dictionary<string, string>();
            // Keys and values are joined below without escaping, so cameraId goes into the query
            // string exactly as given.
            param.Add("cameraId", cameraId);
            // The command value tells the api/ptz endpoint which operation to run; every method
            // here uses the same path and differs only in this value and its arguments.
            param.Add("command", "ContinuousMovePtzCommand");
            // The speeds are sent in full precision using the invariant culture, so a decimal
            // point is always used.
            param.Add("xSpeed", xSpeed.ToString("R", CultureInfo.InvariantCulture));
            param.Add("ySpeed", ySpeed.ToString("R", CultureInfo.InvariantCulture));
            param.Add("zSpeed", zSpeed.ToString("R", CultureInfo.InvariantCulture));

            // The dictionary always holds entries at this point, so the query always begins with
            // '?'. Example: camera cam1 with speeds 0.5, 0 and 0 gives
            // ?cameraId=cam1&command=ContinuousMovePtzCommand&xSpeed=0.5&ySpeed=0&zSpeed=0.
            if (param.Count() > 0)
            {
                queryParam += "?" + string.Join("&", param.Select(x => x.Key + "=" + x.Value));
            }

            Uri wurl = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            Uri staticApi = new Uri(api + queryParam, UriKind.Relative);

            UriBuilder uriBuilder = new UriBuilder(new Uri(wurl, staticApi));

            // UseDefaultCredentials lets the handler answer an authentication challenge with the
            // identity of the running process, in addition to the explicit Authorization header
            // set below.
            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseDefaultCredentials = true;

            // Disposing the client also disposes the handler it was built with, so both exist only
            // for this one request.
            using (var client = new HttpClient(httpClientHandler))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                    // The same scheme and parameter pair is written as a raw "scheme parameter"
                    // Authorization header in the blocking methods.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                    // _ConnectionTimeout is in milliseconds and integer division cuts it to whole
                    // seconds, so 2500 gives 2 seconds. A value under 1000 gives zero, which
                    // HttpClient.Timeout rejects with ArgumentOutOfRangeException, and the general
                    // catch below records that exception.
                    client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                    // EnsureSuccessStatusCode turns any non-2xx status into an
                    // HttpRequestException, so only successful replies reach the parsing below. A
                    // lapse of client.Timeout shows up instead as TaskCanceledException.
                    HttpResponseMessage response = (await client.GetAsync(uriBuilder.ToString())).EnsureSuccessStatusCode();
                    // When the reply has no Server header, result.Server keeps its default.
                    if (response.Headers.Server != null)
                    {
                        result.Server = response.Headers.Server.ToString();
                    }

                    string content = response.Content.ReadAsStringAsync().Result;
                    // The body is parsed as a WaveResponse and its error fields are copied up, so
                    // a reply that succeeded at the HTTP level can still carry a server-side error
                    // code.
                    result.Response = Utility.FromJson<WaveResponse>(content);
                    result.Error = result.Response.error;
                    result.ErrorMessage = result.Response.errorString;
                }
                catch (HttpRequestException httpEx)
                {
                    // Error starts as the exception's HResult. The search below may replace it
                    // with an HTTP status found in the message.
                    result.Error = httpEx.HResult;
                    result.ErrorMessage = httpEx.Message;
                    if (httpEx.InnerException != null)
                    {
                        result.ErrorMessage += Environment.NewLine + httpEx.InnerException.Message;
                    }

                    // The status code is read back from the text. Members of WaveApiResultError
                    // valued 200 to 505 are tried in ascending numeric order, the order
                    // Enum.GetValues returns, and the first one whose digits occur anywhere in the
                    // message, inner message included, wins. Example: a message ending "404 (Not
                    // Found)." sets Error to 404 if the enum defines 404. With no match Error
                    // stays the HResult.
                    List<WaveApiResultError> codes = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList();
                    foreach (WaveApiResultError code in codes)
                    {
                        string codestr = ((int)code).ToString();
                        if (result.ErrorMessage.Contains(codestr))
                        {
                            result.Error = (int)code;
                            break;
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // HttpClient reports its own Timeout by cancelling the request task, so this
                    // branch stores the library's Timeout code and the matching text from the
                    // WaveApiResultErrorDictionary singleton.
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                }
                catch (Exception ex)
                {
                    // Any other failure, such as the zero-timeout case above, keeps the
                    // exception's HResult and message.
                    result.Error = ex.HResult;
                    result.ErrorMessage = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// APIONLY: Moves the camera PTZ to an absolute device position specified with x, y and z coordinates in either a 9x9 grid or a 10,000x10,000 grid.
        /// </summary>
        /// <param name="cameraId">Camera Id</param>
        /// <param name="xPos">In ActiveX/Classic API the grid is 9x9, the .Net API expects the position to be between (-5000..5000), corresponding to 9x9 grid [-4..4] coordinates.</param>
        /// <param name="yPos">In ActiveX/Classic API the grid is 9x9, the .Net API expects the position to be between (-5000..5000), corresponding to 9x9 grid [-4..4] coordinates.</param>
        /// <param name="zPos">In ActiveX/Classic API the grid is 9x9, the .Net API expects the position to be between (-5000..5000), corresponding to 9x9 grid [-4..4] coordinates.</param>
        /// <param name="speed">This is a multiplier, 1.0 is 100%, 0.5 is 50% and so on.</param>
        /// <returns>WaveResult</returns>
        public WaveResult AbsoluteDeviceMovePtz(string cameraId, int xPos, int yPos, int zPos, double speed)
        {
            // Both the response callback and the timeout handler write to this object on
            // thread-pool threads. The caller reads it only after allDone has been set.
            WaveResult result = new WaveResult();

            string method = "GET";
            string api = "api/ptz";

            string queryParam = "";
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("cameraId", cameraId);
            param.Add("command", "AbsoluteDeviceMovePtzCommand");
            // No range is enforced here, so positions outside -5000..5000 go to the server
            // unchanged as plain integers.
            param.Add("xPos", xPos.ToString());
            param.Add("yPos", yPos.ToString());
            param.Add("zPos", zPos.ToString());
            // Like the continuous move, speed is written in full precision in the invariant culture.
            param.Add("speed", speed.ToString(CultureInfo.InvariantCulture));

            if (param.Count() > 0)
            {
                queryParam += "?" + string.Join("&", param.Select(x => x.Key + "=" + x.Value));
            }

            Uri wurl = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            Uri staticApi = new Uri(api + queryParam, UriKind.Relative);

            // The composed URI goes back to a string for WebRequest.Create. An http or https
            // scheme yields an HttpWebRequest, which the cast requires.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(wurl, staticApi)).ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            // These values are milliseconds. HttpWebRequest.Timeout applies only to synchronous
            // GetResponse calls, so the BeginGetResponse call below gets its deadline from the
            // thread-pool wait registered later. ReadWriteTimeout still limits the ReadToEnd
            // inside the callback.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header is written as the scheme, a space and the parameter, which is the same
            // text AuthenticationHeaderValue produces in the async methods.
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            // Gzip or deflate bodies are decoded before the stream is read, so ReadToEnd sees
            // plain JSON text.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // Starts unset. Either the response callback or the timeout handler sets it, and
            // WaitOne below keeps the calling thread blocked until one of them has written the
            // result.
            ManualResetEvent allDone = new ManualResetEvent(false);

            // The request is passed as the async state and read back from AsyncState inside the
            // callback.
            IAsyncResult pending = request.BeginGetResponse(asyncResult =>
            {
                HttpWebRequest webRequest = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    // EndGetResponse throws WebException both for HTTP error statuses and for
                    // transport failures, and the handlers below tell them apart by Status.
                    HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(asyncResult);
                    using (Stream stream = response.GetResponseStream())
                    {
                        // The header indexer gives null when the reply has no Server header.
                        result.Server = response.Headers["Server"];
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string content = reader.ReadToEnd();
                            result.Response = Utility.FromJson<WaveResponse>(content);
                            result.Error = result.Response.error;
                            result.ErrorMessage = result.Response.errorString;
                        }
                    }
                    response.Close();
                }
                catch (WebException webEx)
                {
                    // ProtocolError means the server answered with a non-success status. Error
                    // first takes the numeric WebExceptionStatus value and is then replaced by the
                    // HTTP status when a response is attached, so a 404 reply gives Error 404
                    // along with the exception's message.
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)webEx.Status;
                        result.ErrorMessage = webEx.Message;
                        if (webEx.Response != null)
                        {
                            HttpWebResponse errorResponse = webEx.Response as HttpWebResponse;
                            result.Error = (int)errorResponse.StatusCode;
                            // Closing the error response releases its connection, since its body
                            // is never read.
                            errorResponse.Close();
                        }
                    }
                    else if (webEx.Status != WebExceptionStatus.RequestCanceled)
                    {
                        // Other transport failures, such as a refused connection, store the
                        // WebExceptionStatus number itself, so these codes are small enum values
                        // rather than HTTP statuses.
                        result.Error = (int)webEx.Status;
                        result.ErrorMessage = webEx.Message;
                    }
                }
                catch (Exception ex)
                {
                    // Failures that are not WebExceptions, including those raised while reading or
                    // parsing the body, are reported as UnknownError with the exception's message.
                    result.Error = (int)WaveApiResultError.UnknownError;
                    result.ErrorMessage = ex.Message;
                }
                // The event is set after every outcome of the try, so the waiting caller is
                // released both on success and on each handled failure.
                allDone.Set();
            }, request);

            // The wait is registered on the operation's own handle with executeOnlyOnce set to
            // true. If the operation completes first, the lambda runs with timedOut false and does
            // nothing. Otherwise it fires after ConnectionTimeout * 2 milliseconds, so 5000 gives
            // a 10-second deadline.
            ThreadPool.RegisterWaitForSingleObject(pending.AsyncWaitHandle, (state, timedOut) =>
            {
                if (timedOut)
                {
                    HttpWebRequest timedOutRequest = state as HttpWebRequest;
                    // The result is written and the caller released before Abort runs, so the
                    // caller gets the Timeout code. The callback then sees RequestCanceled, leaves
                    // these values in place and sets the event again, which has no further effect.
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    allDone.Set();
                    if (timedOutRequest != null)
                    {
                        timedOutRequest.Abort();
                    }
                }
            }, request, ConnectionTimeout * 2, true);

            // The caller waits on allDone rather than on the operation's handle, so it resumes
            // only after a callback has finished writing the result. This makes the callback-based
            // request a blocking call.
            allDone.WaitOne();

            return result;
        }

        /// <summary>
        /// APIONLY: Moves the camera PTZ to an absolute device position specified with x, y and z coordinates in either a 9x9 grid or a 10,000x10,000 grid.
        /// </summary>
        /// <param name="cameraId">Camera Id</param>
        /// <param name="xPos">In ActiveX/Classic API the grid is 9x9, the .Net API expects the position to be between (-5000..5000), corresponding to 9x9 grid [-4..4] coordinates.</param>
        /// <param name="yPos">In ActiveX/Classic API the grid is 9x9, the .Net API expects the position to be between (-5000..5000), corresponding to 9x9 grid [-4..4] coordinates.</param>
        /// <param name="zPos">In ActiveX/Classic API the grid is 9x9, the .Net API expects the position to be between (-5000..5000), corresponding to 9x9 grid [-4..4] coordinates.</param>
        /// <param name="speed">This is a multiplier, 1.0 is 100%, 0.5 is 50% and so on.</param>
        public async Task<WaveResult> AbsoluteDeviceMovePtzAsync(string cameraId, int xPos, int yPos, int zPos, double speed)
        {
            // The request flow matches ContinuousMovePtzAsync; only the command and its arguments
            // differ.
            WaveResult result = new WaveResult();

            string api = "api/ptz";

            string queryParam = "";
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("cameraId", cameraId);
            param.Add("command", "AbsoluteDeviceMovePtzCommand");
            // Positions go out as integers with no range check, as in the blocking version.
            param.Add("xPos", xPos.ToString());
            param.Add("yPos", yPos.ToString());
            param.Add("zPos", zPos.ToString());
            // Speed is written in the invariant culture, as in the continuous move.
            param.Add("speed", speed.ToString(CultureInfo.InvariantCulture));

            if (param.Count() > 0)
            {
                queryParam += "?" + string.Join("&", param.Select(x => x.Key + "=" + x.Value));
            }

            // Resolving "api/ptz?..." against this absolute base follows the same rules as in
            // ContinuousMovePtzAsync.
            Uri wurl = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            Uri staticApi = new Uri(api + queryParam, UriKind.Relative);

            UriBuilder uriBuilder = new UriBuilder(new Uri(wurl, staticApi));

            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseDefaultCredentials = true;

            using (var client = new HttpClient(httpClientHandler))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                    // Whole seconds again, so a _ConnectionTimeout under 1000 ms gives zero and
                    // ends in the general catch.
                    client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                    // Non-2xx replies become HttpRequestException here and are mapped to a status
                    // code by the message search below.
                    HttpResponseMessage response = (await client.GetAsync(uriBuilder.ToString())).EnsureSuccessStatusCode();
                    if (response.Headers.Server != null)
                    {
                        result.Server = response.Headers.Server.ToString();
                    }

                    string content = response.Content.ReadAsStringAsync().Result;
                    result.Response = Utility.FromJson<WaveResponse>(content);
                    result.Error = result.Response.error;
                    result.ErrorMessage = result.Response.errorString;
                }
                catch (HttpRequestException httpEx)
                {
                    result.Error = httpEx.HResult;
                    result.ErrorMessage = httpEx.Message;
                    if (httpEx.InnerException != null)
                    {
                        result.ErrorMessage += Environment.NewLine + httpEx.InnerException.Message;
                    }

                    // Same search as in ContinuousMovePtzAsync: the lowest WaveApiResultError
                    // value from 200 to 505 whose digits appear in the message becomes Error.
                    List<WaveApiResultError> codes = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList();
                    foreach (WaveApiResultError code in codes)
                    {
                        string codestr = ((int)code).ToString();
                        if (result.ErrorMessage.Contains(codestr))
                        {
                            result.Error = (int)code;
                            break;
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // A lapse of client.Timeout cancels the task and lands here, not in the
                    // HttpRequestException branch.
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                }
                catch (Exception ex)
                {
                    result.Error = ex.HResult;
                    result.ErrorMessage = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// APIONLY: Creates a preset and associates it with your camera's current PTZ position
        /// </summary>
        /// <param name="cameraId">Camera Id</param>
        /// <param name="presetId">Predefine Preset Id in advanced, use UUID to get a value, ie: 7cbf76b7-de21-449f-b732-9c6309926d60, this field should not be empty.</param>
        /// <param name="presetName">Name of your preset</param>
        /// <returns>WaveResult</returns>
        public WaveResult CreatePresetPtz(string cameraId, string presetId, string presetName)
        {
            // The blocking flow matches AbsoluteDeviceMovePtz; only the command and its query
            // values differ.
            WaveResult result = new WaveResult();

            string method = "GET";
            string api = "api/ptz";

            string queryParam = "";
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("cameraId", cameraId);
            param.Add("command", "CreatePresetPtzCommand");
            // presetId is sent as given, and the summary expects a non-empty UUID chosen by the
            // caller. presetName is appended after it, and each value is escaped.
            param.Add("presetId", presetId);
            param.Add("presetName", presetName);

            if (param.Count() > 0)
            {
                // Uri.EscapeDataString percent-encodes reserved characters and spaces, so a
                // presetName of "Front Door" is sent as presetName=Front%20Door. A null value
                // becomes an empty string, giving "presetName=".
                queryParam += "?" + string.Join("&", param.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value ?? "")));
            }

            Uri wurl = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            Uri staticApi = new Uri(api + queryParam, UriKind.Relative);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(wurl, staticApi)).ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            ManualResetEvent allDone = new ManualResetEvent(false);

            // As in AbsoluteDeviceMovePtz, this callback fills the shared result and then sets
            // allDone on every outcome.
            IAsyncResult pending = request.BeginGetResponse(asyncResult =>
            {
                HttpWebRequest webRequest = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(asyncResult);
                    using (Stream stream = response.GetResponseStream())
                    {
                        result.Server = response.Headers["Server"];
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string content = reader.ReadToEnd();
                            result.Response = Utility.FromJson<WaveResponse>(content);
                            result.Error = result.Response.error;
                            result.ErrorMessage = result.Response.errorString;
                        }
                    }
                    response.Close();
                }
                catch (WebException webEx)
                {
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)webEx.Status;
                        result.ErrorMessage = webEx.Message;
                        if (webEx.Response != null)
                        {
                            HttpWebResponse errorResponse = webEx.Response as HttpWebResponse;
                            result.Error = (int)errorResponse.StatusCode;
                            // webEx.Response is the same object as errorResponse, so this closes
                            // the error reply just as AbsoluteDeviceMovePtz does.
                            webEx.Response.Close();
                        }
                    }
                    else if (webEx.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)webEx.Status;
                        result.ErrorMessage = webEx.Message;
                    }
                }
                catch (Exception ex)
                {
                    result.Error = (int)WaveApiResultError.UnknownError;
                    result.ErrorMessage = ex.Message;
                }
                allDone.Set();
            }, request);

            // The deadline is ConnectionTimeout * 2 milliseconds. On expiry the result becomes
            // Timeout, the caller is released and the request is aborted, in that order.
            ThreadPool.RegisterWaitForSingleObject(pending.AsyncWaitHandle, (state, timedOut) =>
            {
                if (timedOut)
                {
                    HttpWebRequest timedOutRequest = state as HttpWebRequest;
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    allDone.Set();
                    if (timedOutRequest != null)
                    {
                        timedOutRequest.Abort();
                    }
                }
            }, request, ConnectionTimeout * 2, true);

            // Blocks until the callback or the timeout handler has set the event.
            allDone.WaitOne();

            return result;
        }

        /// <summary>
        /// APIONLY: Creates a preset and associates it with your camera's current PTZ position
        /// </summary>
        /// <param name="cameraId">Camera Id</param>
        /// <param name="presetId">Predefine Preset Id in advanced, use UUID to get a value, ie: 7cbf76b7-de21-449f-b732-9c6309926d60, this field should not be empty.</param>
        /// <param name="presetName">Name of your preset</param>
        /// <returns>WaveResult</returns>
        public async Task<WaveResult> CreatePresetPtzAsync(string cameraId, string presetId, string presetName)
        {
            // The request flow matches ContinuousMovePtzAsync, except that every query value is
            // escaped.
            WaveResult result = new WaveResult();

            string api = "api/ptz";

            string queryParam = "";
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("cameraId", cameraId);
            param.Add("command", "CreatePresetPtzCommand");
            // The presetId chosen by the caller is what later commands refer to; a null value is
            // sent as an empty string.
            param.Add("presetId", presetId);
            param.Add("presetName", presetName);

            if (param.Count() > 0)
            {
                // Escaping keeps names with spaces, '&' or '=' from splitting into extra query
                // parameters. Example: "A&B" becomes A%26B.
                queryParam += "?" + string.Join("&", param.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value ?? "")));
            }

            Uri wurl = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress), UriKind.Absolute);
            Uri staticApi = new Uri(api + queryParam, UriKind.Relative);

            UriBuilder uriBuilder = new UriBuilder(new Uri(wurl, staticApi));

            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseDefaultCredentials = true;

            using (var client = new HttpClient(httpClientHandler))
            {
                try
                {
                    client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                    client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                    // Server-side failures that still return 2xx arrive through error and
                    // errorString in the parsed body, not through this exception path.
                    HttpResponseMessage response = (await client.GetAsync(uriBuilder.ToString())).EnsureSuccessStatusCode();
                    if (response.Headers.Server != null)
                    {
                        result.Server = response.Headers.Server.ToString();
                    }

                    string content = response.Content.ReadAsStringAsync().Result;
                    result.Response = Utility.FromJson<WaveResponse>(content);
                    result.Error = result.Response.error;
                    result.ErrorMessage = result.Response.errorString;
                }
                catch (HttpRequestException httpEx)
                {
                    result.Error = httpEx.HResult;
                    result.ErrorMessage = httpEx.Message;
                    if (httpEx.InnerException != null)
                    {
                        result.ErrorMessage += Environment.NewLine + httpEx.InnerException.Message;
                    }

                    List<WaveApiResultError> codes = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList();
                    // The first matching code in ascending order wins, and inner-exception text
                    // takes part in the match as well.
                    foreach (WaveApiResultError code in codes)
                    {
                        string codestr = ((int)code).ToString();
                        if (result.ErrorMessage.Contains(codestr))
                        {
                            result.Error = (int)code;
                            break;
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    // The Timeout code and text are the same ones the blocking methods write when
                    // their thread-pool wait expires.
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                }
                catch (Exception ex)
                {
                    result.Error = ex.HResult;
                    result.ErrorMessage = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// APIONLY: Updates a preset so that it associates with the camera's current PTZ position.
        /// </summary>
        /// <param name="cameraId">Camera Id</param>
        /// <param name="presetId">ie: 6cbf76b7-de21-449f-b732-9c6309926d60</param>
        /// <param name="presetName">Name of your preset</param>
        /// <returns>WaveResult</returns>
        public WaveResult UpdatePresetPtz(string cameraId, string presetId, string presetName)
        {
            // The blocking flow matches CreatePresetPtz; only the command value differs.
            WaveResult result = new WaveResult();

            string method = "GET";
            string api = "api/ptz";

            string queryParam = "";
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("cameraId", cameraId);
            // The server applies the camera's current PTZ position to the preset named by
            // presetId. presetName goes along with it in the query.
            param.Add("command", "UpdatePresetPtzCommand");
            param.Add("presetId", presetId);
            param.Add("presetName", presetName);

            if (param.Count() > 0)
            {
                // Values are escaped here as in CreatePresetPtz, with null turned into an empty
                // string.
                queryParam += "?" + string.Join("&", param.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value ?? "")));
            }

            Uri wurl = new Uri(string.Format("{0}{1}{2}", this.UriScheme, Uri.SchemeDelimiter, this.HostAddress));
            Uri staticApi = new Uri(api + queryParam, UriKind.Relative);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(wurl, staticApi)).ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            // These millisecond limits leave the overall deadline of the asynchronous call to the
            // thread-pool wait below.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            ManualResetEvent allDone = new ManualResetEvent(false);

            IAsyncResult pending = request.BeginGetResponse(asyncResult =>
            {
                HttpWebRequest webRequest = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    // Both HTTP error statuses and transport failures arrive here as WebException.
                    HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(asyncResult);
                    using (Stream stream = response.GetResponseStream())
                    {
                        result.Server = response.Headers["Server"];
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string content = reader.ReadToEnd();
                            result.Response = Utility.FromJson<WaveResponse>(content);
                            result.Error = result.Response.error;
                            result.ErrorMessage = result.Response.errorString;
                        }
                    }
                    response.Close();
                }
                catch (WebException webEx)
                {
                    // For an error reply, Error ends up as its HTTP status. When no response is
                    // attached, it keeps the numeric ProtocolError status.
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)webEx.Status;
                        result.ErrorMessage = webEx.Message;
                        if (webEx.Response != null)
                        {
                            HttpWebResponse errorResponse = webEx.Response as HttpWebResponse;
                            result.Error = (int)errorResponse.StatusCode;
                            webEx.Response.Close();
                        }
                    }
                    else if (webEx.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)webEx.Status;
                        result.ErrorMessage = webEx.Message;
                    }
                }
                catch (Exception ex)
                {
                    result.Error = (int)WaveApiResultError.UnknownError;
                    result.ErrorMessage = ex.Message;
                }
                // Releases the caller after every handled outcome.
                allDone.Set();
            }, request);

            // The deadline fires only if the operation has not completed within ConnectionTimeout
            // * 2 milliseconds. It writes Timeout and releases the caller before aborting the
            // request.
            ThreadPool.RegisterWaitForSingleObject(pending.AsyncWaitHandle, (state, timedOut) =>
            {
                if (timedOut)
                {
                    HttpWebRequest timedOutRequest = state as HttpWebRequest;
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    allDone.Set();
                    if (timedOutRequest != null)
                    {
                        timedOutRequest.Abort();
                    }
                }
            }, request, ConnectionTimeout * 2, true);

            // The calling thread stays blocked here until one of the two callbacks has set the
            // event.
            allDone.WaitOne();

            return result;
        }
    }
}
