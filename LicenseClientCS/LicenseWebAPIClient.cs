/*
 * Sends the licence API's calls as blocking HTTP POSTs and turns every outcome, including network
 * and server failures, into a result object instead of an exception. Create sets the host, scheme,
 * optional credentials and the machine and device codes. Each public method picks a route and a
 * body and goes through Post. Post serializes the body as JSON and puts the machine code as hex
 * and the device id as ASCII in headers. It adds Basic authorization only when a client id is set,
 * then reads the reply as the route's result type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using LicenseClientCS;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// Client of a licence API, the remote licence web API or the licence manager service: each
    /// call is a JSON POST to {scheme}://{host}/api/{route}, signed in with the client id and
    /// secret as Basic credentials and carrying this machine's codes in headers. Error is a
    /// transport failure's WebExceptionStatus number, an HTTP failure's status code, or the
    /// server's own code as it sent it.
    /// </summary>
    internal class LicenseWebAPIClient
    {
        /// <summary>
        /// The manager service reads the caller's machine code from this same header name.
        /// </summary>
        public const string MachineCodeHeader = "X-Machine-Code";
        public const string DeviceIdHeader = "X-Device-Id";

        private string _Host;
        private string _ClientId;
        private string _ClientSecret;
        private List<byte> _MachineCodes;
        private List<byte> _DeviceIds;
        private string _UriScheme;

        /// <summary>
        /// Milliseconds, used both for connecting and for reading or writing the streams.
        /// </summary>
        public int Timeout { get; set; } = 10000;

        public static LicenseWebAPIClient Create(string host, string clientId, string clientSecret, List<byte> machineCodes, List<byte> deviceIds, string uriScheme)
        {
            return new LicenseWebAPIClient
            {
                _Host = host,
                _ClientId = clientId,
                _ClientSecret = clientSecret,
                _MachineCodes = machineCodes,
                _DeviceIds = deviceIds,
                _UriScheme = uriScheme,
            };
        }

        public GetNonceResult getNonce()
        {
            // Sent as an empty JSON object; the reply carries the client id and secret for a
            // second, signed-in client.
            return Post<GetNonceResult>("getNonce", new { });
        }

        public LicenseCheckInfoResult getLicenseCheck(string productCode)
        {
            return Post<LicenseCheckInfoResult>("getLicenseCheck", new { ProductCode = productCode });
        }

        public LicenseInfoGetResult LicenseVerify(string licenseFile)
        {
            return Post<LicenseInfoGetResult>("LicenseVerify", new { LicenseFile = licenseFile });
        }

        public LicenseActiveResult LicenseActive(LicenseActiveRequest request)
        {
            return Post<LicenseActiveResult>("LicenseActive", request);
        }

        public LicenseFileResult LicenseRemove(LicenseRemoveRequest request)
        {
            return Post<LicenseFileResult>("LicenseRemove", request);
        }

        private T Post<T>(string route, object body) where T : IResult, new()
        {
            // A default result exists from the start, so a failure before any reply still has an
            // object to carry the error.
            T result = new T();
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format("{0}://{1}/api/{2}", _UriScheme, _Host, route));
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Timeout = Timeout;
                request.ReadWriteTimeout = Timeout;
                // Each byte becomes two upper-case hex digits, so bytes 0x0A and 0xFF give 0AFF; a
                // null list gives an empty header.
                request.Headers[MachineCodeHeader] = string.Concat((_MachineCodes ?? new List<byte>()).Select(x => x.ToString("X2")));
                // Device id bytes are sent as ASCII text, not as hex.
                request.Headers[DeviceIdHeader] = Encoding.ASCII.GetString((_DeviceIds ?? new List<byte>()).ToArray());
                if (!string.IsNullOrEmpty(_ClientId))
                {
                    // Basic credentials are the base64 of id:secret in UTF-8; with an empty id, as
                    // for getNonce, none are sent.
                    request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_ClientId + ":" + _ClientSecret));
                }
                byte[] data = Encoding.UTF8.GetBytes(body.ToJson());
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    // The parsed reply replaces the default result entirely.
                    result = reader.ReadToEnd().FromJson<T>();
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                // An HTTP failure gives its status code, for example 401; with no response it
                // gives the WebExceptionStatus number, for example for a timeout.
                result.Error = response != null ? (int)response.StatusCode : (int)ex.Status;
                result.ErrorMessage = ex.Message;
                if (response != null)
                {
                    // A refusal that carries the server's own code and message keeps them.
                    try
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            T sent = reader.ReadToEnd().FromJson<T>();
                            // Only a body with a non-zero Error replaces the status code; an empty
                            // or unreadable body is ignored and the status code stays.
                            if (sent != null && sent.Error != 0)
                            {
                                result = sent;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception becomes UnknownError with the exception's message.
                result.Error = (int)EmumLicenseError.UnknownError;
                result.ErrorMessage = ex.Message;
            }
            return result;
        }
    }
}
