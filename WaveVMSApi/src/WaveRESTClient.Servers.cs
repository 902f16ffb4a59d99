/*
 * Sends authenticated HTTP requests to a REST server for layouts, servers and device bookmarks, in
 * blocking and awaitable variants, and records failures in the returned result object. Each method
 * appends a fixed _format=JSON query to a path from MakeUriPath and resolves it against a base
 * built from UriScheme and HostAddress. It sends the request with default Windows credentials and
 * an Authorization header from GetAuthScheme and GetAuthorizationParam, then copies the reply's
 * Server header into the result. The HttpClient methods map failures by exception type, while the
 * blocking GET methods use HttpWebRequest with a thread-pool timer and an event to enforce the
 * timeout. On success only Server and any parsed body are filled; on failure Error and
 * ErrorMessage carry a numeric code and text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading;

namespace WaveVMSApi
{
    public partial class WaveRESTClient : System.IDisposable
    {
        /// <summary>
        /// Sends an HTTP DELETE for the given layout and blocks the calling thread until it
        /// finishes. No response body is read, so a success fills only Server and leaves Error and
        /// ErrorMessage untouched.
        /// </summary>
        public WaveResult DeleteLayoutRecordClient(string layoutId)
        {
            WaveResult result = new WaveResult();
            string Uri = MakeUriPath("layouts" , layoutId , "");

            string queryParam = "";

            // We force using JSON as successful result.
            Dictionary<string, string> updateKVParams = new Dictionary<string, string>
            {
                {"_format" , "JSON"}
            };

            if (updateKVParams.Count() > 0)
            {
                // With the single _format entry this makes queryParam "?_format=JSON", so a path p
                // is requested as p?_format=JSON.
                queryParam = queryParam + "?" + string.Join("&", updateKVParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, System.Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            // UriKind.Relative makes this constructor throw UriFormatException if the path plus
            // query parses as an absolute URI; that is also outside the try block.
            Uri relativeUri = new Uri(Uri + queryParam, UriKind.Relative);

            var builder = new UriBuilder(new Uri(baseUri, relativeUri));

            // NOTE: Accept the server certificate only when it validates without errors.
            var webRequestHandler = new HttpClientHandler();
            // Offers the credentials of the current security context when the server answers with
            // an authentication challenge such as Negotiate or NTLM.
            webRequestHandler.UseDefaultCredentials = true;
            // Returning false on any policy error fails the TLS handshake. That surfaces as an
            // HttpRequestException whose inner exception describes the certificate problem, and
            // that text is appended to ErrorMessage below.
            webRequestHandler.ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) => { return sslErrors == SslPolicyErrors.None; };

            // The client is built over the handler with the default ownership, so disposing the
            // client after the try/catch also disposes the handler and its connections.
            HttpClient client = new HttpClient(webRequestHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // _ConnectionTimeout is in milliseconds and is cut to whole seconds by integer
                // division: 30000 gives 30 s, and 2500 gives 2 s. A value below 1000 gives zero,
                // which the setter rejects with ArgumentOutOfRangeException; the general catch
                // records that exception.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                // Blocks on the task; GetAwaiter().GetResult() rethrows the original exception
                // rather than an AggregateException. EnsureSuccessStatusCode throws
                // HttpRequestException for any status outside 200-299, so every non-success reply
                // reaches the first catch, while an elapsed client timeout reaches the
                // TaskCanceledException catch.
                HttpResponseMessage response = client.DeleteAsync(builder.ToString()).GetAwaiter().GetResult().EnsureSuccessStatusCode();

                var serverHeader = response.Headers.Server;
                if (serverHeader != null)
                {
                    result.Server = serverHeader.ToString();
                }
            }
            catch (HttpRequestException ex)
            {
                // HResult is the exception's HRESULT, not an HTTP status; it remains the Error
                // unless the scan below finds a status number in the text.
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    // Joining the inner message keeps the lower-level cause, such as a socket or
                    // certificate failure, in the same string the scan below searches.
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // Attempt to find and set a more specific error that could have caused an HTTP 500 error.
                foreach (WaveApiResultError temp in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200) && !((int)x > 505)).ToList())
                {
                    // The candidates are the enum members valued 200 through 505 inclusive, in the
                    // ascending order Enum.GetValues returns, and the first whose number appears
                    // anywhere in ErrorMessage wins. For example, "Response status code does not
                    // indicate success: 404 (Not Found)." sets Error to 404 if the enum defines
                    // that value; with no match the HResult stays.
                    string temp_str = ((int)temp).ToString();
                    if (result.ErrorMessage.Contains(temp_str))
                    {
                        result.Error = (int)temp;
                        break;
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // No cancellation token is passed, so this arises when HttpClient.Timeout elapses;
                // the text comes from the shared error dictionary rather than the exception.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                // Any other failure inside the try, such as the zero-second timeout being
                // rejected, is recorded with its HResult and message.
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
            }
            // Every exception inside the try is caught above, so disposal is reached on every path
            // that enters it.
            client.Dispose();
            client = null;
            return result;
        }

        /// <summary>
        /// Awaitable form of the layout delete, with the same URI, headers, timeout and error
        /// mapping as the blocking form; the send is awaited instead of blocked on.
        /// </summary>
        public async System.Threading.Tasks.Task<WaveResult> DeleteLayoutRecordAsync(string layoutId)
        {
            WaveResult result = new WaveResult();
            string Uri = MakeUriPath("layouts", layoutId, "");

            string queryParam = "";

            // We force using JSON as successful result.
            Dictionary<string, string> updateKVParams = new Dictionary<string, string>
            {
                {"_format" , "JSON"}
            };

            if (updateKVParams.Count() > 0)
            {
                queryParam = queryParam + "?" + string.Join("&", updateKVParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, System.Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relativeUri = new Uri(Uri + queryParam, UriKind.Relative);

            var builder = new UriBuilder(new Uri(baseUri, relativeUri));

            // NOTE: Accept the server certificate only when it validates without errors.
            var webRequestHandler = new HttpClientHandler();
            webRequestHandler.UseDefaultCredentials = true;
            webRequestHandler.ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) => { return sslErrors == SslPolicyErrors.None; };

            HttpClient client = new HttpClient(webRequestHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Same seconds conversion as the blocking delete: 2500 ms becomes 2 s, and
                // anything under 1000 is rejected and lands in the general catch.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                // Awaiting rethrows the task's exception with its own type, so the
                // HttpRequestException and TaskCanceledException catches below apply exactly as in
                // the blocking form.
                var response = (await client.DeleteAsync(builder.ToString())).EnsureSuccessStatusCode();

                var serverHeader = response.Headers.Server;
                if (serverHeader != null)
                {
                    result.Server = serverHeader.ToString();
                }
            }
            catch (HttpRequestException ex)
            {
                // Same fallback as the blocking delete: HResult and message first, then any status
                // number found in the combined text overrides Error.
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // Attempt to find and set a more specific error that could have caused an HTTP 500 error.
                foreach (WaveApiResultError temp in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200) && !((int)x > 505)).ToList())
                {
                    string temp_str = ((int)temp).ToString();
                    if (result.ErrorMessage.Contains(temp_str))
                    {
                        result.Error = (int)temp;
                        break;
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
            }
            // Unlike the blocking form, the local is not cleared afterwards; disposal alone
            // releases the client and its handler.
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Fetches one server record with HttpWebRequest and parses the JSON body into Response.
        /// The calling thread blocks on an event until the response callback or the timeout
        /// callback signals it.
        /// </summary>
        public GetServerRecordResult getServerRecord(string serverId)
        {
            GetServerRecordResult result = new GetServerRecordResult();

            string webMethod = "GET";

            string Uri = MakeUriPath("servers" , serverId, "");

            string queryParam = "";

            // We force using JSON as successful result.
            Dictionary<string, string> updateKVParams = new Dictionary<string, string>
            {
                {"_format" , "JSON"}
            };

            if (updateKVParams.Count() > 0)
            {
                queryParam = queryParam + "?" + string.Join("&", updateKVParams.Select(x => x.Key + "=" + x.Value));
            }

            // Without an explicit kind, the Uri constructor infers one from the string, and a
            // scheme-qualified address parses as absolute.
            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, System.Uri.SchemeDelimiter, HostAddress));
            Uri relativeUri = new Uri(Uri + queryParam, UriKind.Relative);


            // WebRequest.Create chooses the request type from the scheme. The cast holds for http
            // and https, but another scheme throws InvalidCastException to the caller, because
            // this is outside any catch.
            var request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(baseUri, relativeUri)).ToString());

            request.Method = webMethod;
            // DefaultCredentials supplies the identity of the current security context if the
            // server challenges for authentication.
            request.Credentials = CredentialCache.DefaultCredentials;
            // NOTE: Accept the server certificate only when it validates without errors.
            request.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback((requestMessage, certificate, chain, sslErrors) => { return (sslErrors == System.Net.Security.SslPolicyErrors.None) ? true : false; });

            // All three limits use _ConnectionTimeout in milliseconds. Timeout governs only
            // synchronous GetResponse, so the overall limit for the BeginGetResponse call below
            // comes from the registered wait. ReadWriteTimeout still bounds the blocking reads of
            // the response stream.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header value is the scheme and parameter joined by one space, the same pair the
            // HttpClient methods pass to AuthenticationHeaderValue.
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            // This is using the Asynchronous pattern that uses Wait handles to detect when the async call is complete.
            // There is a link below to the MSDN TimeOutWebRequest class that tell you more.
            // https://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.endgetresponse(v=vs.110).aspx
            ManualResetEvent allDone = new ManualResetEvent(false);
            // BeginGetResponse starts the request with the request itself as state, and its
            // AsyncWaitHandle is registered with the thread pool. If the handle signals first, the
            // wait callback runs with timedOut false and does nothing. If the ConnectionTimeout
            // interval passes first, it runs with timedOut true. executeOnlyOnce is true, so the
            // wait callback runs at most once.
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback((asyncResult) =>
            {
                // AsyncState is the request passed to BeginGetResponse, so EndGetResponse is
                // called on the object that started the call.
                var innerReq = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    // EndGetResponse throws WebException for error statuses and transport
                    // failures, so only successful replies reach the parsing below.
                    var response = (HttpWebResponse)innerReq.EndGetResponse(asyncResult);
                    using (var streamResponse = response.GetResponseStream())
                    {
                        // The Server header is read before the body; it is null when the reply has
                        // none.
                        result.Server = response.Headers["Server"];
                        using (var streamReader = new System.IO.StreamReader(streamResponse))
                        {
                            var responseString = streamReader.ReadToEnd();

                            // The whole body is read as text and deserialized into a single server
                            // record.
                            result.Response = Utility.FromJson<GetServerRecordResponse>(responseString);
                        }
                    }
                    response.Close();
                }
                catch(WebException ex)
                {
                    // ProtocolError means the server answered with an error status. Error first
                    // takes the WebExceptionStatus value and is then replaced by the HTTP status
                    // of the attached response; for example, a 404 reply sets Error to 404.
                    // Closing that response frees its connection.
                    if(ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                        if (ex.Response != null)
                        {
                            var temp = ex.Response as HttpWebResponse;
                            result.Error = (int)temp.StatusCode;
                            ex.Response.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        // RequestCanceled is left unrecorded because Abort in the timeout callback
                        // produces it, and writing here would replace the Timeout error already
                        // stored. Other statuses, such as ConnectFailure or TrustFailure for a
                        // rejected certificate, store their enum value.
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception in the callback, including one raised while reading the
                    // body or by FromJson, is recorded as Unknown with its message.
                    result.Error = (int)WaveApiResultError.Unknown;
                    result.ErrorMessage = ex.Message;
                }

                // Signalling on every path releases the WaitOne below; if the timeout callback has
                // already set the event, this second Set changes nothing.
                allDone.Set();

            }), request).AsyncWaitHandle,
                 new WaitOrTimerCallback((state, timedOut) =>
                 {
                     // Runs on a pool thread when the interval passes before the response handle
                     // signals; the request arrives as state.
                     if (timedOut)
                     {
                         result.Error = (int)WaveApiResultError.Timeout;
                         result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                         HttpWebRequest httpWebRequest = state as HttpWebRequest;
                         if (httpWebRequest != null)
                         {
                             // Aborting makes the pending EndGetResponse throw WebException with
                             // RequestCanceled, which the response callback does not record, so
                             // the Timeout error stands.
                             httpWebRequest.Abort();
                         }

                         // Releases the caller at once on timeout instead of waiting for the
                         // aborted request's callback to finish.
                         allDone.Set();
                     }
                 }), request, ConnectionTimeout, true);

            // Returns when the response callback finishes or the timeout fires; result then holds
            // whatever that callback wrote.
            allDone.WaitOne();
            
            request = null;

            return result;
        }

        /// <summary>
        /// Awaitable GET for one server record over HttpClient, with the same URI, credentials,
        /// certificate rule, seconds conversion and error mapping as the layout delete. It also
        /// parses the JSON body into Response.
        /// </summary>
        public async System.Threading.Tasks.Task<GetServerRecordResult> getServerRecordAsync(string serverId)
        {
            GetServerRecordResult result = new GetServerRecordResult();

            string Uri = MakeUriPath("servers", serverId, "");

            string queryParam = "";

            // We force using JSON as successful result.
            Dictionary<string, string> updateKVParams = new Dictionary<string, string>
            {
                {"_format" , "JSON"}
            };

            if (updateKVParams.Count() > 0)
            {
                queryParam = queryParam + "?" + string.Join("&", updateKVParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, System.Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relativeUri = new Uri(Uri + queryParam, UriKind.Relative);

            var builder = new UriBuilder(new Uri(baseUri, relativeUri));

            // NOTE: Accept the server certificate only when it validates without errors.
            var webRequestHandler = new HttpClientHandler();
            webRequestHandler.UseDefaultCredentials = true;
            webRequestHandler.ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) => { return sslErrors == SslPolicyErrors.None; };

            HttpClient client = new HttpClient(webRequestHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                // Awaiting rethrows failures with their own types, so non-success statuses and
                // timeouts reach the specific catches below.
                HttpResponseMessage response = (await client.GetAsync(builder.ToString())).EnsureSuccessStatusCode();

                var serverHeader = response.Headers.Server;
                if (serverHeader != null)
                {
                    result.Server = serverHeader.ToString();
                }

                // Blocks on the read with Result; a failure here arrives wrapped in
                // AggregateException, which the general catch records with its HResult and
                // message.
                var contentString = response.Content.ReadAsStringAsync().Result;

                // The body is parsed only after a successful status, so Response stays unset on
                // every error path.
                result.Response = Utility.FromJson<GetServerRecordResponse>(contentString);
            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // Attempt to find and set a more specific error that could have caused an HTTP 500 error.
                foreach (WaveApiResultError temp in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200) && !((int)x > 505)).ToList())
                {
                    // For a 503 reply the message contains "503", so Error becomes 503 when the
                    // enum defines it; lower values are tested first, and the first match ends the
                    // scan.
                    string temp_str = ((int)temp).ToString();
                    if (result.ErrorMessage.Contains(temp_str))
                    {
                        result.Error = (int)temp;
                        break;
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
            }
            // All exceptions inside the try are caught, so disposal always follows the send.
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Synchronous list of all servers, using the same HttpWebRequest setup, wait-handle
        /// timeout and error mapping as getServerRecord. It passes empty id and sub-path arguments
        /// to MakeUriPath and parses the body as an array into Servers.
        /// </summary>
        public GetServerRecordsResult getServerRecords()
        {
            GetServerRecordsResult result = new GetServerRecordsResult();

            string webMethod = "GET";

            string Uri = MakeUriPath("servers" ,"", "");

            string queryParam = "";

            // We force using JSON as successful result.
            Dictionary<string, string> updateKVParams = new Dictionary<string, string>
            {
                {"_format" , "JSON"}
            };

            if (updateKVParams.Count() > 0)
            {
                queryParam = queryParam + "?" + string.Join("&", updateKVParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, System.Uri.SchemeDelimiter, HostAddress));
            Uri relativeUri = new Uri(Uri + queryParam, UriKind.Relative);


            var request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(baseUri, relativeUri)).ToString());

            request.Method = webMethod;
            request.Credentials = CredentialCache.DefaultCredentials;
            // NOTE: Accept the server certificate only when it validates without errors.
            request.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback((requestMessage, certificate, chain, sslErrors) => { return (sslErrors == System.Net.Security.SslPolicyErrors.None) ? true : false; });

            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            // This is using the Asynchronous pattern that uses Wait handles to detect when the async call is complete.
            // There is a link below to the MSDN TimeOutWebRequest class that tell you more.
            // https://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.endgetresponse(v=vs.110).aspx
            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback((asyncResult) =>
            {
                var innerReq = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    var response = (HttpWebResponse)innerReq.EndGetResponse(asyncResult);
                    using (var streamResponse = response.GetResponseStream())
                    {
                        result.Server = response.Headers["Server"];
                        using (var streamReader = new System.IO.StreamReader(streamResponse))
                        {
                            var responseString = streamReader.ReadToEnd();

                            // The body is parsed as an array of server records rather than a
                            // single object.
                            result.Servers = Utility.FromJson<GetServerRecordResponse[]>(responseString);
                        }
                    }
                    response.Close();
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                        if (ex.Response != null)
                        {
                            var temp = ex.Response as HttpWebResponse;
                            result.Error = (int)temp.StatusCode;
                            ex.Response.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        // Same RequestCanceled exclusion as in getServerRecord, so an aborted
                        // request keeps the Timeout code.
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }
                }
                catch (Exception ex)
                {
                    result.Error = (int)WaveApiResultError.Unknown;
                    result.ErrorMessage = ex.Message;
                }

                allDone.Set();

            }), request).AsyncWaitHandle,
                 new WaitOrTimerCallback((state, timedOut) =>
                 {
                     if (timedOut)
                     {
                         result.Error = (int)WaveApiResultError.Timeout;
                         result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                         HttpWebRequest httpWebRequest = state as HttpWebRequest;
                         if (httpWebRequest != null)
                         {
                             // Aborting cancels the pending request; its callback then sees
                             // RequestCanceled and leaves the result unchanged.
                             httpWebRequest.Abort();
                         }

                         allDone.Set();
                     }
                 }), request, ConnectionTimeout, true);

            allDone.WaitOne();

            request = null;

            return result;
        }

        /// <summary>
        /// Awaitable list of all servers, identical to getServerRecordAsync except for the empty
        /// MakeUriPath arguments and parsing the body as an array into Servers.
        /// </summary>
        public async System.Threading.Tasks.Task<GetServerRecordsResult> getServerRecordsAsync()
        {
            GetServerRecordsResult result = new GetServerRecordsResult();

            string Uri = MakeUriPath("servers" , "", "");

            string queryParam = "";

            // We force using JSON as successful result.
            Dictionary<string, string> updateKVParams = new Dictionary<string, string>
            {
                {"_format" , "JSON"}
            };

            if (updateKVParams.Count() > 0)
            {
                queryParam = queryParam + "?" + string.Join("&", updateKVParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, System.Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            Uri relativeUri = new Uri(Uri + queryParam, UriKind.Relative);

            var builder = new UriBuilder(new Uri(baseUri, relativeUri));

            // NOTE: Accept the server certificate only when it validates without errors.
            var webRequestHandler = new HttpClientHandler();
            webRequestHandler.UseDefaultCredentials = true;
            webRequestHandler.ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) => { return sslErrors == SslPolicyErrors.None; };

            HttpClient client = new HttpClient(webRequestHandler);

            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                HttpResponseMessage response = (await client.GetAsync(builder.ToString())).EnsureSuccessStatusCode();

                var serverHeader = response.Headers.Server;
                if (serverHeader != null)
                {
                    result.Server = serverHeader.ToString();
                }

                // Same blocking read as getServerRecordAsync; a read failure arrives wrapped in
                // AggregateException and is handled by the general catch.
                var contentString = response.Content.ReadAsStringAsync().Result;

                result.Servers = Utility.FromJson<GetServerRecordResponse[]>(contentString);
            }
            catch (HttpRequestException ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + ex.InnerException.Message;
                }

                // Attempt to find and set a more specific error that could have caused an HTTP 500 error.
                foreach (WaveApiResultError temp in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => ((int)x >= 200) && !((int)x > 505)).ToList())
                {
                    string temp_str = ((int)temp).ToString();
                    if (result.ErrorMessage.Contains(temp_str))
                    {
                        result.Error = (int)temp;
                        break;
                    }
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                result.Error = ex.HResult;
                result.ErrorMessage = ex.Message;
            }
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Synchronous fetch of a device's bookmarks, passing "devices", the device id and
        /// "bookmarks" to MakeUriPath. The request setup, timeout race and error mapping match
        /// getServerRecord.
        /// </summary>
        public GetBookmarkRecordResult getBookmarkRecord(string deviceId)
        {
            GetBookmarkRecordResult result = new GetBookmarkRecordResult();

            string webMethod = "GET";

            string Uri = MakeUriPath("devices" , deviceId, "bookmarks");

            string queryParam = "";

            // We force using JSON as successful result.
            Dictionary<string, string> updateKVParams = new Dictionary<string, string>
            {
                {"_format" , "JSON"}
            };

            if (updateKVParams.Count() > 0)
            {
                queryParam = queryParam + "?" + string.Join("&", updateKVParams.Select(x => x.Key + "=" + x.Value));
            }

            Uri baseUri = new Uri(string.Format("{0}{1}{2}", UriScheme, System.Uri.SchemeDelimiter, HostAddress));
            Uri relativeUri = new Uri(Uri + queryParam, UriKind.Relative);


            var request = (HttpWebRequest)WebRequest.Create(new UriBuilder(new Uri(baseUri, relativeUri)).ToString());

            request.Method = webMethod;
            request.Credentials = CredentialCache.DefaultCredentials;
            // NOTE: Accept the server certificate only when it validates without errors.
            request.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback((requestMessage, certificate, chain, sslErrors) => { return (sslErrors == System.Net.Security.SslPolicyErrors.None) ? true : false; });

            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.ContentType = "application/json";
            request.KeepAlive = true;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());

            // This is using the Asynchronous pattern that uses Wait handles to detect when the async call is complete.
            // There is a link below to the MSDN TimeOutWebRequest class that tell you more.
            // https://msdn.microsoft.com/en-us/library/system.net.httpwebrequest.endgetresponse(v=vs.110).aspx
            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(new AsyncCallback((asyncResult) =>
            {
                var innerReq = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    var response = (HttpWebResponse)innerReq.EndGetResponse(asyncResult);
                    using (var streamResponse = response.GetResponseStream())
                    {
                        result.Server = response.Headers["Server"];
                        using (var streamReader = new System.IO.StreamReader(streamResponse))
                        {
                            var responseString = streamReader.ReadToEnd();

                            // Parsed as one bookmark record object, not an array.
                            result.Response = Utility.FromJson<GetBookmarkRecordResponse>(responseString);
                        }
                    }
                    response.Close();
                }
                catch(WebException ex)
                {
                    if(ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                        if (ex.Response != null)
                        {
                            var temp = ex.Response as HttpWebResponse;
                            // As in the server methods, the HTTP status replaces the ProtocolError
                            // value; for example, a 401 reply sets Error to 401.
                            result.Error = (int)temp.StatusCode;
                            ex.Response.Close();
                        }
                    }
                    else if (ex.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)ex.Status;
                        result.ErrorMessage = ex.Message;
                    }
                }
                catch (Exception ex)
                {
                    result.Error = (int)WaveApiResultError.Unknown;
                    result.ErrorMessage = ex.Message;
                }

                allDone.Set();

            }), request).AsyncWaitHandle,
                 new WaitOrTimerCallback((state, timedOut) =>
                 {
                     if (timedOut)
                     {
                         result.Error = (int)WaveApiResultError.Timeout;
                         result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                         HttpWebRequest httpWebRequest = state as HttpWebRequest;
                         if (httpWebRequest != null)
                         {
                             httpWebRequest.Abort();
                         }

                         // Releases the waiting caller on timeout; the aborted request's later
                         // callback only calls Set again.
                         allDone.Set();
                     }
                 }), request, ConnectionTimeout, true);

            // Blocks until either callback has set the event, then returns the result that
            // callback filled.
            allDone.WaitOne();
            
            request = null;

            return result;
        }

    }
}
