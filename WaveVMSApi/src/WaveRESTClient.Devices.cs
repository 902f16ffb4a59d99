/*
 * Fetches device and layout records from the server's REST API as JSON, using three request
 * styles: blocking HttpClient calls, awaited HttpClient calls, and HttpWebRequest calls driven by
 * BeginGetResponse with a thread-pool timeout wait. Every method builds its URL the same way. It
 * joins UriScheme and HostAddress into a base, adds the MakeUriPath result and a _format=JSON
 * query, then sends a GET with default Windows credentials and an Authorization header from
 * GetAuthScheme and GetAuthorizationParam. Request failures come back inside the result object
 * rather than as exceptions. On success Server and the parsed Response or Devices are filled; on
 * failure Error and ErrorMessage hold a code and text. ConnectionTimeout, in milliseconds, bounds
 * each request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;

namespace WaveVMSApi
{
    public partial class WaveRESTClient : IDisposable
    {
        #region devices
        /// <summary>
        /// Fetches one device record by id with a blocking HttpClient call. Exceptions raised
        /// inside the try are caught and turned into Error and ErrorMessage, so the caller checks
        /// those fields instead of catching.
        /// </summary>
        public GetDeviceRecordResult getDeviceRecordClient(string deviceId)
        {
            GetDeviceRecordResult result = new GetDeviceRecordResult();
            string UriPath = MakeUriPath("devices", deviceId);

            // Create URI
            string Uri_QueryString = "";
            Dictionary<string, string> queryPairs = new Dictionary<string, string>();
            // This is the only query pair, so the string built below is "?_format=JSON". Any pair
            // added here is joined with & as raw text, without URL-encoding of keys or values.
            queryPairs.Add("_format", "JSON");
            // Build Query String
            if (queryPairs.Count() > 0) Uri_QueryString += "?" + string.Join("&", queryPairs.Select(x => x.Key + "=" + x.Value));

            // Create serverUri
            Uri serverUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            Uri uri = new Uri(UriPath + Uri_QueryString, UriKind.Relative);
            UriBuilder targerUri = new UriBuilder(new Uri(serverUri, uri));

            // Create HttpClient
            HttpClient client = new HttpClient(new HttpClientHandler() { UseDefaultCredentials = true, });

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", @"Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // AuthenticationHeaderValue puts "scheme parameter" in the header, the same text
                // the HttpWebRequest methods in this class build by joining the two with a space.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // ConnectionTimeout is in milliseconds, and integer division drops the remainder,
                // so 5500 gives a 5-second timeout. A value below 1000 gives zero seconds, which
                // the HttpClient.Timeout setter rejects with an exception that the last catch
                // reports.
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);
                // Blocks the calling thread until the response arrives. EnsureSuccessStatusCode
                // turns any non-2xx status into an HttpRequestException whose message contains the
                // numeric code, which the first catch searches below.
                var response = client.GetAsync(targerUri.ToString()).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                // The Server header is optional, so result.Server stays unset when the reply omits
                // it.
                if (response.Headers.Server != null)
                {
                    result.Server = response.Headers.Server.ToString();
                }

                string responseBody = response.Content.ReadAsStringAsync().Result;
                // The body is expected to be a single JSON object describing the device.
                result.Response = Utility.FromJson<GetDeviceRecordResponse>(responseBody);
            }
            catch (HttpRequestException e)
            {
                // HResult is only a fallback code; it is replaced below when the message names a
                // status the enum knows.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;

                if (e.InnerException != null)
                {
                    // The inner message usually carries the underlying network cause, and it joins
                    // the text that the status scan below searches.
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }

                // Collects enum members valued 200 to 505 and takes the first one, in declaration
                // order, whose decimal text appears anywhere in the message. For example, with
                // "Response status code does not indicate success: 404 (Not Found).", a member
                // valued 404 would be chosen. When nothing matches, FirstOrDefault yields the
                // enum's zero value, which the check below treats as no match.
                WaveApiResultError errorCode = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList()
                    .Where(x => result.ErrorMessage.Contains(((int)x).ToString()))
                    .FirstOrDefault();

                if (errorCode != 0)
                {
                    result.Error = (int)errorCode;
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports its Timeout elapsing as a TaskCanceledException. This catch
                // has to sit before the general Exception catch, because C# rejects a catch placed
                // after a more general one.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                // Any other failure keeps the raw HResult and message, for example an exception
                // from setting the timeout or from parsing the body.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }

            // Reached on every path through the try, since the last catch takes any exception.
            // Disposing the client also disposes the handler it was built with.
            client.Dispose();
            client = null;

            return result;
        }
        /// <summary>
        /// Same URL, headers and error mapping as getDeviceRecordClient, but GetAsync is awaited,
        /// so the calling thread is not held while the request is in flight.
        /// </summary>
        public async Task<GetDeviceRecordResult> getDeviceRecordAsync(string deviceId)
        {
            GetDeviceRecordResult result = new GetDeviceRecordResult();
            string UriPath = MakeUriPath("devices", deviceId);

            // Create URI
            string Uri_QueryString = "";
            Dictionary<string, string> queryPairs = new Dictionary<string, string>();
            queryPairs.Add("_format", "JSON");
            // Build Query String
            if (queryPairs.Count() > 0) Uri_QueryString += "?" + string.Join("&", queryPairs.Select(x => x.Key + "=" + x.Value));

            // Create serverUri
            Uri serverUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            Uri uri = new Uri(UriPath + Uri_QueryString, UriKind.Relative);
            UriBuilder targerUri = new UriBuilder(new Uri(serverUri, uri));

            // Create HttpClient
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            // Default credentials let the handler answer a Windows authentication challenge from
            // the server as the current user.
            httpClientHandler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(httpClientHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", @"Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);
                // Awaited rather than blocked on. A timeout still surfaces as
                // TaskCanceledException and a non-2xx status as HttpRequestException, mapped by
                // the catches below.
                var response = (await client.GetAsync(targerUri.ToString())).EnsureSuccessStatusCode();
                if (response.Headers.Server != null)
                {
                    result.Server = response.Headers.Server.ToString();
                }

                string responseBody = response.Content.ReadAsStringAsync().Result;
                result.Response = Utility.FromJson<GetDeviceRecordResponse>(responseBody);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;

                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }

                WaveApiResultError errorCode = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList()
                    .Where(x => result.ErrorMessage.Contains(((int)x).ToString()))
                    .FirstOrDefault();

                // Zero means the scan found no known status in the message, so Error keeps the
                // HResult.
                if (errorCode != 0)
                {
                    result.Error = (int)errorCode;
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
                result.ErrorMessage = e.Message;
            }

            // Runs after every catch, releasing the client and its handler before the result is
            // returned.
            client.Dispose();

            return result;
        }
        /// <summary>
        /// Lists all devices with HttpWebRequest. BeginGetResponse runs the response callback on a
        /// pool thread, a registered wait aborts the request if ConnectionTimeout ms pass first,
        /// and the calling thread blocks on allDone until one of the two has filled in result.
        /// </summary>
        public GetDeviceRecordsResult getDeviceRecords()
        {
            GetDeviceRecordsResult result = new GetDeviceRecordsResult();
            string Method = "GET";
            // Passes an empty id, and the reply is parsed below as an array of device records
            // rather than a single one.
            string UriPath = MakeUriPath("devices", "");

            // Create URI
            string Uri_QueryString = "";
            Dictionary<string, string> queryPairs = new Dictionary<string, string>();
            queryPairs.Add("_format", "JSON");
            // Build Query String
            if (queryPairs.Count() > 0) Uri_QueryString += "?" + string.Join("&", queryPairs.Select(x => x.Key + "=" + x.Value));

            // Create serverUri
            Uri serverUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}");
            Uri uri = new Uri(UriPath + Uri_QueryString, UriKind.Relative);
            UriBuilder targerUri = new UriBuilder(new Uri(serverUri, uri));

            // Create Async Request and ManualResetEvent
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(targerUri.ToString());
            request.Method = Method;
            request.Credentials = CredentialCache.DefaultCredentials;
            // HttpWebRequest.Timeout governs synchronous GetResponse. For BeginGetResponse, the
            // wait registered below is what enforces ConnectionTimeout, while ReadWriteTimeout
            // still bounds the stream reads inside the callback.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // Builds the same "scheme parameter" Authorization value that the HttpClient methods
            // get from AuthenticationHeaderValue.
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            // Manual-reset, so the callback and the timeout handler can both Set it without harm.
            // It starts unsignalled so WaitOne below blocks until one of them runs.
            var allDone = new ManualResetEvent(false);

            // The request itself is passed as state and read back through AsyncState inside the
            // callback.
            IAsyncResult asyncresult = request.BeginGetResponse(
                new AsyncCallback(asyncResult =>
                {
                    // State of request is asynchronous.
                    HttpWebRequest myHttpWebRequest = (HttpWebRequest)asyncResult.AsyncState;
                    try
                    {
                        // EndGetResponse throws WebException both for non-2xx replies and for a
                        // request aborted by the timeout handler; the catches below tell these
                        // apart by Status.
                        HttpWebResponse myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.EndGetResponse(asyncResult);
                        using (Stream responseStream = myHttpWebResponse.GetResponseStream())
                        {
                            // The indexer yields null when the reply has no Server header.
                            result.Server = myHttpWebResponse.Headers["Server"];
                            using (StreamReader readStream = new StreamReader(responseStream))
                            {
                                string responseBody = readStream.ReadToEnd();
                                // The body is expected to be a JSON array, one element per device.
                                result.Devices = Utility.FromJson<GetDeviceRecordResponse[]>(responseBody);
                            }
                        }

                        myHttpWebResponse.Close();
                    }
                    catch (WebException webex)
                    {
                        // For an HTTP error reply, Error first gets the WebExceptionStatus number,
                        // then the HTTP status code when a response is attached. A 404 reply, for
                        // example, leaves Error as 404 and ErrorMessage as the exception text.
                        if (webex.Status == WebExceptionStatus.ProtocolError)
                        {
                            result.Error = (int)webex.Status;
                            result.ErrorMessage = webex.Message;

                            if (webex.Response != null)
                            {
                                HttpWebResponse httpResponse = webex.Response as HttpWebResponse;
                                HttpStatusCode statusCode = httpResponse.StatusCode;
                                result.Error = (int)httpResponse.StatusCode;
                                // Closing the error response releases its connection for reuse.
                                webex.Response.Close();
                            }
                        }
                        else if (webex.Status != WebExceptionStatus.RequestCanceled) // RequestCancelled == Abort is called or RequestTimedOut occured
                        {
                            // RequestCanceled is skipped because Abort from the timeout handler
                            // causes it, and that handler has already written the Timeout code and
                            // message. Other failures, such as name resolution, record their
                            // status value.
                            result.Error = (int)webex.Status;
                            result.ErrorMessage = webex.Message;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any non-web exception, including one thrown while reading or parsing the
                        // body, is reported as UnknownError with its message.
                        result.Error = (int)WaveApiResultError.UnknownError;
                        result.ErrorMessage = ex.Message;
                    }
                    // Signal the waiting thread.
                    allDone.Set();
                }),
                request);

            // Wait for response
            ThreadPool.RegisterWaitForSingleObject(asyncresult.AsyncWaitHandle,
                new WaitOrTimerCallback((state, timedOut) =>
                {
                    // Runs once, since executeOnlyOnce is true. If the response handle signals
                    // first, timedOut is false and nothing happens; if ConnectionTimeout ms pass
                    // first, timedOut is true.
                    if (timedOut)
                    {
                        // The result is written here on a pool thread. Abort then makes the
                        // response callback end with RequestCanceled, which leaves these values
                        // untouched.
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        HttpWebRequest requestState = state as HttpWebRequest;
                        if (requestState != null)
                            requestState.Abort();

                        // Releases the caller without waiting for the aborted callback to finish;
                        // that callback's later Set changes nothing.
                        allDone.Set();
                    }
                }), request, ConnectionTimeout, true);

            // Blocks until the callback or the timeout handler signals, so result is only read by
            // the caller after one of them has written it.
            allDone.WaitOne();

            request = null;

            return result;
        }
        /// <summary>
        /// Lists all devices with a blocking HttpClient call, using the same URL, headers and error
        /// mapping as getDeviceRecordClient.
        /// </summary>
        public GetDeviceRecordsResult getDeviceRecordsClient()
        {
            GetDeviceRecordsResult result = new GetDeviceRecordsResult();
            string UriPath = MakeUriPath("devices", "");

            // Create URI
            string Uri_QueryString = "";
            Dictionary<string, string> queryPairs = new Dictionary<string, string>();
            queryPairs.Add("_format", "JSON");
            // Build Query String
            if (queryPairs.Count() > 0) Uri_QueryString += "?" + string.Join("&", queryPairs.Select(x => x.Key + "=" + x.Value));

            // Create serverUri
            Uri serverUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            Uri uri = new Uri(UriPath + Uri_QueryString, UriKind.Relative);
            UriBuilder targerUri = new UriBuilder(new Uri(serverUri, uri));

            // Create HttpClient
            HttpClient client = new HttpClient(new HttpClientHandler() { UseDefaultCredentials = true, });

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", @"Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Same millisecond-to-whole-second conversion as the other HttpClient methods, for
                // example 30000 becoming 30 seconds.
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);
                var response = client.GetAsync(targerUri.ToString()).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                if (response.Headers.Server != null)
                {
                    result.Server = response.Headers.Server.ToString();
                }

                string responseBody = response.Content.ReadAsStringAsync().Result;
                // Parsed as an array of device records, matching getDeviceRecords.
                result.Devices = Utility.FromJson<GetDeviceRecordResponse[]>(responseBody);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;

                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }

                WaveApiResultError errorCode = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList()
                    .Where(x => result.ErrorMessage.Contains(((int)x).ToString()))
                    .FirstOrDefault();

                if (errorCode != 0)
                {
                    // Set only when a status between 200 and 505 was found in the message text;
                    // otherwise the HResult stays.
                    result.Error = (int)errorCode;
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
                // Unlike the sibling methods, this keeps e.ToString(), so ErrorMessage includes
                // the exception type and stack trace as well as the message.
                result.ErrorMessage = e.ToString();
            }

            client.Dispose();
            client = null;

            return result;
        }
        /// <summary>
        /// Awaited counterpart of getDeviceRecordsClient. It sends the same GET for the device list
        /// and fills Devices or the error fields in the same way.
        /// </summary>
        public async Task<GetDeviceRecordsResult> getDeviceRecordsAsync()
        {
            GetDeviceRecordsResult result = new GetDeviceRecordsResult();
            string UriPath = MakeUriPath("devices", "");

            // Create URI
            string Uri_QueryString = "";
            Dictionary<string, string> queryPairs = new Dictionary<string, string>();
            queryPairs.Add("_format", "JSON");
            // Build Query String
            if (queryPairs.Count() > 0) Uri_QueryString += "?" + string.Join("&", queryPairs.Select(x => x.Key + "=" + x.Value));

            // Create serverUri
            Uri serverUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            Uri uri = new Uri(UriPath + Uri_QueryString, UriKind.Relative);
            UriBuilder targerUri = new UriBuilder(new Uri(serverUri, uri));

            // Create HttpClient
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(httpClientHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", @"Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);
                var response = (await client.GetAsync(targerUri.ToString())).EnsureSuccessStatusCode();
                if (response.Headers.Server != null)
                {
                    result.Server = response.Headers.Server.ToString();
                }

                string responseBody = response.Content.ReadAsStringAsync().Result;
                // The body is parsed as an array of device records.
                result.Devices = Utility.FromJson<GetDeviceRecordResponse[]>(responseBody);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;

                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }

                WaveApiResultError errorCode = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList()
                    .Where(x => result.ErrorMessage.Contains(((int)x).ToString()))
                    .FirstOrDefault();

                if (errorCode != 0)
                {
                    result.Error = (int)errorCode;
                }
            }
            catch (TaskCanceledException)
            {
                // A TaskCanceledException here means HttpClient's own timeout elapsed, so the
                // fixed Timeout code and its text from WaveApiResultErrorDictionary are reported.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }

            // Runs on every path through the try, since the last catch takes any exception.
            client.Dispose();

            return result;
        }
        #endregion

        #region layouts
        /// <summary>
        /// Same HttpWebRequest, callback and timed-wait flow as getDeviceRecords, aimed at the
        /// layouts path for one layoutId and parsed into a single GetLayoutRecordResponse.
        /// </summary>
        public GetLayoutRecordResult getLayoutRecord(string layoutId)
        {
            GetLayoutRecordResult result = new GetLayoutRecordResult();
            string Method = "GET";
            string UriPath = MakeUriPath("layouts", layoutId);

            // Create URI
            string Uri_QueryString = "";
            Dictionary<string, string> queryPairs = new Dictionary<string, string>();
            queryPairs.Add("_format", "JSON");
            // Build Query String
            if (queryPairs.Count() > 0) Uri_QueryString += "?" + string.Join("&", queryPairs.Select(x => x.Key + "=" + x.Value));

            // Create serverUri
            Uri serverUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}");
            Uri uri = new Uri(UriPath + Uri_QueryString, UriKind.Relative);
            UriBuilder targerUri = new UriBuilder(new Uri(serverUri, uri));

            // Create Async Request and ManualResetEvent
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(targerUri.ToString());
            request.Method = Method;
            request.Credentials = CredentialCache.DefaultCredentials;
            // This timeout covers synchronous calls; the registered wait below is what limits this
            // asynchronous request to ConnectionTimeout ms.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            var allDone = new ManualResetEvent(false);

            // The callback and the timeout handler below both write to the same result object, and
            // whichever signals allDone first decides when the caller resumes.
            IAsyncResult asyncresult = request.BeginGetResponse(
                new AsyncCallback(asyncResult =>
                {
                    // State of request is asynchronous.
                    HttpWebRequest myHttpWebRequest = (HttpWebRequest)asyncResult.AsyncState;
                    try
                    {
                        HttpWebResponse myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.EndGetResponse(asyncResult);
                        using (Stream responseStream = myHttpWebResponse.GetResponseStream())
                        {
                            result.Server = myHttpWebResponse.Headers["Server"];
                            using (StreamReader readStream = new StreamReader(responseStream))
                            {
                                string responseBody = readStream.ReadToEnd();
                                // The layout reply is expected to be a single JSON object.
                                result.Response = Utility.FromJson<GetLayoutRecordResponse>(responseBody);
                            }
                        }

                        myHttpWebResponse.Close();
                    }
                    catch (WebException webex)
                    {
                        // The HTTP status code, when a response is attached, overwrites the
                        // WebExceptionStatus value set just before it.
                        if (webex.Status == WebExceptionStatus.ProtocolError)
                        {
                            result.Error = (int)webex.Status;
                            result.ErrorMessage = webex.Message;

                            if (webex.Response != null)
                            {
                                HttpWebResponse httpResponse = webex.Response as HttpWebResponse;
                                HttpStatusCode statusCode = httpResponse.StatusCode;
                                result.Error = (int)httpResponse.StatusCode;
                                webex.Response.Close();
                            }
                        }
                        else if (webex.Status != WebExceptionStatus.RequestCanceled) // RequestCancelled == Abort is called or RequestTimedOut occured
                        {
                            // Reached for failures other than an HTTP error reply or an abort,
                            // such as connection or name-resolution errors.
                            result.Error = (int)webex.Status;
                            result.ErrorMessage = webex.Message;
                        }
                    }
                    catch (Exception ex)
                    {
                        result.Error = (int)WaveApiResultError.UnknownError;
                        result.ErrorMessage = ex.Message;
                    }
                    // Signal the waiting thread.
                    allDone.Set();
                }),
                request);

            // Wait for response
            ThreadPool.RegisterWaitForSingleObject(asyncresult.AsyncWaitHandle,
                new WaitOrTimerCallback((state, timedOut) =>
                {
                    // timedOut is true only when ConnectionTimeout ms pass before the response
                    // handle signals.
                    if (timedOut)
                    {
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        HttpWebRequest requestState = state as HttpWebRequest;
                        if (requestState != null)
                            requestState.Abort();

                        allDone.Set();
                    }
                }), request, ConnectionTimeout, true);

            // Blocks the caller until the response callback or the timeout handler has filled
            // result.
            allDone.WaitOne();

            request = null;

            return result;
        }
        /// <summary>
        /// Fetches one layout record with a blocking HttpClient call, using the same URL, headers
        /// and error mapping as getDeviceRecordClient.
        /// </summary>
        public GetLayoutRecordResult getLayoutRecordClient(string layoutId)
        {
            GetLayoutRecordResult result = new GetLayoutRecordResult();
            string UriPath = MakeUriPath("layouts", layoutId);

            // Create URI
            string Uri_QueryString = "";
            Dictionary<string, string> queryPairs = new Dictionary<string, string>();
            queryPairs.Add("_format", "JSON");
            // Build Query String
            if (queryPairs.Count() > 0) Uri_QueryString += "?" + string.Join("&", queryPairs.Select(x => x.Key + "=" + x.Value));

            // Create serverUri
            Uri serverUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            Uri uri = new Uri(UriPath + Uri_QueryString, UriKind.Relative);
            UriBuilder targerUri = new UriBuilder(new Uri(serverUri, uri));

            // Create HttpClient
            HttpClient client = new HttpClient(new HttpClientHandler() { UseDefaultCredentials = true, });

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", @"Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Whole seconds from milliseconds by integer division, for example 1500 giving 1
                // second.
                client.Timeout = new TimeSpan(0, 0, ConnectionTimeout / 1000);
                var response = client.GetAsync(targerUri.ToString()).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                if (response.Headers.Server != null)
                {
                    result.Server = response.Headers.Server.ToString();
                }

                string responseBody = response.Content.ReadAsStringAsync().Result;
                // The body is parsed as a single layout record.
                result.Response = Utility.FromJson<GetLayoutRecordResponse>(responseBody);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;

                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }

                // The first enum member in declaration order valued 200 to 505 whose digits appear
                // in the combined message replaces the HResult. The enum's zero value means no
                // match.
                WaveApiResultError errorCode = Enum.GetValues(typeof(WaveApiResultError))
                    .Cast<WaveApiResultError>()
                    .Where(x => (int)x >= 200 && (int)x <= 505)
                    .ToList()
                    .Where(x => result.ErrorMessage.Contains(((int)x).ToString()))
                    .FirstOrDefault();

                if (errorCode != 0)
                {
                    result.Error = (int)errorCode;
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient's timeout surfaces here rather than in the HttpRequestException
                // catch.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }

            // Disposes the client and the handler it owns on every path through the try before the
            // result is returned.
            client.Dispose();
            client = null;

            return result;
        }
        #endregion
    }
}
