using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    /// <summary>
    /// Head slice of WaveServerAPIClient: connection settings and authorization.
    /// </summary>
    public partial class WaveServerAPIClient : IDisposable
    {
        private readonly string _AuthType;

        public WaveServerAPIClient(string hostAddress, string username, string password, string authType, string uriScheme)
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
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        public string GetAuthScheme()
        {
            return _AuthType;
        }

        /// <summary>
        /// Basic: Base64 of "user:password"; Bearer: the session token (empty before a session).
        /// </summary>
        public string GetAuthorizationParam()
        {
            if (_AuthType == "Basic")
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password));
            }
            return Session != null ? Session.token : "";
        }

        public Task<string> GetAuthorizationParamAsync()
        {
            return Task.FromResult(GetAuthorizationParam());
        }

        public void Dispose()
        {
            CancellationTokenSource.Dispose();
        }
    }
}
