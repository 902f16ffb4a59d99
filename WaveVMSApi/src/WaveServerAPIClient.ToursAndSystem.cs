/*
 * Issues GET requests against a Wave server's REST API for PTZ tours, tour activation, system
 * settings and the host clock, and returns result objects that carry the parsed JSON, a numeric
 * error and an error message instead of throwing. The blocking variants use HttpWebRequest with
 * BeginGetResponse and a thread-pool registered wait. The completion callback fills the shared
 * result and signals a ManualResetEvent, the timeout callback aborts the request and records a
 * timeout error, and the caller blocks on the event until one of them fires. The async variants
 * build the same URL from UriScheme and HostAddress, send it through a per-call HttpClient, and
 * map HttpRequestException, timeouts and other failures into the same Error and ErrorMessage
 * fields. Every request uses default credentials, the connection timeout and a certificate check
 * that accepts only error-free TLS. All requests except getTime add an Authorization header built
 * from GetAuthScheme and GetAuthorizationParam.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WaveVMSApi
{
    public partial class WaveServerAPIClient : IDisposable
    {
        /// <summary>
        ///     Gets the tours.
        /// </summary>
        public GetPresetsPtzResult GetToursPtz(string cameraId)
        {
            #region init
            // The result object is created before the request and captured by both callbacks
            // below, which write Server, Response, Error and ErrorMessage into it from thread-pool
            // threads; the method returns this same instance after the wait.
            var _result = new GetPresetsPtzResult();
            var method = "GET";
            var address = "api/ptz";
            var args = "";
            // Parameters are joined into the query string in insertion order with no URL escaping,
            // so cameraId "cam1" yields "?cameraId=cam1&command=GetToursPtzCommand", and any & or
            // = inside cameraId is passed through unchanged.
            var nvc = new Dictionary<string, string>();
            nvc.Add("cameraId", cameraId);
            nvc.Add("command", "GetToursPtzCommand");


            // When the dictionary is empty, no "?" is appended and the path is used bare.
            var count = nvc.Count();
            if (count > 0)
                args += "?" + string.Join("&", nvc.Select(x => x.Key + "=" + x.Value).ToArray());
            #endregion

            var _baseAddress = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var url = new Uri(address + args, UriKind.Relative);
            Uri finalurl = new Uri(_baseAddress, url);

            // UriBuilder turns the combined Uri back into a string for WebRequest.Create; the cast
            // to HttpWebRequest needs an http or https scheme.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(finalurl).ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            // The callback returns true only when sslErrors is None, so a name mismatch or an
            // untrusted chain fails the handshake and comes back through the completion callback
            // as a WebException.
            request.ServerCertificateValidationCallback += delegate (object requestMessage, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslErrors)
            {
                return sslErrors == System.Net.Security.SslPolicyErrors.None;
            };


            // These values are in milliseconds. They bound the synchronous phases and the stream
            // read in ReadToEnd, while the asynchronous BeginGetResponse is bounded by the
            // registered wait below rather than by Timeout.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            // The header value is the scheme and the parameter joined by one space; for example,
            // scheme "Basic" and parameter "abc" give "Basic abc".
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            // Decompression lets ReadToEnd see plain JSON when the server answers with gzip or
            // deflate encoding.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // Get the response.
            var allDone = new ManualResetEvent(false);
            // BeginGetResponse starts the request with the request itself as async state, and its
            // AsyncWaitHandle is registered once (last argument true) with a limit of
            // ConnectionTimeout * 2 milliseconds. If the response arrives first, the wait callback
            // runs with timedOut false and does nothing; otherwise it reports a timeout and
            // aborts.
            ThreadPool.RegisterWaitForSingleObject(
              request.BeginGetResponse(
                new AsyncCallback(
                  (asyncResult) =>
                  {
                            // Try to complete async-request
                            try
                      {
                                // The request is recovered from AsyncState, which is the second
                                // argument passed to BeginGetResponse.
                                var req = (HttpWebRequest)asyncResult.AsyncState;

                          // EndGetResponse throws WebException for error HTTP statuses, connection
                          // or TLS failures and aborts, which sends control to the catch blocks
                          // and skips the parsing below.
                          HttpWebResponse response = (HttpWebResponse)req.EndGetResponse(asyncResult);
                              using (Stream strmResponse = response.GetResponseStream())
                                  {
                              // Server is copied from the response header and stays null when the
                              // server sends none.
                              _result.Server = response.Headers["Server"];

                                      // Obtain the 'Stream' object associated with the response object.
                              using (StreamReader readStream = new StreamReader(strmResponse))
                                          {
                                              string responseData = readStream.ReadToEnd();
                          // Error and ErrorMessage come from the body's error and errorString
                          // fields, so an HTTP 200 reply can still carry a server-side error. If
                          // Response were null, the dereference would throw and the general catch
                          // would record ResultErrorUndefined.
                          _result.Response = Utility.FromJson<GetPresetsPtzResponse>(responseData);
                                              _result.Error = _result.Response.error;
                                              _result.ErrorMessage = _result.Response.errorString;

                                          }

                                      }
                                  // Closing the response releases the connection; this runs only
                                  // on the success path, because an exception above jumps past it.
                                  response.Close();
                              }
                              catch (WebException webex)
                              {
                                  // ProtocolError means the server answered with an error status.
                                  // Error first holds the WebExceptionStatus value and is then
                                  // replaced by the HTTP status; for example, a 401 reply sets
                                  // Error to 401 while ErrorMessage keeps the exception text.
                                  if (webex.Status == WebExceptionStatus.ProtocolError)
                                  {
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                      if (webex.Response != null)
                                      {
                                          // The error response is closed after its status code is
                                          // read, so its connection is released.
                                          HttpWebResponse res = webex.Response as HttpWebResponse;
                                          _result.Error = (int)res.StatusCode;
                                          res.Close();
                                      }

                                  }
                                  else if (webex.Status != WebExceptionStatus.RequestCanceled)
                                  {
                                      // RequestCanceled is skipped because it comes from the
                                      // timeout callback calling Abort, which has already written
                                      // the timeout error. Other statuses, such as
                                      // NameResolutionFailure or ConnectFailure, are stored as
                                      // their numeric WebExceptionStatus value.
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                  }
                              }
                              catch (Exception ex)
                              {
                                  // Any other exception, including one thrown by FromJson, maps to
                                  // ResultErrorUndefined with the exception's message.
                                  _result.Error = (int)WaveApiResultError.ResultErrorUndefined;
                                  _result.ErrorMessage = ex.Message;
                              }


                              // The event is signalled after every outcome of the callback.
                              // Without this, the caller would block forever: completion also
                              // signals the registered handle, so the timeout branch never runs.
                              allDone.Set();
                          }
                      ),
                  request).AsyncWaitHandle,
              (state, timedOut) =>
              {
                        // Do this when timeout occured
                        if (timedOut)
                              {
                          // The timeout error and its message from the shared dictionary are
                          // written before Abort, so the completion callback that Abort triggers
                          // sees RequestCanceled and leaves them intact.
                          _result.Error = (int)WaveApiResultError.ResultErrorTimeout;
                          _result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        // state is the request passed as the fourth argument of
                        // RegisterWaitForSingleObject.
                        var req = state as HttpWebRequest;
                          if (req != null)
                          {
                                      // Abort the HttpWebRequest.
                                      req.Abort();
                          }

                          // Setting the event here lets the caller return after roughly twice the
                          // connection timeout, even if the completion callback has not run yet.
                          allDone.Set();
                              }
                        },
              request,
              ConnectionTimeout * 2,
              true
              );
            // Wait until the ManualResetEvent is set so that the application
            // does not exit until after the callback is called.
            allDone.WaitOne();

            #region cleanup
            request = null;
            #endregion

            // After a timeout the result holds ResultErrorTimeout; otherwise it holds whatever the
            // completion callback wrote.
            return _result;

        }

        /// <summary>
        /// Async counterpart of GetToursPtz: it builds the same URL, but sends it through a new
        /// HttpClient whose own Timeout replaces the registered wait, and converts exceptions
        /// raised inside the try into Error and ErrorMessage.
        /// </summary>
        public async Task<GetPresetsPtzResult> GetToursPtzAsync(string cameraId)
        {
            var _result = new GetPresetsPtzResult();

            #region init
            var address = "api/ptz";
            var args = "";
            // The query string is built exactly as in GetToursPtz.
            var nvc = new Dictionary<string, string>();
            nvc.Add("cameraId", cameraId);
            nvc.Add("command", "GetToursPtzCommand");


            var count = nvc.Count();
            if (count > 0)
                args += "?" + string.Join("&", nvc.Select(x => x.Key + "=" + x.Value).ToArray());
            #endregion

            // UriKind.Absolute makes a base without a valid scheme or host throw
            // UriFormatException here, before the client exists and outside the try.
            var _baseAddress = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var url = new Uri(address + args, UriKind.Relative);
            var u = new UriBuilder(new Uri(_baseAddress, url));



            // The handler supplies the default credentials of the current security context and the
            // same check that accepts only certificates without policy errors.
            var handler = new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) =>
                {
                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                }
            };
            // A new client is created for each call; it is disposed at the end whether or not an
            // exception was caught, because no catch block rethrows.
            var client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Integer division turns milliseconds into whole seconds: 5000 gives 5 s and 1500
                // gives 1 s. A value under 1000 gives zero, which HttpClient.Timeout rejects with
                // ArgumentOutOfRangeException, recorded by the last catch.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                // Awaiting GetAsync yields the response. A client timeout surfaces as
                // TaskCanceledException, and a connection or TLS failure as HttpRequestException.
                HttpResponseMessage httpresult = await client.GetAsync(u.ToString());
                // A non-success status throws HttpRequestException whose message contains the
                // numeric status, which the first catch uses to derive Error.
                httpresult.EnsureSuccessStatusCode();
                // Server is taken from the parsed header collection only when one is returned.
                var s = httpresult.Headers.Server;
                if (s != null)
                    _result.Server = s.ToString();

                // The body is read with a blocking .Result on the already-received content, then
                // parsed as in the blocking variant, so server-side errors in the JSON fill Error
                // and ErrorMessage.
                string responseBody = httpresult.Content.ReadAsStringAsync().Result;
                _result.Response = Utility.FromJson<GetPresetsPtzResponse>(responseBody);

                _result.Error = _result.Response.error;
                _result.ErrorMessage = _result.Response.errorString;

            }
            catch (HttpRequestException hre)
            {
                // Error starts as the exception's HResult, and ErrorMessage joins the outer and
                // inner messages on separate lines, so an underlying socket or TLS cause is kept.
                _result.Error = hre.HResult;
                _result.ErrorMessage = hre.Message;

                if(hre.InnerException!=null)
                    _result.ErrorMessage = _result.ErrorMessage + System.Environment.NewLine + hre.InnerException.Message;

                // Scans the WaveApiResultError members whose values lie between 200 and 505, in
                // the ascending order Enum.GetValues returns them, and takes the first one whose
                // digits occur in the message. For example, "Response status code does not
                // indicate success: 404 (Not Found)." sets Error to 404 if that value is defined;
                // with no match, Error stays the HResult.
                foreach (var code in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    var query = ((int)code).ToString();
                    if (_result.ErrorMessage.Contains(query))
                    {
                        _result.Error = (int)code;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports its Timeout elapsing as TaskCanceledException, which is
                // mapped to the same timeout error and message as the blocking path.
                _result.Error = (int)WaveApiResultError.ResultErrorTimeout;
                _result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                // Anything else, such as an exception from FromJson or the zero-timeout case,
                // keeps its HResult as Error.
                _result.Error = ex.HResult;
                _result.ErrorMessage = ex.Message;
            }
            // Disposing the client also disposes the handler, because the one-argument constructor
            // makes the client own it.
            client.Dispose();
            return _result;

        }

        /// <summary>
        /// Same blocking request pattern as GetToursPtz, but tourId is added to the query and the
        /// body is parsed as a WaveResponse.
        /// </summary>
        public WaveResult ActivateTourPtz(string cameraId, string tourId)
        {
            #region init
            var _result = new WaveResult();
            var method = "GET";
            var address = "api/ptz";
            var args = "";
            // For cameraId "c1" and tourId "t2" the query is
            // "?cameraId=c1&command=ActivateTourPtzCommand&tourId=t2". A null value is accepted by
            // the dictionary and joined as empty text, giving "tourId=".
            var nvc = new Dictionary<string, string>();
            nvc.Add("cameraId", cameraId);
            nvc.Add("command", "ActivateTourPtzCommand");
            nvc.Add("tourId", tourId);


            var count = nvc.Count();
            if (count > 0)
                args += "?" + string.Join("&", nvc.Select(x => x.Key + "=" + x.Value).ToArray());
            #endregion

            // The base and relative parts combine as in GetToursPtz, and a malformed HostAddress
            // throws to the caller here.
            var _baseAddress = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var url = new Uri(address + args, UriKind.Relative);
            Uri finalurl = new Uri(_baseAddress, url);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(finalurl).ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            // As in the other blocking calls, only handshakes with no SSL policy errors are
            // accepted.
            request.ServerCertificateValidationCallback += delegate (object requestMessage, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslErrors)
            {
                return sslErrors == System.Net.Security.SslPolicyErrors.None;
            };


            // These timeouts use the field directly, while the overall wait below uses twice the
            // ConnectionTimeout property.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // Get the response.
            var allDone = new ManualResetEvent(false);
            // The completion and timeout callbacks share the result; whichever finishes first sets
            // allDone and releases the caller.
            ThreadPool.RegisterWaitForSingleObject(
              request.BeginGetResponse(
                new AsyncCallback(
                  (asyncResult) =>
                  {
                            // Try to complete async-request
                            try
                      {
                                var req = (HttpWebRequest)asyncResult.AsyncState;

                          // An HTTP error status makes this call throw, so the parse below runs
                          // only for success replies.
                          HttpWebResponse response = (HttpWebResponse)req.EndGetResponse(asyncResult);
                              using (Stream strmResponse = response.GetResponseStream())
                                  {
                              _result.Server = response.Headers["Server"];

                                      // Obtain the 'Stream' object associated with the response object.
                              using (StreamReader readStream = new StreamReader(strmResponse))
                                          {
                                              string responseData = readStream.ReadToEnd();
                          // The body is parsed as WaveResponse, and its error and errorString
                          // become the result's Error and ErrorMessage.
                          _result.Response = Utility.FromJson<WaveResponse>(responseData);
                                              _result.Error = _result.Response.error;
                                              _result.ErrorMessage = _result.Response.errorString;
                          
                                          }

                                      }
                                  response.Close();
                              }
                              catch (WebException webex)
                              {
                                  // The HTTP status code replaces the ProtocolError value whenever
                                  // an error response is attached.
                                  if (webex.Status == WebExceptionStatus.ProtocolError)
                                  {
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                      if (webex.Response != null)
                                      {
                                          HttpWebResponse res = webex.Response as HttpWebResponse;
                                          _result.Error = (int)res.StatusCode;
                                          // This closes the same response object that res was cast
                                          // from.
                                          webex.Response.Close();
                                      }

                                  }
                                  else if (webex.Status != WebExceptionStatus.RequestCanceled)
                                  {
                                      // Statuses other than RequestCanceled are recorded as
                                      // numbers; RequestCanceled is left alone so the timeout
                                      // error written before Abort is kept.
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                  }
                              }
                              catch (Exception ex)
                              {
                                  // Failures other than WebException become ResultErrorUndefined.
                                  _result.Error = (int)WaveApiResultError.ResultErrorUndefined;
                                  _result.ErrorMessage = ex.Message;
                              }


                              // Reached after success or any caught failure, so WaitOne below
                              // always ends once the request completes.
                              allDone.Set();
                          }
                      ),
                  request).AsyncWaitHandle,
              (state, timedOut) =>
              {
                        // Do this when timeout occured
                        if (timedOut)
                              {
                          // The timeout fields are written first, then Abort makes the completion
                          // callback see RequestCanceled.
                          _result.Error = (int)WaveApiResultError.ResultErrorTimeout;
                          _result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        var req = state as HttpWebRequest;
                          if (req != null)
                          {
                                      // Abort the HttpWebRequest.
                                      req.Abort();
                          }

                          // Releases the caller at the end of the doubled timeout, even though the
                          // aborted callback may still run afterwards.
                          allDone.Set();
                              }
                        },
              request,
              ConnectionTimeout * 2,
              true
              );
            // Wait until the ManualResetEvent is set so that the application
            // does not exit until after the callback is called.
            allDone.WaitOne();

            #region cleanup
            request = null;
            #endregion

            // The returned instance is the one both callbacks wrote to.
            return _result;

        }

        /// <summary>
        /// Async form of ActivateTourPtz, following the same client setup and exception mapping as
        /// GetToursPtzAsync.
        /// </summary>
        public async Task<WaveResult> ActivateTourPtzAsync(string cameraId, string tourId)
        {

            var _result = new WaveResult();

            #region init
            var address = "api/ptz";
            var args = "";
            var nvc = new Dictionary<string, string>();
            nvc.Add("cameraId", cameraId);
            nvc.Add("command", "ActivateTourPtzCommand");
            // The parameters and their order match the blocking variant, so both send an identical
            // query string.
            nvc.Add("tourId", tourId);


            var count = nvc.Count();
            if (count > 0)
                args += "?" + string.Join("&", nvc.Select(x => x.Key + "=" + x.Value).ToArray());
            #endregion

            var _baseAddress = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var url = new Uri(address + args, UriKind.Relative);
            var u = new UriBuilder(new Uri(_baseAddress, url));



            var handler = new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) =>
                {
                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                }
            };
            var client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // The same seconds conversion applies: under 1000 milliseconds yields a zero
                // timeout and an exception caught below.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                HttpResponseMessage httpresult = await client.GetAsync(u.ToString());
                // A non-success status throws here, and the status number is later recovered from
                // the exception message.
                httpresult.EnsureSuccessStatusCode();
                var s = httpresult.Headers.Server;
                if (s != null)
                    _result.Server = s.ToString();

                string responseBody = httpresult.Content.ReadAsStringAsync().Result;
                // The body is parsed as WaveResponse, and its error fields are copied into the
                // result.
                _result.Response = Utility.FromJson<WaveResponse>(responseBody);

                _result.Error = _result.Response.error;
                _result.ErrorMessage = _result.Response.errorString;

            }
            catch (HttpRequestException hre)
            {
                _result.Error = hre.HResult;
                _result.ErrorMessage = hre.Message;

                if (hre.InnerException != null)
                    _result.ErrorMessage = _result.ErrorMessage + System.Environment.NewLine + hre.InnerException.Message;

                // The status scan is the same as in GetToursPtzAsync: the lowest defined code
                // between 200 and 505 whose digits appear in the message wins.
                foreach (var code in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    var query = ((int)code).ToString();
                    if (_result.ErrorMessage.Contains(query))
                    {
                        _result.Error = (int)code;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // A client timeout yields the shared timeout error and message.
                _result.Error = (int)WaveApiResultError.ResultErrorTimeout;
                _result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                _result.Error = ex.HResult;
                _result.ErrorMessage = ex.Message;
            }
            // The client and its handler are released before returning.
            client.Dispose();
            return _result;

        }


        /// <summary>
        ///     Gets the system settings.
        /// </summary>
        public getSystemSettingsResult getSystemSettings()
        {
            #region init
            // No query parameters are added, so the URL is just the base plus
            // "api/systemSettings".
            var _result = new getSystemSettingsResult();
            var method = "GET";
            var address = "api/systemSettings";
            var args = "";
            var nvc = new Dictionary<string, string>();


            // With the empty dictionary, Count is 0 and args stays empty.
            var count = nvc.Count();
            if (count > 0)
                args += "?" + string.Join("&", nvc.Select(x => x.Key + "=" + x.Value).ToArray());
            #endregion

            var _baseAddress = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var url = new Uri(address + args, UriKind.Relative);
            Uri finalurl = new Uri(_baseAddress, url);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new UriBuilder(finalurl).ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            // Only certificates without policy errors are accepted, as in the other calls.
            request.ServerCertificateValidationCallback += delegate (object requestMessage, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslErrors)
            {
                return sslErrors == System.Net.Security.SslPolicyErrors.None;
            };


            // These timeouts bound the synchronous phases and the body read; the registered wait
            // below bounds the whole request.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;
            request.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";
            request.Headers.Add("Authorization", GetAuthScheme() + " " + GetAuthorizationParam());
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // Get the response.
            var allDone = new ManualResetEvent(false);
            // The same BeginGetResponse and registered-wait pairing as GetToursPtz, with a limit
            // of twice ConnectionTimeout.
            ThreadPool.RegisterWaitForSingleObject(
              request.BeginGetResponse(
                new AsyncCallback(
                  (asyncResult) =>
                  {
                            // Try to complete async-request
                            try
                      {
                                var req = (HttpWebRequest)asyncResult.AsyncState;

                          // Error statuses throw here and are handled by the WebException catch.
                          HttpWebResponse response = (HttpWebResponse)req.EndGetResponse(asyncResult);
                              using (Stream strmResponse = response.GetResponseStream())
                                  {

                                      // Obtain the 'Stream' object associated with the response object.
                              using (StreamReader readStream = new StreamReader(strmResponse))
                                          {
                                              string responseData = readStream.ReadToEnd();
                          // Only the parsed body and its error fields are stored on success; this
                          // variant does not read the Server header.
                          _result.Response = Utility.FromJson<getSystemSettingsResponse>(responseData);
                                              _result.Error = _result.Response.error;
                                              _result.ErrorMessage = _result.Response.errorString;

                                          }

                                      }
                                  response.Close();
                              }
                              catch (WebException webex)
                              {
                                  // An error response replaces the ProtocolError value with the
                                  // HTTP status code.
                                  if (webex.Status == WebExceptionStatus.ProtocolError)
                                  {
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                      if (webex.Response != null)
                                      {
                                          HttpWebResponse res = webex.Response as HttpWebResponse;
                                          _result.Error = (int)res.StatusCode;
                                          webex.Response.Close();
                                      }

                                  }
                                  else if (webex.Status != WebExceptionStatus.RequestCanceled)
                                  {
                                      // Statuses other than RequestCanceled are stored as numbers,
                                      // so a timeout recorded before Abort is not overwritten.
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                  }
                              }
                              catch (Exception ex)
                              {
                                  // Other exceptions, including one thrown by FromJson, become
                                  // ResultErrorUndefined.
                                  _result.Error = (int)WaveApiResultError.ResultErrorUndefined;
                                  _result.ErrorMessage = ex.Message;
                              }


                              // Signalling after every outcome keeps WaitOne from blocking once
                              // the request has completed.
                              allDone.Set();
                          }
                      ),
                  request).AsyncWaitHandle,
              (state, timedOut) =>
              {
                        // Do this when timeout occured
                        if (timedOut)
                              {
                          // A timeout records the shared timeout error and message, then aborts
                          // the pending request.
                          _result.Error = (int)WaveApiResultError.ResultErrorTimeout;
                          _result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        var req = state as HttpWebRequest;
                          if (req != null)
                          {
                                      // Abort the HttpWebRequest.
                                      req.Abort();
                          }

                          // Releases the waiting caller when the doubled timeout elapses.
                          allDone.Set();
                              }
                        },
              request,
              ConnectionTimeout * 2,
              true
              );
            // Wait until the ManualResetEvent is set so that the application
            // does not exit until after the callback is called.
            allDone.WaitOne();

            #region cleanup
            request = null;
            #endregion

            // The result holds either the parsed settings with their error fields, or an error
            // code and message.
            return _result;

        }

        /// <summary>
        /// Uses GetStringAsync, which reads the body and throws HttpRequestException on a
        /// non-success status in one step, so no response headers, and hence no Server value, are
        /// available.
        /// </summary>
        public async Task<getSystemSettingsResult> getSystemSettingsAsync()
        {

            var _result = new getSystemSettingsResult();

            #region init
            var address = "api/systemSettings";
            var args = "";
            var nvc = new Dictionary<string, string>();


            var count = nvc.Count();
            if (count > 0)
                args += "?" + string.Join("&", nvc.Select(x => x.Key + "=" + x.Value).ToArray());
            #endregion

            // An invalid base throws UriFormatException here, before the try.
            var _baseAddress = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress), UriKind.Absolute);
            var url = new Uri(address + args, UriKind.Relative);
            var u = new UriBuilder(new Uri(_baseAddress, url));



            // The handler uses default credentials and the check that accepts only certificates
            // without policy errors.
            var handler = new HttpClientHandler()
            {
                UseDefaultCredentials = true,
                ServerCertificateCustomValidationCallback = (requestMessage, certificate, chain, sslErrors) =>
                {
                    return sslErrors == System.Net.Security.SslPolicyErrors.None;
                }
            };
            var client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Whole seconds come from integer division of the millisecond field; for example,
                // 3000 gives 3 s.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);
                // The request starts here and is awaited inside the FromJson call, so a timeout or
                // HTTP failure surfaces at that await.
                Task<string> response = client.GetStringAsync(u.ToString());
                _result.Response = Utility.FromJson<getSystemSettingsResponse>(await response);

                // Server-side errors reported in the JSON fill Error and ErrorMessage even on an
                // HTTP success.
                _result.Error = _result.Response.error;
                _result.ErrorMessage = _result.Response.errorString;

            }
            catch (HttpRequestException hre)
            {
                // ErrorMessage is built from the outer message plus any inner message, then
                // scanned for a status number.
                _result.Error = hre.HResult;
                _result.ErrorMessage = hre.Message;

                if (hre.InnerException != null)
                    _result.ErrorMessage = _result.ErrorMessage + System.Environment.NewLine + hre.InnerException.Message;

                // The status-code scan is the same as in GetToursPtzAsync.
                foreach (var code in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505).ToList())
                {
                    var query = ((int)code).ToString();
                    if (_result.ErrorMessage.Contains(query))
                    {
                        _result.Error = (int)code;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // A client timeout maps to the shared timeout error and message.
                _result.Error = (int)WaveApiResultError.ResultErrorTimeout;
                _result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception ex)
            {
                _result.Error = ex.HResult;
                _result.ErrorMessage = ex.Message;
            }
            // Disposing the client also releases the handler it owns.
            client.Dispose();
            return _result;

        }


        /// <summary>
        ///     Gets the time of wave server host.
        /// </summary>
        public getTimeResult getTime()
        {
            #region init
            // Unlike the other blocking calls, no query dictionary is built; args stays empty and
            // the URL is the base plus "api/getTime".
            var _result = new getTimeResult();
            var method = "GET";
            var address = "api/getTime";
            var args = "";


            #endregion

            var baseAddress = new Uri(string.Format("{0}{1}{2}", UriScheme, Uri.SchemeDelimiter, HostAddress));
            var url = new Uri(address + args, UriKind.Relative);
            var finalurl = new Uri(baseAddress, url);

            // Only credentials, the certificate check and timeouts are configured; this request
            // carries no Authorization header, user agent or automatic decompression.
            var request = (HttpWebRequest)WebRequest.Create(new UriBuilder(finalurl).ToString());
            request.Method = method;
            request.Credentials = CredentialCache.DefaultCredentials;
            request.ServerCertificateValidationCallback += delegate (object requestMessage, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslErrors)
            {
                return sslErrors == System.Net.Security.SslPolicyErrors.None;
            };


            // These millisecond timeouts bound the synchronous phases and the body read; the
            // registered wait bounds the whole request.
            request.Timeout = _ConnectionTimeout;
            request.ContinueTimeout = _ConnectionTimeout;
            request.ReadWriteTimeout = _ConnectionTimeout;

            // Get the response.
            var allDone = new ManualResetEvent(false);
            // The same completion-and-timeout pairing as the other blocking calls, with a limit of
            // twice ConnectionTimeout.
            ThreadPool.RegisterWaitForSingleObject(
              request.BeginGetResponse(
                new AsyncCallback(
                  (asyncResult) =>
                  {
                            // Try to complete async-request
                            try
                      {
                                var req = (HttpWebRequest)asyncResult.AsyncState;

                          HttpWebResponse response = (HttpWebResponse)req.EndGetResponse(asyncResult);
                              using (Stream strmResponse = response.GetResponseStream())
                                  {
                              // Server is copied from the response header when the server sends
                              // one.
                              _result.Server = response.Headers["Server"];

                                      // Obtain the 'Stream' object associated with the response object.
                              using (StreamReader readStream = new StreamReader(strmResponse))
                                          {
                                              string responseData = readStream.ReadToEnd();
                              // On success only Response is filled; Error and ErrorMessage are not
                              // copied from the body, so they keep whatever values getTimeResult
                              // starts with.
                              _result.Response = Utility.FromJson<getTimeResponse>(responseData);

                                          }
                                      }
                                  response.Close();
                              }
                              catch (WebException webex)
                              {
                                  // An error response replaces the ProtocolError value with the
                                  // HTTP status code.
                                  if (webex.Status == WebExceptionStatus.ProtocolError)
                                  {
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                      if (webex.Response != null)
                                      {
                                          HttpWebResponse res = webex.Response as HttpWebResponse;
                                          _result.Error = (int)res.StatusCode;
                                          webex.Response.Close();
                                      }

                                  }
                                  else if (webex.Status != WebExceptionStatus.RequestCanceled)
                                  {
                                      _result.Error = (int)webex.Status;
                                      _result.ErrorMessage = webex.Message;
                                  }
                              }
                              catch (Exception ex)
                              {
                                  // Other exceptions, including one from FromJson, become
                                  // ResultErrorUndefined.
                                  _result.Error = (int)WaveApiResultError.ResultErrorUndefined;
                                  _result.ErrorMessage = ex.Message;
                              }


                              // Signalling after every outcome keeps WaitOne from blocking once
                              // the request has completed.
                              allDone.Set();
                          }
                      ),
                  request).AsyncWaitHandle,
              (state, timedOut) =>
              {
                        // Do this when timeout occured
                        if (timedOut)
                              {
                          // The timeout fields are written before Abort, so the canceled
                          // completion leaves them unchanged.
                          _result.Error = (int)WaveApiResultError.ResultErrorTimeout;
                          _result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
                        var req = state as HttpWebRequest;
                          if (req != null)
                          {
                                      // Abort the HttpWebRequest.
                                      req.Abort();
                          }

                          // Releases the caller once the doubled timeout elapses.
                          allDone.Set();
                              }
                        },
              request,
              ConnectionTimeout * 2,
              true
              );
            // Wait until the ManualResetEvent is set so that the application
            // does not exit until after the callback is called.
            allDone.WaitOne();

            #region cleanup
            request = null;
            #endregion

            // The result carries the parsed time, or an error code and message from a failed or
            // timed-out request.
            return _result;

        }



    }

}
