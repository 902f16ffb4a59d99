/*
 * Tests the licensing manager service, which listens on port 7111, and its background parts. These
 * are nonce handout and authenticated licence checks, start and stop in Windows service mode,
 * re-verification of the master licence file, and the installer's log. Entries added to
 * LicenseMasterFile are removed again in finally, or must be removed by the re-verification
 * itself. Post sends raw requests so malformed headers and bodies can reach the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;
using LicensingManagerService;
using Xunit;

public class LicensingServiceTests
{
    /// <summary>
    /// Runs once before this class's first test, so the service code sees the same setup as the
    /// page tests.
    /// </summary>
    static LicensingServiceTests()
    {
        WaveServerFixture.UseWindowsToolsStandIn();
    }

    /// <summary>The HTTP status of a POST to the service, or 0 when it gives no answer.</summary>
    static int Post(string route, string authorization, string body)
    {
        var request = (HttpWebRequest)WebRequest.Create("http://localhost:7111/api/" + route);
        request.Method = "POST";
        // Five seconds, so a service that never answers gives 0 instead of hanging the test.
        request.Timeout = 5000;
        request.Headers["Authorization"] = authorization;
        byte[] data = Encoding.UTF8.GetBytes(body);
        using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
        try
        {
            using (var response = (HttpWebResponse)request.GetResponse()) return (int)response.StatusCode;
        }
        catch (WebException e)
        {
            // Error statuses such as 401 arrive as a WebException carrying the response; a refused
            // or timed-out call has no response and gives 0.
            return e.Response == null ? 0 : (int)((HttpWebResponse)e.Response).StatusCode;
        }
    }

    [Fact]
    public void ServiceAnswersLicenceChecksOfClientsThatHoldANonce()
    {
        // An entry marked Activated whose licence file is not a licence is saved before the
        // service starts, to check it is never reported.
        LicenseMasterFile lics = LicenseMasterFile.Create();
        lics.Read();
        lics.Add(new LicenseFileInfo { LicenseKey = "UNREADABLE", LicenseFile = Convert.ToBase64String(Encoding.UTF8.GetBytes("no licence")), LicenseStatus = "Activated" });
        lics.Save();
        HVALManagerService.ServiceStartUp();
        try
        {
            // A client with empty id and secret, but with machine codes and device ids, may still
            // ask for a nonce.
            var anonymous = LicenseWebAPIClient.Create("localhost:7111", "", "", LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, "http");
            GetNonceResult nonce = anonymous.getNonce();
            Assert.Equal(0, nonce.Error);
            Assert.False(string.IsNullOrEmpty(nonce.ClientSecret));

            // The nonce's id and secret authenticate the check, whose Created and licence count
            // match the local controller's answer.
            LicenseCheckInfoResult check = LicenseWebAPIClient.Create("localhost:7111", nonce.ClientId, nonce.ClientSecret, null, null, "http").getLicenseCheck("SSIC");
            Assert.Equal(0, check.Error);
            LicenseEntireResource local = LicenseController.GetLicenses("SSIC");
            Assert.Equal(local.Created, check.Created);
            Assert.Equal(local.Licenses.Count, check.Licenses.Count);
            // For SSIC and for an unknown product, Activated stays 0 and the unreadable entry is
            // left out despite its status.
            foreach (string product in new[] { "SSIC", "XXXX" })
            {
                LicenseCheckInfoResult other = LicenseWebAPIClient.Create("localhost:7111", nonce.ClientId, nonce.ClientSecret, null, null, "http").getLicenseCheck(product);
                Assert.Equal(0, other.Activated);
                Assert.DoesNotContain(other.Licenses, x => x.LicenseKey == "UNREADABLE");
            }

            string basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(nonce.ClientId + ":" + nonce.ClientSecret));
            // A header that is not valid base64 gives 401; a valid header with a body that is not
            // JSON gives 400.
            Assert.Equal(401, Post("getLicenseCheck", "Basic not-base64!", "{}"));
            Assert.Equal(400, Post("getLicenseCheck", basic, "not json"));

            // Empty credentials and a wrong secret are both refused with 401.
            Assert.Equal(401, anonymous.getLicenseCheck("SSIC").Error);
            Assert.Equal(401, LicenseWebAPIClient.Create("localhost:7111", nonce.ClientId, "wrong", null, null, "http").getLicenseCheck("SSIC").Error);
        }
        finally
        {
            HVALManagerService.ServiceStop();
            // The file is read again after the service stops so the removal starts from its
            // current content; First throws if the entry is gone.
            lics.Read();
            lics.Remove(lics.First(x => x.LicenseKey == "UNREADABLE"));
            lics.Save();
        }
    }

    [Fact]
    public void ServiceModeStartsAndStops()
    {
        var service = new HVALManagerService(new string[0]);
        // OnStart and OnStop are non-public instance methods, hence the reflection with these
        // binding flags.
        MethodInfo onStart = typeof(HVALManagerService).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);
        MethodInfo onStop = typeof(HVALManagerService).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
        onStart.Invoke(service, new object[] { new string[0] });
        try
        {
            Assert.Equal(0, LicenseWebAPIClient.Create("localhost:7111", "", "", null, null, "http").getNonce().Error);
        }
        finally
        {
            onStop.Invoke(service, null);
        }
        // Once OnStop has run, a nonce request fails.
        Assert.NotEqual(0, LicenseWebAPIClient.Create("localhost:7111", "", "", null, null, "http").getNonce().Error);
    }

    [Fact]
    public void ReverificationRemovesEntriesThatFailDecryptionOrChecks()
    {
        LicenseMasterFile lics = LicenseMasterFile.Create();
        lics.Read();
        // This entry's licence file is properly encrypted, so it decrypts, but its request and
        // activation codes fail the checks.
        var model = new LicenseFileModel { LicenseKey = "10000-10000-10000-10000-10000", RequestCode = "X", ActivationCode = "Y" };
        lics.Add(new LicenseFileInfo { LicenseKey = "UNREADABLE", LicenseFile = Convert.ToBase64String(new byte[32]), LicenseStatus = "Activated" });
        lics.Add(new LicenseFileInfo { LicenseKey = model.LicenseKey, LicenseFile = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, model.ToJson()), LicenseStatus = "Activated" });
        lics.Save();

        var changed = new ManualResetEvent(false);
        // StatusChanged signals the event; the test waits up to 30 seconds for re-verification to
        // report a change.
        LicenseHandler.Singletone().StatusChanged += (s, e) => changed.Set();
        LicenseHandler.Start();
        try
        {
            Assert.True(changed.WaitOne(30000));
        }
        finally
        {
            LicenseHandler.Stop();
        }
        lics.Read();
        // Both the entry that does not decrypt and the one that fails the checks are gone from the
        // file.
        Assert.DoesNotContain(lics, x => x.LicenseKey == "UNREADABLE" || x.LicenseKey == model.LicenseKey);
    }

    [Fact]
    public void InstallerInstallsAndUninstallsTheService()
    {
        string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "licmanagersvc.log");
        // The log's current length is kept so only text written during this run is searched.
        long start = File.Exists(log) ? new FileInfo(log).Length : 0;
        var state = new System.Collections.Hashtable();
        using (var installer = new ProjectInstaller())
        {
            installer.Context = new System.Configuration.Install.InstallContext();
            // "assemblypath" tells the installer which assembly holds the service.
            installer.Context.Parameters["assemblypath"] = typeof(ProjectInstaller).Assembly.Location;
            // Install, Commit and Uninstall run in that order with one shared state table, as
            // installers expect.
            installer.Install(state);
            installer.Commit(state);
            installer.Uninstall(state);
        }
        string written = File.ReadAllText(log).Substring((int)start);
        Assert.Contains("ServiceExists:HVALManagerService No", written);
        Assert.Contains("Commit end", written);
        Assert.Contains("Uninstall end", written);
    }
}
