/*
 * Obtains credentials for the Wave server in two ways: a session token from a create-session
 * request, or a Base64 key built from a fetched nonce. Each token method builds a fresh REST
 * client from the shared host, credentials and version. On a 401 it retries once with the
 * version's second element flipped. It stores any returned session in the shared Session property.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace WaveVMSApi
{
    public partial class WaveServerAPIClient : IDisposable
    {
        /// <summary>
        /// Returns the session token, or an empty string when no session reply came back, so
        /// callers must treat an empty result as failure.
        /// </summary>
        public async Task<string> GetSessionTokenAsync()
        {
            WaveRESTClient client = new WaveRESTClient(HostAddress, Username, Password, "Bearer", "https");
            client.Version = _Version;
            CreateSessionResult result = await client.postCreateSessionAsync(true);
            // A 401 is retried only once, with the second version element switched, for example
            // "0" to "1"; any other value there, or any other error code, skips the retry.
            if(result.Error == 401)
            {
                if(client.Version[1] == "0")
                {
                    client.Version[1] = "1";
                    result = await client.postCreateSessionAsync(true);
                }
                else if(client.Version[1] == "1")
                {
                    client.Version[1] = "0";
                    result = await client.postCreateSessionAsync(true);
                }
            }

            // Session is only overwritten when a reply exists, so a failed call leaves any earlier
            // session in place.
            if(result.Response != null)
            {
                Session = result.Response;
                return Session.token;
            }

            return "";
        }

        //synchronous method
        public string GetSessionToken()
        {
            // Same flow as GetSessionTokenAsync, but blocking, including the single 401 retry.
            WaveRESTClient client = new WaveRESTClient(HostAddress, Username, Password, "Bearer", "https");
            client.Version = _Version;

            CreateSessionResult result = client.postCreateSession(true);
            if (result.Error == 401)
            {
                if (client.Version[1] == "0")
                {
                    client.Version[1] = "1";
                    result = client.postCreateSession(true);
                }
                else if (client.Version[1] == "1")
                {
                    client.Version[1] = "0";
                    result = client.postCreateSession(true);
                }
            }

            if (result.Response != null)
            {
                Session = result.Response;
                return Session.token;
            }

            return "";
        }

        //synchronous method
        public string GetSessionTokenClient()
        {
            // Same flow again, except that both requests go through postCreateSessionClient.
            WaveRESTClient client = new WaveRESTClient(HostAddress, Username, Password, "Bearer", "https");
            client.Version = _Version;

            CreateSessionResult result = client.postCreateSessionClient(true);
            if (result.Error == 401)
            {
                if (client.Version[1] == "0")
                {
                    client.Version[1] = "1";
                    result = client.postCreateSessionClient(true);
                }
                else if (client.Version[1] == "1")
                {
                    client.Version[1] = "0";
                    result = client.postCreateSessionClient(true);
                }
            }

            if (result.Response != null)
            {
                Session = result.Response;
                return Session.token;
            }

            return "";
        }

        /// <summary>
        /// Returns an empty string when the nonce request reports an error or carries no reply.
        /// </summary>
        public string CreateAuthKeyString(string httpMethod)
        {
            string authKeyString = "";
            getNonceResult nonceResult = getNonce();
            if (nonceResult.Error == 0 && nonceResult.Response != null && nonceResult.Response.reply != null)
            {
                getNonceDto noncDto = nonceResult.Response.reply;
                if (noncDto != null)
                {
                    // A1 ties the user and password to the realm, A2 covers only the method plus a
                    // colon, and the final hash binds both to the nonce, so the password never
                    // appears in the output.
                    string A1 = CreateMD5Hash(Username + ":" + noncDto.realm + ":" + Password);
                    string A2 = CreateMD5Hash(httpMethod + ":");
                    string response = CreateMD5Hash(A1 + ":" + noncDto.nonce + ":" + A2);
                    // The encoded text is username:nonce:hash.
                    authKeyString = Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + noncDto.nonce + ":" + response));
                }
            }
            return authKeyString;
        }

        /// <summary>
        /// Produces 32 lowercase hex characters, two per byte of the UTF-8 input's MD5, so a byte
        /// of 10 is written as "0a".
        /// </summary>
        private string CreateMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            md5.Clear();
            md5.Dispose();

            return (sb.ToString());
        }

        private static int _ConnectionTimeout = 5000;

    }
}
