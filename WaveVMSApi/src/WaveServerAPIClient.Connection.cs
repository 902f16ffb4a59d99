/*
 * Keeps the host, credentials, URI scheme, session and version that WaveServerAPIClient's requests
 * use, and turns them into an Authorization header value. GetAuthorizationParam combines the auth
 * type, user, password and current Session through Utility, so a session set later is used by the
 * next request.
 */
using System;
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
        /// <summary>
        /// One source per client, created with it and disposed by Dispose, after which it can no
        /// longer be used.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        public string GetAuthScheme()
        {
            return _AuthType;
        }

        public string GetAuthorizationParam()
        {
            return Utility.GetAuthorizationParam(_AuthType, Username, Password, Session);
        }

        public Task<string> GetAuthorizationParamAsync()
        {
            // No I/O happens here; the synchronous value is wrapped in an already completed task.
            return Task.FromResult(GetAuthorizationParam());
        }

        public void Dispose()
        {
            CancellationTokenSource.Dispose();
        }
    }
}
