using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using Newtonsoft.Json;
using System.Threading;

namespace WaveVMSApi
{
    public partial class WaveRESTClient : IDisposable
    {
        //below are the async request handlers
        //the authentication block is added to the underlying httpwebrequest in order to add authorization data properly

        #region "Layout API"

        /// <summary>
        /// get layout record based on the layout id/guid value
        /// </summary>
        /// <param name="layoutId"></param>
        /// <returns></returns>
        public async Task<GetLayoutRecordResult> getLayoutRecordAsync(String layoutId)
        {
            GetLayoutRecordResult result = new GetLayoutRecordResult();
            // An empty layoutId produces the same path as the collection endpoint. The response
            // would then be an array, and deserializing it as a single record would fail in the
            // general catch.
            var uri = MakeUriPath("layouts", layoutId, "");
            var queryPath = "";
            var queryParams = new Dictionary<String, String>()
            {
                { "_format", "JSON" }
            };
            if (queryParams.Count() > 0)
            {
                // Values are joined without URL encoding. That is enough for the fixed
                // "_format=JSON" pair, which gives "?_format=JSON".
                queryPath = queryPath + "?" + string.Join("&", queryParams.Select(x => x.Key + "=" + x.Value));
            }
            // Use BaseAddress and DefaultRequestHeaders for actual usage.
            var raddress = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            // The path must be relative so that combining it with raddress keeps the scheme and
            // host taken from UriScheme and HostAddress.
            var requestUri = new Uri(uri + queryPath, UriKind.Relative);
            // UriBuilder renders a Uri in string form of http://fabrikam.com:8080/#search 
            // when concatenated with any .NET Framework 4.5 stable release.  It will render as
            // http://fabrikam.com:8080/ in .NET 4.0. Workaround is to omit '#' fragment from host/domain argument.
            UriBuilder builder = new UriBuilder(new Uri(raddress, requestUri));


            HttpClientHandler ClientHandler = new HttpClientHandler();
            ClientHandler.UseDefaultCredentials = true;
            // A new client and handler are created for each call and disposed at the end, so no
            // connection settings or headers carry over between calls.
            HttpClient client = new HttpClient(ClientHandler);
            try
            {
                // Authorization and the timeout must be set before the first send. HttpClient does
                // not allow changing Timeout once a request has started.
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Integer division truncates to whole seconds: 15500 ms becomes 15 s. Any value
                // under 1000 gives a zero span, which HttpClient does not accept, and that
                // exception ends in the general catch below.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000); //add timeout in timespan
                HttpResponseMessage response = await client.GetAsync(builder.ToString());
                // A non-success status throws HttpRequestException here, so the body is never
                // parsed for error responses.
                response.EnsureSuccessStatusCode();
                //get the response headers here if you want to retain server information for some reason
                var head = response.Headers.Server;
                if (head != null)
                {
                    result.Server = head.ToString();
                }
                // The body is read by blocking on the task after the awaited send has already
                // completed.
                string r = response.Content.ReadAsStringAsync().Result;
                result.Response = Utility.FromJson<GetLayoutRecordResponse>(r);
            }
            catch (HttpRequestException e)
            {
                // This HResult is kept only when no status number is found in the message.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    // The inner exception's text is appended before the scan below, so a status
                    // number that appears only there can still be matched.
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + e.InnerException.Message;
                }
                // Keep only the enum members whose values lie in the HTTP status range. The first
                // one whose number appears in the message text replaces the HResult. For example,
                // "Response status code does not indicate success: 404 (Not Found)." gives 404.
                // Enum.GetValues returns the members in ascending order, so lower codes are tested
                // first.
                foreach (WaveApiResultError er in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().ToList().Where(x => (int)x >= 200 && (int)x <= 505))
                {
                    String tmx = ((int)er).ToString();
                    if (result.ErrorMessage.Contains(tmx))
                    {
                        result.Error = (int)er;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)   //thrown on timeout, testing reveals in exception
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                // Any other failure, such as a URI, header or JSON error, keeps the exception's
                // own HResult and message.
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            //cleanup
            client.Dispose();
            // Errors are reported only through Error and ErrorMessage, so callers must check those
            // rather than expect an exception.
            return result;
        }

        /// <summary>
        /// get layout records
        /// </summary>
        /// <returns></returns>
        public GetLayoutRecordsResult getLayoutRecords()
        {
            GetLayoutRecordsResult result = new GetLayoutRecordsResult();
            var method = "GET";
            var uri = MakeUriPath("layouts", "", "");
            var queryPath = "";
            var queryParams = new Dictionary<String, String>()
            {
                { "_format", "JSON" }
            };
            if (queryParams.Count() > 0)
            {
                queryPath = queryPath + "?" + string.Join("&", queryParams.Select(x => x.Key + "=" + x.Value));
            }
            // Use BaseAddress and DefaultRequestHeaders for actual usage.
            var raddress = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var requestUri = new Uri(uri + queryPath, UriKind.Relative);
            // UriBuilder renders a Uri in string form of http://fabrikam.com:8080/#search 
            // when concatenated with any .NET Framework 4.5 stable release.  It will render as
            // http://fabrikam.com:8080/ in .NET 4.0. Workaround is to omit '#' fragment from host/domain argument.
            UriBuilder builder = new UriBuilder(new Uri(raddress, requestUri));
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(builder.ToString());
            httpWebRequest.Method = method;
            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            // Timeout and ReadWriteTimeout are in milliseconds, like _ConnectionTimeout. They are
            // not applied to BeginGetResponse, which is why the registered wait below enforces the
            // limit.
            httpWebRequest.Timeout = _ConnectionTimeout;
            httpWebRequest.ContinueTimeout = _ConnectionTimeout;
            httpWebRequest.ReadWriteTimeout = _ConnectionTimeout;
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.KeepAlive = true;
            httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header is built by hand as scheme, space, parameter, the same pair that the
            // HttpClient methods pass to AuthenticationHeaderValue.
            httpWebRequest.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            ManualResetEvent allDone = new ManualResetEvent(false);
            // Two callbacks race. The response callback runs when the request completes, and the
            // wait callback runs if the request's wait handle is not signalled within
            // ConnectionTimeout. Whichever finishes first sets allDone, and the caller then
            // returns the result object as it stands at that moment.
            ThreadPool.RegisterWaitForSingleObject(httpWebRequest.BeginGetResponse(new AsyncCallback(asyncResult =>
            {
                HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    // EndGetResponse throws WebException for HTTP error statuses as well as for
                    // transport failures, so both paths reach the catch below.
                    var response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                    using (var responseStream = response.GetResponseStream())
                    {
                        // The Server header is read before the body. It is null when the server
                        // sends none.
                        result.Server = response.Headers["Server"];
                        using (var reader = new StreamReader(responseStream))
                        {
                            var r = reader.ReadToEnd();
                            // The endpoint without an id returns an array, so this deserializes to
                            // GetLayoutRecordResponse[], unlike the single record read by
                            // getLayoutRecordAsync.
                            result.Layouts = Utility.FromJson<GetLayoutRecordResponse[]>(r);
                        }
                    }
                    response.Close();
                }
                catch (WebException e)
                {
                    //since api error 400-599 messages will only return protocol error, status code is captured and then written through the exception for reference
                    if (e.Status == WebExceptionStatus.ProtocolError)
                    {
                        // ProtocolError is recorded first. It is replaced by the real HTTP status
                        // code only when the exception carries an HttpWebResponse.
                        result.Error = (int)e.Status;
                        result.ErrorMessage = e.Message;
                        if (e.Response != null)
                        {
                            var httpopen = e.Response as HttpWebResponse;
                            if (httpopen != null)
                            {
                                result.Error = (int)httpopen.StatusCode;
                            }
                            e.Response.Close();
                        }
                    }
                    else if (e.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)e.Status;
                        result.ErrorMessage = e.Message;
                    }
                }
                catch (Exception e)
                {
                    // Failures other than WebException, such as JSON parsing errors, all collapse
                    // to GeneralFault, and their message is kept.
                    result.Error = (int)WaveApiResultError.GeneralFault;
                    result.ErrorMessage = e.Message;
                }
                // The event is signalled on every path through this callback, so the waiting
                // caller is always released once the request finishes.
                allDone.Set();
                return;
            }), httpWebRequest).AsyncWaitHandle, new WaitOrTimerCallback((state, timedOut) =>
            {
                // With executeOnlyOnce set to true, this callback fires at most once. When the
                // handle is signalled in time, timedOut is false and nothing is done.
                if (timedOut)
                {
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    HttpWebRequest request = state as HttpWebRequest;
                    if (request != null)
                    {
                        // Aborting makes the pending EndGetResponse throw with RequestCanceled,
                        // which the response callback deliberately ignores.
                        request.Abort();
                    }
                    allDone.Set();
                }
                return;
            }), httpWebRequest, ConnectionTimeout, true);
            // This blocks the calling thread until one of the two callbacks signals, so the method
            // stays synchronous even though the request itself is issued asynchronously.
            allDone.WaitOne(); //wait until one thread completes to return result to caller
            httpWebRequest = null;
            return result;
        }

        /// <summary>
        /// get layout records using HTTPClient object
        /// </summary>
        /// <returns></returns>
        public GetLayoutRecordsResult getLayoutRecordsClient()
        {
            GetLayoutRecordsResult result = new GetLayoutRecordsResult();
            var uri = MakeUriPath("layouts", "", "");
            var queryPath = "";
            var queryParams = new Dictionary<String, String>()
            {
                { "_format", "JSON" }
            };
            if (queryParams.Count() > 0)
            {
                queryPath = queryPath + "?" + string.Join("&", queryParams.Select(x => x.Key + "=" + x.Value));
            }
            // Use BaseAddress and DefaultRequestHeaders for actual usage.
            var raddress = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var requestUri = new Uri(uri + queryPath, UriKind.Relative);
            // UriBuilder renders a Uri in string form of http://fabrikam.com:8080/#search 
            // when concatenated with any .NET Framework 4.5 stable release.  It will render as
            // http://fabrikam.com:8080/ in .NET 4.0. Workaround is to omit '#' fragment from host/domain argument.
            UriBuilder builder = new UriBuilder(new Uri(raddress, requestUri));


            // The handler is created inline here. Disposing the client also disposes this handler.
            HttpClient client = new HttpClient(new HttpClientHandler { UseDefaultCredentials = true });
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000); //add timeout in timespan
                // This is the blocking form of the HttpClient path. Errors map the same way as in
                // the async methods.
                HttpResponseMessage response = client.GetAsync(builder.ToString()).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();
                //get the response headers here if you want to retain server information for some reason
                var head = response.Headers.Server;
                if (head != null)
                {
                    result.Server = head.ToString();
                }
                string r = response.Content.ReadAsStringAsync().Result;
                result.Layouts = Utility.FromJson<GetLayoutRecordResponse[]>(r);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + e.InnerException.Message;
                }
                foreach (WaveApiResultError er in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().ToList().Where(x => (int)x >= 200 && (int)x <= 505))
                {
                    String tmx = ((int)er).ToString();
                    if (result.ErrorMessage.Contains(tmx))
                    {
                        result.Error = (int)er;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)   //thrown on timeout, testing reveals in exception
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            //cleanup
            client.Dispose();
            // The reference is cleared after disposal, and the result object alone is returned.
            client = null;
            return result;
        }


        /// <summary>
        /// get layout records
        /// </summary>
        /// <returns></returns>
        public async Task<GetLayoutRecordsResult> getLayoutRecordsAsync()
        {
            GetLayoutRecordsResult result = new GetLayoutRecordsResult();
            var uri = MakeUriPath("layouts", "", "");
            var queryPath = "";
            var queryParams = new Dictionary<String, String>()
            {
                { "_format", "JSON" }
            };
            if (queryParams.Count() > 0)
            {
                queryPath = queryPath + "?" + string.Join("&", queryParams.Select(x => x.Key + "=" + x.Value));
            }
            // Use BaseAddress and DefaultRequestHeaders for actual usage.
            var raddress = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var requestUri = new Uri(uri + queryPath, UriKind.Relative);
            // UriBuilder renders a Uri in string form of http://fabrikam.com:8080/#search 
            // when concatenated with any .NET Framework 4.5 stable release.  It will render as
            // http://fabrikam.com:8080/ in .NET 4.0. Workaround is to omit '#' fragment from host/domain argument.
            UriBuilder builder = new UriBuilder(new Uri(raddress, requestUri));


            HttpClientHandler ClientHandler = new HttpClientHandler();
            ClientHandler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(ClientHandler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000); //add timeout in timespan
                // Same request and error mapping as getLayoutRecordsClient, but the send is
                // awaited instead of blocked on.
                HttpResponseMessage response = await client.GetAsync(builder.ToString());
                response.EnsureSuccessStatusCode();
                //get the response headers here if you want to retain server information for some reason
                var head = response.Headers.Server;
                if (head != null)
                {
                    result.Server = head.ToString();
                }
                string r = response.Content.ReadAsStringAsync().Result;
                result.Layouts = Utility.FromJson<GetLayoutRecordResponse[]>(r);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + e.InnerException.Message;
                }
                foreach (WaveApiResultError er in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().ToList().Where(x => (int)x >= 200 && (int)x <= 505))
                {
                    String tmx = ((int)er).ToString();
                    if (result.ErrorMessage.Contains(tmx))
                    {
                        result.Error = (int)er;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)   //thrown on timeout, testing reveals in exception
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            //cleanup
            client.Dispose();
            return result;
        }
        #endregion
        #region "License API"
        /// <summary>
        /// get licenses record
        /// </summary>
        /// <returns></returns>
        public GetLicensesResult getLicenses()
        {
            GetLicensesResult result = new GetLicensesResult();
            var method = "GET";
            var uri = MakeUriPath("licenses", "", "");
            var queryPath = "";
            var queryParams = new Dictionary<String, String>()
            {
                { "_format", "JSON" }
            };
            if (queryParams.Count() > 0)
            {
                queryPath = queryPath + "?" + string.Join("&", queryParams.Select(x => x.Key + "=" + x.Value));
            }
            // Use BaseAddress and DefaultRequestHeaders for actual usage.
            var raddress = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var requestUri = new Uri(uri + queryPath, UriKind.Relative);
            // UriBuilder renders a Uri in string form of http://fabrikam.com:8080/#search 
            // when concatenated with any .NET Framework 4.5 stable release.  It will render as
            // http://fabrikam.com:8080/ in .NET 4.0. Workaround is to omit '#' fragment from host/domain argument.
            UriBuilder builder = new UriBuilder(new Uri(raddress, requestUri));
            // The licence list is fetched with the same two-callback timeout scheme as
            // getLayoutRecords. Only the path and the result type differ.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(builder.ToString());
            httpWebRequest.Method = method;
            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            httpWebRequest.Timeout = _ConnectionTimeout;
            httpWebRequest.ContinueTimeout = _ConnectionTimeout;
            httpWebRequest.ReadWriteTimeout = _ConnectionTimeout;
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.KeepAlive = true;
            httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            httpWebRequest.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            ManualResetEvent allDone = new ManualResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(httpWebRequest.BeginGetResponse(new AsyncCallback(asyncResult =>
            {
                HttpWebRequest request = (HttpWebRequest)asyncResult.AsyncState;
                try
                {
                    var response = (HttpWebResponse)request.EndGetResponse(asyncResult);
                    using (var responseStream = response.GetResponseStream())
                    {
                        result.Server = response.Headers["Server"];
                        using (var reader = new StreamReader(responseStream))
                        {
                            var r = reader.ReadToEnd();
                            // The licence list is deserialized as an array of GetLicensesData.
                            result.Licenses = Utility.FromJson<GetLicensesData[]>(r);
                        }
                    }
                    response.Close();
                }
                catch (WebException e)
                {
                    //since api error 400-599 messages will only return protocol error, status code is captured and then written through the exception for reference
                    if (e.Status == WebExceptionStatus.ProtocolError)
                    {
                        // As for layouts, the protocol error is replaced by the HTTP status code
                        // when a response is attached.
                        result.Error = (int)e.Status;
                        result.ErrorMessage = e.Message;
                        if (e.Response != null)
                        {
                            var httpopen = e.Response as HttpWebResponse;
                            if (httpopen != null)
                            {
                                result.Error = (int)httpopen.StatusCode;
                            }
                            e.Response.Close();
                        }
                    }
                    else if (e.Status != WebExceptionStatus.RequestCanceled)
                    {
                        result.Error = (int)e.Status;
                        result.ErrorMessage = e.Message;
                    }
                }
                catch (Exception e)
                {
                    result.Error = (int)WaveApiResultError.GeneralFault;
                    result.ErrorMessage = e.Message;
                }
                allDone.Set();
                return;
            }), httpWebRequest).AsyncWaitHandle, new WaitOrTimerCallback((state, timedOut) =>
            {
                if (timedOut)
                {
                    result.Error = (int)WaveApiResultError.Timeout;
                    result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                    HttpWebRequest request = state as HttpWebRequest;
                    if (request != null)
                    {
                        request.Abort();
                    }
                    allDone.Set();
                }
                return;
            }), httpWebRequest, ConnectionTimeout, true);
            allDone.WaitOne(); //wait until one thread completes to return result to caller
            httpWebRequest = null;
            return result;
        }

        /// <summary>
        /// get licenses record
        /// </summary>
        /// <returns></returns>
        public async Task<GetLicensesResult> getLicensesAsync()
        {
            GetLicensesResult result = new GetLicensesResult();
            var uri = MakeUriPath("licenses", "", "");
            var queryPath = "";
            var queryParams = new Dictionary<String, String>()
            {
                { "_format", "JSON" }
            };
            if (queryParams.Count() > 0)
            {
                queryPath = queryPath + "?" + string.Join("&", queryParams.Select(x => x.Key + "=" + x.Value));
            }
            // Use BaseAddress and DefaultRequestHeaders for actual usage.
            var raddress = new Uri(String.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var requestUri = new Uri(uri + queryPath, UriKind.Relative);
            // UriBuilder renders a Uri in string form of http://fabrikam.com:8080/#search 
            // when concatenated with any .NET Framework 4.5 stable release.  It will render as
            // http://fabrikam.com:8080/ in .NET 4.0. Workaround is to omit '#' fragment from host/domain argument.
            UriBuilder builder = new UriBuilder(new Uri(raddress, requestUri));


            HttpClientHandler ClientHandler = new HttpClientHandler();
            ClientHandler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(ClientHandler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000); //add timeout in timespan
                // The licence request mirrors getLayoutRecordsAsync, including the timeout
                // conversion and the status scan.
                HttpResponseMessage response = await client.GetAsync(builder.ToString());
                response.EnsureSuccessStatusCode();
                //get the response headers here if you want to retain server information for some reason
                var head = response.Headers.Server;
                if (head != null)
                {
                    result.Server = head.ToString();
                }
                string r = response.Content.ReadAsStringAsync().Result;
                result.Licenses = Utility.FromJson<GetLicensesData[]>(r);
            }
            catch (HttpRequestException e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
                if (e.InnerException != null)
                {
                    result.ErrorMessage = result.ErrorMessage + Environment.NewLine + e.InnerException.Message;
                }
                // The same scan applies: the first status value from 200 to 505 found in the
                // message text becomes the error code.
                foreach (WaveApiResultError er in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().ToList().Where(x => (int)x >= 200 && (int)x <= 505))
                {
                    String tmx = ((int)er).ToString();
                    if (result.ErrorMessage.Contains(tmx))
                    {
                        result.Error = (int)er;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)   //thrown on timeout, testing reveals in exception
            {
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception e)
            {
                result.Error = e.HResult;
                result.ErrorMessage = e.Message;
            }
            //cleanup
            client.Dispose();
            return result;
        }
        #endregion
    }
}
