using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace WaveVMSApi
{
    /// <summary>
    /// JSON, time and version helpers of the clients and the plug-in.
    /// </summary>
    public static class Utility
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson<T>(T value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static long LocalDateTimeToUtcMs(DateTime dt)
        {
            return new DateTimeOffset(dt.ToUniversalTime()).ToUnixTimeMilliseconds();
        }

        public static DateTime UtcMsToUtcDateTime(long ms)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime;
        }

        /// <summary>
        /// The Authorization parameter of a client: for Basic, Base64 of "user:password"; for
        /// Bearer, the session token (empty before a session).
        /// </summary>
        public static string GetAuthorizationParam(string authType, string username, string password, UserSessionDto session)
        {
            if (authType == "Basic")
            {
                return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(username + ":" + password));
            }
            return session != null ? session.token : "";
        }

        /// <summary>
        /// "5.1.0.37133" gives { "5", "1", "0", "37133" }.
        /// </summary>
        public static string[] GetVersionFromVersionString(string version)
        {
            return (version ?? "").Split('.').Where(x => x.Length > 0).ToArray();
        }

        /// <summary>
        /// The first dotted version number in a Server header, for example "5.1.0.37133" from
        /// "VMS/5.1.0.37133 (vendor)"; empty when there is none.
        /// </summary>
        public static string GetVersionFromHeaderServer(string server)
        {
            Match match = Regex.Match(server ?? "", @"\d+(\.\d+)+");
            return match.Success ? match.Value : "";
        }
    }
}
