/*
 * Sends the four preset commands as POST requests to api/ptz. Each public method only builds the
 * query dictionary. postPtzCommand escapes those values into a query string, posts an empty JSON
 * body with the client's Authorization header, and turns the outcome into a WaveResult. When a
 * reply body arrives, its error and errorString become the result's Error and ErrorMessage.
 * Failures raised during the request, timeouts included, are caught and written into Error and
 * ErrorMessage instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    /// <summary>
    /// POST forms of the preset commands: the same api/ptz query as the GET forms, with an empty
    /// JSON body, as postContinuousMovePtzClient sends them.
    /// </summary>
    public partial class WaveServerAPIClient : IDisposable
    {
        //*** /api/ptz?cameraId&command=ActivatePresetPtzCommand&presetId&speed
        public WaveResult postActivatePresetPtz(string cameraId, string presetId, double speed)
        {
            // Invariant culture keeps the decimal point, so a speed of 0.5 is sent as 0.5 and
            // never as 0,5 under a culture that uses a comma.
            return postPtzCommand(new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "ActivatePresetPtzCommand" },
                { "presetId", presetId },
                { "speed", speed.ToString(System.Globalization.CultureInfo.InvariantCulture) },
            });
        }

        //*** /api/ptz?cameraId&command=RemovePresetPtzCommand&presetId
        public WaveResult postRemovePresetPtz(string cameraId, string presetId)
        {
            return postPtzCommand(new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "RemovePresetPtzCommand" },
                { "presetId", presetId },
            });
        }

        //*** /api/ptz?cameraId&command=CreatePresetPtzCommand&presetId&presetName
        public WaveResult postCreatePresetPtz(string cameraId, string presetId, string presetName)
        {
            // presetId is chosen by the caller; the example creates, updates, activates and
            // removes one preset under the same id.
            return postPtzCommand(new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "CreatePresetPtzCommand" },
                { "presetId", presetId },
                { "presetName", presetName },
            });
        }

        //*** /api/ptz?cameraId&command=UpdatePresetPtzCommand&presetId&presetName
        public WaveResult postUpdatePresetPtz(string cameraId, string presetId, string presetName)
        {
            return postPtzCommand(new Dictionary<string, string>
            {
                { "cameraId", cameraId },
                { "command", "UpdatePresetPtzCommand" },
                { "presetId", presetId },
                { "presetName", presetName },
            });
        }

        private WaveResult postPtzCommand(Dictionary<string, string> keyValues)
        {
            WaveResult result = new WaveResult();
            // Values are escaped but keys are not, and a null value becomes empty: cameraId "a b"
            // with command X gives ?cameraId=a%20b&command=X.
            string stringPayload = $"?{string.Join("&", keyValues.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value ?? "")))}";
            Uri baseUri = new Uri($"{UriScheme}{Uri.SchemeDelimiter}{HostAddress}", UriKind.Absolute);
            UriBuilder u = new UriBuilder(new Uri(baseUri, new Uri("api/ptz" + stringPayload, UriKind.Relative)));

            HttpClientHandler handler = new HttpClientHandler();
            handler.UseDefaultCredentials = true;
            HttpClient client = new HttpClient(handler);
            try
            {
                client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                // The header is rebuilt on every call, so a Session set after the client was
                // constructed is picked up.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(GetAuthScheme(), GetAuthorizationParam());
                // Only whole seconds are kept: 5000 ms gives 5 s, and 2500 ms gives 2 s.
                client.Timeout = new TimeSpan(0, 0, _ConnectionTimeout / 1000);

                StringContent stringContent = new StringContent("", System.Text.Encoding.UTF8, "application/json");
                // EnsureSuccessStatusCode turns any non-2xx status into an HttpRequestException,
                // which the first catch handles; blocking on the task keeps this method
                // synchronous.
                HttpResponseMessage r = client.PostAsync(u.ToString(), stringContent).GetAwaiter().GetResult().EnsureSuccessStatusCode();
                if (r.Headers.Server != null)
                {
                    result.Server = r.Headers.Server.ToString();
                }
                result.Response = Utility.FromJson<WaveResponse>(r.Content.ReadAsStringAsync().Result);
                // An HTTP success can still carry a server-side error, so Error is taken from the
                // body.
                result.Error = result.Response.error;
                result.ErrorMessage = result.Response.errorString;
            }
            catch (HttpRequestException httpRequestException)
            {
                result.Error = httpRequestException.HResult;
                result.ErrorMessage = httpRequestException.Message;
                if (httpRequestException.InnerException != null)
                {
                    result.ErrorMessage += Environment.NewLine + httpRequestException.InnerException.Message;
                }
                // Enum.GetValues lists members in ascending order, so the lowest code from 200 to
                // 505 whose digits appear in the message wins; a message containing 401 sets Error
                // to that member if the enum defines one.
                foreach (WaveApiResultError error in Enum.GetValues(typeof(WaveApiResultError)).Cast<WaveApiResultError>().Where(x => (int)x >= 200 && (int)x <= 505))
                {
                    if (result.ErrorMessage.Contains(((int)error).ToString()))
                    {
                        result.Error = (int)error;
                        break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // HttpClient reports its own timeout as a cancelled task, which lands here rather
                // than in the general catch.
                result.Error = (int)WaveApiResultError.Timeout;
                result.ErrorMessage = WaveApiResultErrorDictionary.GetInstance()[WaveApiResultError.Timeout];
            }
            catch (Exception error)
            {
                result.Error = error.HResult;
                result.ErrorMessage = error.Message;
            }
            // Runs after whichever catch applied, so each call creates and releases its own
            // client.
            client.Dispose();
            return result;
        }
    }
}
