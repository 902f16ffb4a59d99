/*
 * Fetches bookmark and device records from a REST server and packs each reply or failure into a
 * result object, so request errors are reported through Error and ErrorMessage rather than thrown.
 * Every method builds an absolute URI from UriScheme, HostAddress and a path from MakeUriPath, and
 * appends a query string that always carries _format=JSON. Each request authenticates with the
 * values from GetAuthScheme and GetAuthorizationParam plus the process's default credentials.
 * Server certificates are accepted only when TLS validation reports no policy errors. Two
 * transports are used: HttpClient, either blocked on or awaited, maps failures by scanning the
 * exception text for an HTTP status code; HttpWebRequest with BeginGetResponse pairs a thread-pool
 * timeout wait with a ManualResetEvent, so the caller blocks until the response callback or the
 * timeout releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace WaveVMSApi
{
    public partial class WaveRESTClient : IDisposable
    {
        #region GetBookmarkRecord
        /// <summary>
        /// Blocking single-device lookup over HttpClient: it requests devices/{deviceId}/bookmarks
        /// and parses the body as one GetBookmarkRecordResponse. Failures inside the try are
        /// recorded on the result; the URI building before the try is outside that handling.
        /// </summary>
        public GetBookmarkRecordResult getBookmarkRecordClient(string deviceId)
        {
            var result = new GetBookmarkRecordResult();

            var sEndpoint = MakeUriPath("devices", deviceId, "bookmarks");
            var sParams = "";

            // Only _format travels in the query here, because deviceId is part of the path.
            var dictQueryString = new Dictionary<String, String>
            {
                { "_format", "JSON" },
            };
            // The check always passes because _format is always present. Pairs are joined as
            // key=value with '&', as given and without escaping, giving "?_format=JSON" here.
            if (dictQueryString.Count() > 0)
            {
                sParams += "?" + string.Join("&", dictQueryString.Select(x => x.Key + "=" + x.Value));
            }

            var uriService = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var uriPathAndQueryString = new Uri(sEndpoint + sParams, UriKind.Relative);
            var uri = new UriBuilder(new Uri(uriService, uriPathAndQueryString));

            // Default credentials answer authentication challenges with the process identity. The
            // callback accepts the server certificate only when validation found no SSL policy
            // errors, so an untrusted chain or name mismatch fails the request with an
            // HttpRequestException.
            var handler = new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (HttpRequestMessage requestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslErrors)
                                                            => { return sslErrors == SslPolicyErrors.None; }
            };
            // The client is built over this handler, so disposing the client at the end also
            // releases the handler and its connections.
            var client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // Scheme and parameter are fetched anew for each call and passed to
                // AuthenticationHeaderValue separately.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // _ConnectionTimeout is treated as milliseconds and truncated to whole seconds by
                // integer division: 15000 gives 15 s, 1500 gives 1 s, and any value under 1000
                // gives zero.
                client.Timeout = new TimeSpan(0, 0, WaveRESTClient._ConnectionTimeout / 1000);
                // GetAwaiter().GetResult() blocks and rethrows the original exception instead of
                // an AggregateException, so the typed catches below match. EnsureSuccessStatusCode
                // turns any non-2xx reply into an HttpRequestException whose message contains the
                // numeric status.
                var httpResponse = client.GetAsync(uri.ToString()).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                // The Server header values are kept as text when the collection is present.
                var server = httpResponse.Headers.Server;
                if (server != null)
                {
                    result.Server = server.ToString();
                }
                // Because .Result is used, a failure while reading the body arrives wrapped in
                // AggregateException and is handled by the general catch, as is a JSON parse
                // failure on the next line.
                var s = httpResponse.Content.ReadAsStringAsync().Result;
                result.Response = Utility.FromJson<GetBookmarkRecordResponse>(s);
            }
            catch (HttpRequestException e)
            {
                // The HResult and message are kept as a fallback. Any inner exception message,
                // such as socket or TLS detail, is appended on a new line.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }
                // Enum.GetValues returns members in ascending value order. This takes the first
                // member valued 200 to 505 whose decimal digits occur in the message. For
                // "Response status code does not indicate success: 404 (Not Found).", Error
                // becomes 404 if such a member exists; with no match the HResult stays.
                foreach (WaveApiResultError err in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList() )
                {
                    string errCode = ((int)err).ToString();
                    // This is a plain substring test, so digits anywhere in the text, including
                    // the appended inner message, can match.
                    if ( result.ErrorMessage.Contains(errCode) )
                    {
                        result.Error = (int)err;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports its Timeout elapsing as TaskCanceledException. That case is
                // mapped to the Timeout code, with its text looked up in
                // WaveApiResultErrorDictionary.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                // Any other failure keeps its own HResult and message, with no mapping.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // Runs after the try or whichever catch handled the failure, releasing the client on
            // both success and error paths.
            client.Dispose();
            client = null;

            return result;
        }

        /// <summary>
        /// Awaiting counterpart of getBookmarkRecordClient, with the same URI, headers, truncated
        /// timeout and error mapping; only the wait for the response is awaited.
        /// </summary>
        public async Task<GetBookmarkRecordResult> getBookmarkRecordAsync(string deviceId)
        {
            var result = new GetBookmarkRecordResult();

            var sEndpoint = MakeUriPath("devices", deviceId, "bookmarks");
            var sParams = "";

            var dictQueryString = new Dictionary<String, String>
            {
                { "_format", "JSON" },
            };
            if (dictQueryString.Count() > 0)
            {
                sParams += "?" + string.Join("&", dictQueryString.Select(x => x.Key + "=" + x.Value));
            }

            var uriService = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var uriPathAndQueryString = new Uri(sEndpoint + sParams, UriKind.Relative);
            var uri = new UriBuilder(new Uri(uriService, uriPathAndQueryString));

            var handler = new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (HttpRequestMessage requestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslErrors)
                                                            => { return sslErrors == SslPolicyErrors.None; }
            };
            var client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, WaveRESTClient._ConnectionTimeout / 1000);
                // Awaiting unwraps the task, so failures reach the typed catches directly, just as
                // GetResult does in the blocking version.
                var httpResponse = (await client.GetAsync(uri.ToString())).EnsureSuccessStatusCode();
                var server = httpResponse.Headers.Server;
                if (server != null)
                {
                    result.Server = server.ToString();
                }
                // The body is still read with .Result, so a read failure arrives as
                // AggregateException and is handled by the general catch.
                var s = httpResponse.Content.ReadAsStringAsync().Result;
                result.Response = Utility.FromJson<GetBookmarkRecordResponse>(s);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if ( e.InnerException != null )
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }
                // Same status scan as the blocking method: the first enum value from 200 to 505
                // whose digits appear in the message replaces the HResult.
                foreach (WaveApiResultError err in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList() )
                {
                    string errCode = ((int)err).ToString();
                    if ( result.ErrorMessage.Contains(errCode) )
                    {
                        result.Error = (int)err;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // A TaskCanceledException here means the client Timeout elapsed and is reported as
                // the Timeout code.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // The client and its handler are released once the result is filled.
            client.Dispose();

            return result;
        }
        #endregion

        #region GetBookmarkRecords
        /// <summary>
        /// Blocking bookmark query over HttpWebRequest. The path uses "*" in the device slot, and
        /// the device, time window and limit travel as query parameters. The reply is parsed as an
        /// array into Bookmarks. The caller waits on allDone until the response callback or the
        /// timeout wait sets it.
        /// </summary>
        public GetBookmarkRecordsResult getBookmarkRecords(string deviceId, DateTime? dtFrom = null, DateTime? dtTo = null, int limit = 0)
        {
            var result = new GetBookmarkRecordsResult();

            var endpointType = "GET";
            var sEndpoint = MakeUriPath("devices", "*", "bookmarks");
            var sParams = "";

            // deviceId is always added. A null id joins as an empty value, giving "deviceId=".
            Dictionary<String, String> dictQueryString = new Dictionary<String, String>
            {
                { "deviceId", deviceId }
            };
            if (dtFrom.HasValue)
            {
                // Local times are converted to UTC epoch milliseconds by
                // Utility.LocalDateTimeToUtcMs. A bound that is null is left out, so the window
                // can be open on either side.
                dictQueryString.Add("startTimeMs", Utility.LocalDateTimeToUtcMs(dtFrom.Value).ToString());
            }
            if (dtTo.HasValue)
            {
                dictQueryString.Add("endTimeMs", Utility.LocalDateTimeToUtcMs(dtTo.Value).ToString());
            }
            // A limit of zero or below sends no limit parameter.
            if (limit > 0)
            {
                dictQueryString.Add("limit", limit.ToString());
            }
            // _format is always added, so the count check below always holds.
            dictQueryString.Add("_format", "JSON");
            if (dictQueryString.Count() > 0)
            {
                sParams += "?" + string.Join("&", dictQueryString.Select(x => x.Key + "=" + x.Value));
            }

            // Same base-plus-relative composition as the HttpClient methods.
            var uriService = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var uriPathAndQueryString = new Uri(sEndpoint + sParams, UriKind.Relative);
            var maker = new UriBuilder(new Uri(uriService, uriPathAndQueryString));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(maker.ToString());
            request.Method = endpointType;
            // DefaultCredentials supplies the process identity when the server challenges for
            // authentication.
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;
            // The callback belongs to this request only and accepts the certificate only when
            // there are no SSL policy errors. A rejected certificate surfaces as a WebException in
            // the callback.
            request.ServerCertificateValidationCallback += (requestMessage, certificate, chain, sslErrors) =>
            {
                return sslErrors == SslPolicyErrors.None;
            };
            // HttpWebRequest.Timeout does not apply to BeginGetResponse, so the registered wait
            // below enforces the limit. ReadWriteTimeout bounds the stream reads in the callback,
            // and ContinueTimeout bounds the wait for a 100-Continue reply; all three take
            // _ConnectionTimeout as milliseconds.
            request.Timeout = WaveRESTClient._ConnectionTimeout;
            request.ContinueTimeout = WaveRESTClient._ConnectionTimeout;
            request.ReadWriteTimeout = WaveRESTClient._ConnectionTimeout;
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", $"{ GetAuthScheme() } { GetAuthorizationParam() }");

            // Starts unsignaled and is set by whichever finishes first, the response callback or
            // the timeout branch. As a manual-reset event, it stays set when the aborted callback
            // calls Set a second time.
            var allDone = new ManualResetEvent(false);
            // Watches the request's AsyncWaitHandle for ConnectionTimeout with executeOnlyOnce
            // true, so the wait callback runs once. If the response completes first it runs with
            // timedOut false and does nothing. If the limit passes first it runs with timedOut
            // true.
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetResponse((asyncResult) =>
                {
                    // The request comes back through AsyncState because it was passed as the state
                    // argument of BeginGetResponse.
                    var req = (HttpWebRequest)asyncResult.AsyncState;

                    try
                    {
                        // EndGetResponse throws WebException for non-2xx replies, connection or
                        // TLS failures and aborted requests; these cases are sorted below.
                        var response = (HttpWebResponse)req.EndGetResponse(asyncResult);
                        using (var stream = response.GetResponseStream())
                        {
                            // Null when the reply has no Server header.
                            result.Server = response.Headers["Server"];
                            using (var reader = new StreamReader(stream))
                            {
                                var s = reader.ReadToEnd();
                                // A JSON parse failure here ends in the general catch as
                                // UnknownError.
                                result.Bookmarks = Utility.FromJson<GetBookmarkRecordResponse[]>(s);
                            }
                        }
                        // Closing the response releases its connection so the keep-alive
                        // connection can be reused.
                        response.Close();
                    }
                    catch (WebException we)
                    {
                        var statusCode = 0;

                        // ProtocolError means the server answered with an error status. The
                        // WebExceptionStatus value is recorded first and then replaced by the HTTP
                        // status when a response is attached, so a 401 reply gives Error 401 with
                        // the exception message.
                        if (we.Status == WebExceptionStatus.ProtocolError)
                        {
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                            if (we.Response != null)
                            {
                                var response = (we.Response as HttpWebResponse);
                                statusCode = (int)response.StatusCode;
                                result.Error = (int)(response.StatusCode);
                                // The error response is closed as well, so its connection is not
                                // held.
                                response.Close();
                            }
                        }
                        else
                        if (we.Status == WebExceptionStatus.RequestCanceled)
                        {
                            // aborted after the timeout
                        }
                        else
                        {
                            // Other statuses, such as name resolution, connect or trust failures,
                            // record the numeric WebExceptionStatus value and the exception
                            // message.
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any non-web failure, such as malformed JSON, is recorded as UnknownError
                        // with the exception message.
                        result.Error = (int)WaveApiResultError.UnknownError;
                        result.ErrorMessage = exc.Message;
                    }
                    // Reached on every callback outcome, including the RequestCanceled case that
                    // follows a timeout abort.
                    allDone.Set();
                }, request).AsyncWaitHandle,
                (state, timedOut) =>
                {
                    // On timeout the Timeout error is written before the request is aborted, so
                    // the pending response callback ends with RequestCanceled and leaves it in place.
                    if (timedOut)
                    {
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];

                        // The state is the request passed to RegisterWaitForSingleObject.
                        var hwr = state as HttpWebRequest;
                        if (hwr != null)
                        {
                            hwr.Abort();
                        }

                        // Releases the caller right away, without waiting for the aborted
                        // request's callback.
                        allDone.Set();
                    }
                },
                request,
                ConnectionTimeout, true);
            // Has no timeout of its own and relies on the registered wait or the response callback
            // to release the thread.
            allDone.WaitOne();
            request = null;

            return result;
        }

        /// <summary>
        /// HttpClient version of getBookmarkRecords with the same query parameters and "*" path.
        /// Failures are mapped through the HttpRequestException status scan and
        /// TaskCanceledException, not through WebExceptionStatus.
        /// </summary>
        public GetBookmarkRecordsResult getBookmarkRecordsClient(string deviceId, DateTime? dtFrom = null, DateTime? dtTo = null, int limit = 0)
        {
            var result = new GetBookmarkRecordsResult();

            var sEndpoint = MakeUriPath("devices", "*", "bookmarks");
            var sParams = "";

            var dictQueryString = new Dictionary<String, String>
            {
                { "deviceId", deviceId }
            };
            if (dtFrom.HasValue)
            {
                dictQueryString.Add("startTimeMs", Utility.LocalDateTimeToUtcMs(dtFrom.Value).ToString());
            }
            if (dtTo.HasValue)
            {
                dictQueryString.Add("endTimeMs", Utility.LocalDateTimeToUtcMs(dtTo.Value).ToString());
            }
            if (limit > 0)
            {
                dictQueryString.Add("limit", limit.ToString());
            }
            dictQueryString.Add("_format", "JSON");
            if (dictQueryString.Count() > 0)
            {
                sParams += "?" + string.Join("&", dictQueryString.Select(x => x.Key + "=" + x.Value));
            }

            var uriService = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var uriPathAndQueryString = new Uri(sEndpoint + sParams, UriKind.Relative);
            var uri = new UriBuilder(new Uri(uriService, uriPathAndQueryString));

            var handler = new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (HttpRequestMessage requestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslErrors)
                                                            => { return sslErrors == SslPolicyErrors.None; }
            };
            var client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Same truncation to whole seconds: 2500 ms becomes a 2 s client timeout.
                client.Timeout = new TimeSpan(0, 0, WaveRESTClient._ConnectionTimeout / 1000);
                // Blocks on the task and rethrows the unwrapped exception, so the typed catches
                // apply.
                var httpResponse = client.GetAsync(uri.ToString()).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                var server = httpResponse.Headers.Server;
                if (server != null)
                {
                    result.Server = server.ToString();
                }
                var s = httpResponse.Content.ReadAsStringAsync().Result;
                // The body is expected to be a JSON array and fills Bookmarks.
                result.Bookmarks = Utility.FromJson<GetBookmarkRecordResponse[]>(s);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                }
                // The first enum value from 200 to 505 found in the message text replaces the
                // HResult.
                foreach (WaveApiResultError err in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList() )
                {
                    string errCode = ((int)err).ToString();
                    if ( result.ErrorMessage.Contains(errCode) )
                    {
                        result.Error = (int)err;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // The client timeout elapsing surfaces as TaskCanceledException and is reported as
                // Timeout.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // Reached after the try or whichever catch handled the failure.
            client.Dispose();
            client = null;

            return result;
        }

        /// <summary>
        /// Takes no parameters: it requests the "*" bookmarks path with only _format=JSON, so no
        /// deviceId, time window or limit is sent. Otherwise it mirrors getBookmarkRecordsClient,
        /// with the request awaited.
        /// </summary>
        public async Task<GetBookmarkRecordsResult> getBookmarkRecordsAsync()
        {
            var result = new GetBookmarkRecordsResult();

            var sEndpoint = MakeUriPath("devices", "*", "bookmarks");
            var sParams = "";

            var dictQueryString = new Dictionary<String, String>
            {
                { "_format", "JSON" },
            };
            if (dictQueryString.Count() > 0)
            {
                sParams += "?" + string.Join("&", dictQueryString.Select(x => x.Key + "=" + x.Value));
            }

            var uriService = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var uriPathAndQueryString = new Uri(sEndpoint + sParams, UriKind.Relative);
            var uri = new UriBuilder(new Uri(uriService, uriPathAndQueryString));

            var handler = new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (HttpRequestMessage requestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslErrors)
                                                            => { return sslErrors == SslPolicyErrors.None; }
            };
            var client = new HttpClient(handler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, WaveRESTClient._ConnectionTimeout / 1000);
                // Awaited, so HttpRequestException and TaskCanceledException reach their own
                // catches unwrapped.
                var httpResponse = (await client.GetAsync(uri.ToString())).EnsureSuccessStatusCode();
                var server = httpResponse.Headers.Server;
                if (server != null)
                {
                    result.Server = server.ToString();
                }
                var s = httpResponse.Content.ReadAsStringAsync().Result;
                // A read failure through .Result or a parse failure goes to the general catch.
                result.Bookmarks = Utility.FromJson<GetBookmarkRecordResponse[]>(s);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                // The inner message is appended when present; the statement has no braces here.
                if ( e.InnerException != null )
                    result.ErrorMessage += Environment.NewLine + e.InnerException.Message;
                // Same ascending scan over enum values from 200 to 505 as the other HttpClient
                // methods.
                foreach (WaveApiResultError err in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList() )
                {
                    string errCode = ((int)err).ToString();
                    if ( result.ErrorMessage.Contains(errCode) )
                    {
                        result.Error = (int)err;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Timeout mapping for the elapsed client timeout.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            // Releases the client and its handler.
            client.Dispose();

            return result;
        }
        #endregion

        #region GetDeviceRecord
        /// <summary>
        /// Blocking fetch of one device record over HttpWebRequest, using the same callback,
        /// timeout wait and WebException mapping as getBookmarkRecords. The body is parsed as a
        /// single GetDeviceRecordResponse into Response.
        /// </summary>
        public GetDeviceRecordResult getDeviceRecord(string deviceId)
        {
            var result = new GetDeviceRecordResult();

            var endpointType = "GET";
            // The device id sits in the path and the third segment is passed empty, so the query
            // carries only _format.
            var sEndpoint = MakeUriPath("devices", deviceId, "");
            var sParams = "";

            Dictionary<String, String> dictQueryString = new Dictionary<String, String>
            {
                { "_format", "JSON" }
            };
            if (dictQueryString.Count() > 0)
            {
                sParams += "?" + string.Join("&", dictQueryString.Select(x => x.Key + "=" + x.Value));
            }

            var uriService = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var uriPathAndQueryString = new Uri(sEndpoint + sParams, UriKind.Relative);
            var uri = new UriBuilder(new Uri(uriService, uriPathAndQueryString));

            // The request is built from the composed URI text.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri.ToString());
            request.Method = endpointType;
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += (requestMessage, certificate, chain, sslErrors) =>
            {
                return sslErrors == SslPolicyErrors.None;
            };
            // These limits cover synchronous calls and stream reads only; the asynchronous wait
            // below is bounded by the registered ConnectionTimeout.
            request.Timeout = WaveRESTClient._ConnectionTimeout;
            request.ContinueTimeout = WaveRESTClient._ConnectionTimeout;
            request.ReadWriteTimeout = WaveRESTClient._ConnectionTimeout;
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", $"{ GetAuthScheme() } { GetAuthorizationParam() }");

            // Set by the response callback or by the timeout branch, whichever comes first.
            var allDone = new ManualResetEvent(false);
            // Same arrangement as getBookmarkRecords: the request's wait handle is watched once
            // for ConnectionTimeout, with the request as state.
            ThreadPool.RegisterWaitForSingleObject(
                request.BeginGetResponse((asyncResult) =>
                {
                    var req = (HttpWebRequest)asyncResult.AsyncState;

                    try
                    {
                        // Non-2xx replies, transport failures and aborts throw WebException here.
                        var response = (HttpWebResponse)req.EndGetResponse(asyncResult);
                        using (var stream = response.GetResponseStream())
                        {
                            // The Server header, or null when absent, is stored before the body is
                            // read.
                            result.Server = response.Headers["Server"];
                            using (var reader = new StreamReader(stream))
                            {
                                var s = reader.ReadToEnd();
                                // Unlike the bookmark list, the body is parsed as a single object.
                                result.Response = Utility.FromJson<GetDeviceRecordResponse>(s);
                            }
                        }
                        response.Close();
                    }
                    catch (WebException we)
                    {
                        var statusCode = 0;

                        // With an attached response, the HTTP status replaces the
                        // WebExceptionStatus value, so a 404 reply yields Error 404.
                        if (we.Status == WebExceptionStatus.ProtocolError)
                        {
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                            if (we.Response != null)
                            {
                                var response = (we.Response as HttpWebResponse);
                                statusCode = (int)response.StatusCode;
                                result.Error = (int)(response.StatusCode);
                                // we.Response is the same object cast above, so this closes the
                                // error response and frees its connection.
                                we.Response.Close();
                            }
                        }
                        else
                        if (we.Status == WebExceptionStatus.RequestCanceled)
                        {
                            // aborted after the timeout
                        }
                        else
                        {
                            // Non-protocol failures record the numeric WebExceptionStatus value
                            // and the message.
                            result.Error = (int)we.Status;
                            result.ErrorMessage = we.Message;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Other exceptions, including parse errors, become UnknownError.
                        result.Error = (int)WaveApiResultError.UnknownError;
                        result.ErrorMessage = exc.Message;
                    }
                    // Signals the waiting caller for every callback outcome.
                    allDone.Set();
                }, request).AsyncWaitHandle,
                (state, timedOut) =>
                {
                    // Timeout branch: Timeout is recorded before the abort, and the callback's
                    // RequestCanceled case then leaves it unchanged.
                    if (timedOut)
                    {
                        result.Error = (int)WaveApiResultError.Timeout;
                        result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        var hwr = state as HttpWebRequest;
                        if (hwr != null)
                        {
                            // Aborting makes the pending BeginGetResponse complete, so its
                            // callback runs and ends.
                            hwr.Abort();
                        }

                        // Releases the caller without waiting for the aborted callback.
                        allDone.Set();
                    }
                },
                request,
                ConnectionTimeout, true);
            // Blocks the calling thread until the response callback or the timeout branch signals.
            allDone.WaitOne();
            request = null;

            return result;
        }
        #endregion
    }

}
