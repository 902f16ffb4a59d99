using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using WaveVMSApi;
using Xunit;

public class WaveClientTests
{
    /// <summary>One-shot HTTP listener on localhost answering each request with the given status and body.</summary>
    static string Serve(int status, string body, Action<WaveServerAPIClient> call)
    {
        // The port is drawn from 20000 to 39999 and is not checked for being free.
        int port = new Random().Next(20000, 40000);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        string seen = null;
        var thread = new Thread(() =>
        {
            try
            {
                // The loop serves until Stop makes GetContext throw; the empty catch swallows that
                // to end the thread.
                while (true)
                {
                    var ctx = listener.GetContext();
                    seen = ctx.Request.Url.PathAndQuery;
                    ctx.Response.StatusCode = status;
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        });
        thread.Start();
        try
        {
            call(new WaveServerAPIClient("localhost:" + port, "admin", "secret", "Basic", "http"));
        }
        finally
        {
            // Stopping in finally releases the port even when the client call throws.
            listener.Stop();
        }
        return seen;
    }

    [Fact]
    public void VersionIsReadFromServerHeaderAndSplit()
    {
        Assert.Equal("5.1.0.37133", Utility.GetVersionFromHeaderServer("VMS/5.1.0.37133 (vendor) Web/1.0"));
        Assert.Equal("", Utility.GetVersionFromHeaderServer(null));
        Assert.Equal(new[] { "4", "2", "0" }, Utility.GetVersionFromVersionString("4.2.0"));
    }

    [Fact]
    public void UtcMillisecondsRoundTrip()
    {
        var utc = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        // A local time converts back to the same epoch milliseconds, so the result does not depend
        // on the machine's time zone.
        Assert.Equal(1704164645000L, Utility.LocalDateTimeToUtcMs(utc.ToLocalTime()));
        Assert.Equal(utc, Utility.UtcMsToUtcDateTime(1704164645000L));
    }

    [Fact]
    public void AuthorizationParamIsBasicCredentialsOrBearerToken()
    {
        var basic = new WaveRESTClient("h", "admin", "secret", "Basic", "https");
        Assert.Equal("Basic", basic.GetAuthScheme());
        // The Basic parameter is base64 of "user:password".
        Assert.Equal("admin:secret", Encoding.UTF8.GetString(Convert.FromBase64String(basic.GetAuthorizationParam())));

        var bearer = new WaveServerAPIClient("h", "admin", "secret", "Bearer", "https");
        // With Bearer, the parameter is empty until a session with a token is set, and is then the
        // raw token.
        Assert.Equal("", bearer.GetAuthorizationParam());
        bearer.Session = new UserSessionDto { token = "tok" };
        Assert.Equal("tok", bearer.GetAuthorizationParam());
    }

    [Fact]
    public void AuthKeyIsBuiltFromTheServersNonce()
    {
        string key = null;
        string path = Serve(200, "{\"error\":0,\"errorString\":\"\",\"reply\":{\"realm\":\"R\",\"nonce\":\"N\"}}", c => key = c.CreateAuthKeyString("GET"));
        Assert.Equal("/api/getNonce", path);
        Func<string, string> md5 = s => BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
        // The expected digest is md5 of user, realm and password, combined with the nonce and md5
        // of the method plus a colon. Each md5 is written as lowercase hex. The key is base64 of
        // "user:nonce:digest".
        string expected = md5(md5("admin:R:secret") + ":N:" + md5("GET:"));
        Assert.Equal("admin:N:" + expected, Encoding.UTF8.GetString(Convert.FromBase64String(key)));
    }

    [Fact]
    public void HttpStatusBecomesTheResultsError()
    {
        WaveResult sync = null;
        Serve(404, "", c => sync = c.postActivatePresetPtz("cam", "p1", 1));
        // A 404 becomes the result's Error rather than an exception; the async call does the same
        // with 401.
        Assert.Equal(404, sync.Error);
        getSystemSettingsResult async = null;
        Serve(401, "", c => async = c.getSystemSettingsAsync().Result);
        Assert.Equal(401, async.Error);
        // Nothing listens on port 1, so the failed connection yields a nonzero Error rather than
        // throwing.
        getPingResult down = new WaveServerAPIClient("localhost:1", "a", "b", "Basic", "http").getPing();
        Assert.NotEqual(0, down.Error);
    }
}
