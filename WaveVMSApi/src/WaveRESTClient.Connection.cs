using System;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    /// <summary>
    /// Head slice of WaveRESTClient: connection settings, authorization and the REST path.
    /// </summary>
    public partial class WaveRESTClient : IDisposable
    {
        private static int _ConnectionTimeout = 5000;
        private readonly string _AuthType;

        public WaveRESTClient(string hostAddress, string username, string password, string authType, string uriScheme)
        {
            HostAddress = hostAddress;
            Username = username;
            Password = password;
            _AuthType = authType;
            UriScheme = uriScheme;
        }

        public string HostAddress { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string UriScheme { get; set; }
        public UserSessionDto Session { get; set; }
        public string[] Version { get { return _Version; } set { _Version = value; } }
        public int ConnectionTimeout { get { return _ConnectionTimeout; } }

        public string GetAuthScheme()
        {
            return _AuthType;
        }

        public string GetAuthorizationParam()
        {
            return Utility.GetAuthorizationParam(_AuthType, Username, Password, Session);
        }

        /// <summary>
        /// "rest/v{N}/a/b/c": a server of minor version 0 takes API v1, a later minor v2, which
        /// is why the session retry switches the minor version on a 401.
        /// </summary>
        public string MakeUriPath(string a, string b = "", string c = "")
        {
            string path = "rest/v" + (_Version != null && _Version.Length > 1 && _Version[1] == "0" ? "1" : "2") + "/" + a;
            if (!string.IsNullOrEmpty(b)) path += "/" + b;
            if (!string.IsNullOrEmpty(c)) path += "/" + c;
            return path;
        }

        public string GetSessionTokenClient()
        {
            return SessionToken(postCreateSessionClient(true)).token;
        }

        public async Task<string> GetSessionTokenAsync()
        {
            return SessionToken(await postCreateSessionAsync(true)).token;
        }

        public CreateSessionResult GetCreateSessionTokenClient()
        {
            CreateSessionResult result = postCreateSessionClient(true);
            SessionToken(result);
            return result;
        }

        /// <summary>
        /// Keeps the session of a successful sign-in; a failed one leaves the earlier session.
        /// </summary>
        private UserSessionDto SessionToken(CreateSessionResult result)
        {
            if (result.Response != null)
            {
                Session = result.Response;
            }
            return Session ?? new UserSessionDto { token = "" };
        }

        public Task<DeviceRecordResult> patchDeviceRecordAsync(string deviceId, DeviceRecordData reqData)
        {
            return Task.Run(() => patchDeviceRecord(deviceId, reqData));
        }

        public void Dispose()
        {
        }
    }
}
