using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Local;
using LicensingManagerService;
using Xunit;

public class LicensingServiceTests
{
    static LicensingServiceTests()
    {
        WaveServerFixture.UseWindowsToolsStandIn();
    }

    [Fact]
    public void ServiceAnswersLicenceChecksOfClientsThatHoldANonce()
    {
        HVALManagerService.ServiceStartUp();
        try
        {
            var anonymous = LicenseWebAPIClient.Create("localhost:7111", "", "", LicenseEnvironment.ByteMachineCodes, LicenseEnvironment.ByteDeviceIds, "http");
            GetNonceResult nonce = anonymous.getNonce();
            Assert.Equal(0, nonce.Error);
            Assert.False(string.IsNullOrEmpty(nonce.ClientSecret));

            LicenseCheckInfoResult check = LicenseWebAPIClient.Create("localhost:7111", nonce.ClientId, nonce.ClientSecret, null, null, "http").getLicenseCheck("SSIC");
            Assert.Equal(0, check.Error);
            LicenseEntireResource local = LicenseController.GetLicenses("SSIC");
            Assert.Equal(local.Created, check.Created);
            Assert.Equal(local.Licenses.Count, check.Licenses.Count);

            Assert.Equal(401, anonymous.getLicenseCheck("SSIC").Error);
            Assert.Equal(401, LicenseWebAPIClient.Create("localhost:7111", nonce.ClientId, "wrong", null, null, "http").getLicenseCheck("SSIC").Error);
        }
        finally
        {
            HVALManagerService.ServiceStop();
        }
    }

    [Fact]
    public void ServiceModeStartsAndStops()
    {
        var service = new HVALManagerService(new string[0]);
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
        Assert.NotEqual(0, LicenseWebAPIClient.Create("localhost:7111", "", "", null, null, "http").getNonce().Error);
    }

    [Fact]
    public void ReverificationRemovesEntriesThatFailDecryptionOrChecks()
    {
        LicenseMasterFile lics = LicenseMasterFile.Create();
        lics.Read();
        var model = new LicenseFileModel { LicenseKey = "10000-10000-10000-10000-10000", RequestCode = "X", ActivationCode = "Y" };
        lics.Add(new LicenseFileInfo { LicenseKey = "UNREADABLE", LicenseFile = Convert.ToBase64String(new byte[32]), LicenseStatus = "Activated" });
        lics.Add(new LicenseFileInfo { LicenseKey = model.LicenseKey, LicenseFile = SecureExtension.GetAesEncryptString(SecureExtension.SecureKey, model.ToJson()), LicenseStatus = "Activated" });
        lics.Save();

        var changed = new ManualResetEvent(false);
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
        Assert.DoesNotContain(lics, x => x.LicenseKey == "UNREADABLE" || x.LicenseKey == model.LicenseKey);
    }

    [Fact]
    public void InstallerInstallsAndUninstallsTheService()
    {
        string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "licmanagersvc.log");
        long start = File.Exists(log) ? new FileInfo(log).Length : 0;
        var state = new System.Collections.Hashtable();
        using (var installer = new ProjectInstaller())
        {
            installer.Context = new System.Configuration.Install.InstallContext();
            installer.Context.Parameters["assemblypath"] = typeof(ProjectInstaller).Assembly.Location;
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
