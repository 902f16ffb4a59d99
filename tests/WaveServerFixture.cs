using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using WaveVMSApi;
using Xunit;

/// <summary>
/// Runs the WAVE server stand-in twice on localhost: a 5.x server (session tokens) and a 4.x
/// server (Basic), each from its data file.
/// </summary>
public class WaveServerFixture : IDisposable
{
    public const string Host5 = "localhost:17001", User5 = "admin", Password5 = "Secret1!";
    public const string Host4 = "localhost:17002", User4 = "viewer", Password4 = "Basic4!";
    public const string Ptz = "{3f0e9a52-5b7c-4a3e-9d6e-1c2b3a4d5e6f}", Parking = "{8a1b2c3d-4e5f-4a6b-8c7d-9e0f1a2b3c4d}";
    static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
    private readonly Process[] m_servers;

    public WaveServerFixture()
    {
        m_servers = new[] { Start("wave5.json", 17001), Start("wave4.json", 17002) };
        foreach (string host in new[] { Host5, Host4 })
        {
            for (int i = 0; i < 100 && new WaveRESTClient(host, "", "", "Bearer", "https").getWebHome().Error != 0; i++)
            {
                Thread.Sleep(200);
            }
        }
    }

    static Process Start(string data, int port)
    {
        var info = new ProcessStartInfo("dotnet", string.Format("\"{0}/WaveServer/bin/Debug/net10.0/WaveServer.dll\" \"{0}/WaveServer/{1}\" {2} \"{0}/certs/localhost.pfx\"", Stubs, data, port))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        info.EnvironmentVariables.Remove("MONO_IOMAP");
        Process process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        return process;
    }

    /// <summary>The stand-in's own record of a camera: status, recording flag, last PTZ command, active preset.</summary>
    public static Newtonsoft.Json.Linq.JObject DeviceState(string id, string host = Host5, string user = User5, string password = Password5)
    {
        using (var client = new System.Net.Http.HttpClient())
        {
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":" + password)));
            return Newtonsoft.Json.Linq.JObject.Parse(client.GetStringAsync("https://" + host + "/rest/v2/devices/" + id).Result);
        }
    }

    /// <summary>The licence manager service opens its firewall port with netsh: the stand-in in stubs/WinTools.</summary>
    public static void UseWindowsToolsStandIn()
    {
        string tools = Path.Combine(Stubs, "WinTools");
        if (!Environment.GetEnvironmentVariable("PATH").Contains(tools))
            Environment.SetEnvironmentVariable("PATH", tools + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    /// <summary>Waits up to five seconds for a condition that an asynchronous call makes true.</summary>
    public static bool Eventually(Func<bool> condition)
    {
        for (int i = 0; i < 50; i++)
        {
            if (condition()) return true;
            Thread.Sleep(100);
        }
        return condition();
    }

    public void Dispose()
    {
        foreach (Process server in m_servers)
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}

[CollectionDefinition("wave")]
public class WaveCollection : ICollectionFixture<WaveServerFixture>
{
}
