/*
 * Tests the licence client code directly, without the host. It covers LicenseHelper's decoding and
 * encoding of keys, request codes and activation codes, and the LicenseClientFile trial rule. It
 * also covers LicenseController's local request, manual activation and file paths, and the online
 * activation path. For that last path, a licence server is started on port 17112 and stopped again
 * in finally.
 */
using System;
using System.IO;
using System.Linq;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;
using LicenseWebAPI.Dto;
using LicenseWebAPI.Local;
using Xunit;

public class LicenseTests
{
    // The key mask of the first commit's licence page, and an arbitrary string that the key codec
    // accepts (its creation date, 2099, fails the licence checks).
    const string SampleMask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
    const string DecodableKey = "10000-10000-10000-10000-10000";

    /// <summary>
    /// ProductCode "SSIC" is the same code these tests query licences by.
    /// </summary>
    static readonly ProductInfoDto Product = new ProductInfoDto { Name = "n", Title = "t", Description = "d", ProductCode = "SSIC" };

    [Fact]
    public void HelperRejectsBadKeysRequestAndActivationCodes()
    {
        var helper = new LicenseHelper();
        // The mask itself does not decode, and neither does a key of three groups; a two-group
        // request code is refused too.
        Assert.Null(helper.DecodeLicenseKey(SampleMask));
        Assert.Null(helper.DecodeLicenseKey("10000-10000-10000"));
        Assert.Null(helper.DecodeRequestCode("ABCDE-ABCDE"));
        var key = helper.DecodeLicenseKey(DecodableKey);
        Assert.Equal(new DateTime(2099, 10, 7), key.Created);

        // A request code made from a decoded key decodes back to the same product code, with the
        // target machine id as the machine code.
        var request = helper.EncodeRequestCode(key);
        var model = helper.DecodeRequestCode(request.RequestCode);
        Assert.Equal(key.ProductCode, model.ProductCode);
        Assert.Equal(request.TargetMachineId, model.MachineCode);
        // An arbitrary activation code does not match the decoded request, so nothing is returned.
        Assert.Null(helper.DecodeActivationCode("ZZZZZ-ZZZZZ", model));
        // Error number 645 maps to the invalid request code message.
        Assert.Equal("The request code is not valid", LicenseClientCS.Local.LicenseErrorHelper.GetInstance().Message(645));
    }

    [Fact]
    public void ClientFileTrialRunsDemoMaxDaysFromCreatedUnlessEveryLicenceExpired()
    {
        var file = LicenseClientFile.GetInstance();
        DateTime created = file.Created;
        // The file is a shared singleton; its entries and Created date are copied so finally can
        // restore them.
        var kept = file.ToList();
        try
        {
            file.Clear();
            file.Created = DateTime.UtcNow;
            Assert.False(file.IsExpired());
            // This is the boundary: one day short of DemoMaxDays is still in the trial, and
            // exactly DemoMaxDays counts as expired.
            file.Created = DateTime.UtcNow.AddDays(-LicenseClientDefine.DemoMaxDays + 1);
            Assert.False(file.IsExpired());
            file.Created = DateTime.UtcNow.AddDays(-LicenseClientDefine.DemoMaxDays);
            Assert.True(file.IsExpired());

            // An Expired entry alone leaves the file expired; adding one Activated entry is enough
            // to end the expiry.
            file.Add(new LicenseCheckInfo { LicenseKey = "A", LicenseStatus = "Expired" });
            Assert.True(file.IsExpired());
            file.Add(new LicenseCheckInfo { LicenseKey = "B", LicenseStatus = "Activated" });
            Assert.False(file.IsExpired());
        }
        finally
        {
            file.Clear();
            kept.ForEach(file.Add);
            file.Created = created;
        }
    }

    [Fact]
    public void ControllerLocalPathsRefuseWhatFailsTheChecks()
    {
        // Port 1 is unreachable, yet the request code still succeeds, so these paths are handled
        // locally.
        var controller = new LicenseController("localhost:1", "http");
        Assert.NotEqual(0, controller.GetRequestCode(SampleMask).Error);
        LicenseResult request = controller.GetRequestCode(DecodableKey);
        Assert.Equal(0, request.Error);
        Assert.Equal(5, request.GetValue().Split('-').Length);

        // The count is taken first so the later comparison shows neither failed activation added a
        // licence.
        int before = LicenseController.GetLicenses("SSIC").Licenses.Count;
        LicenseInfoResult manual = controller.ManualLicenseActive(DecodableKey, request.GetValue(), "ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ", Product);
        Assert.NotEqual(0, manual.Error);
        Assert.Null(manual.LicenseInfo);

        string bad = Path.GetTempFileName();
        File.WriteAllText(bad, "not a licence file");
        Assert.NotEqual(0, controller.LicenseFileAdd(bad).Error);

        LicenseEntireResource licenses = LicenseController.GetLicenses("SSIC");
        Assert.Equal(before, licenses.Licenses.Count);
        // Activated, Expired and Other split the licence list between them, so their sum equals
        // the count.
        Assert.Equal(licenses.Licenses.Count, licenses.Activated + licenses.Expired + licenses.Other);
    }

    [Fact]
    public void OnlineActivationIsRefusedByTheLicenceServer()
    {
        var listener = LicenseServer.Program.Start("http://localhost:17112/");
        try
        {
            var controller = new LicenseController("localhost:17112", "http");
            LicenseInfoResult result = controller.LicenseActiveAsync(DecodableKey, "SSIC").Result;
            // The server refuses the activation with error 625 and the message "Not authorized";
            // LicenseVerify gets the same code.
            Assert.Equal(625, result.Error);
            Assert.Equal("Not authorized", result.ErrorMessage);
            Assert.Equal(625, LicenseWebAPIClient.Create("localhost:17112", "id", "secret", null, null, "http").LicenseVerify("x").Error);
        }
        finally
        {
            listener.Stop();
        }
        // After the listener stops, the client reports the ConnectFailure status as its error
        // number.
        Assert.Equal((int)System.Net.WebExceptionStatus.ConnectFailure, LicenseWebAPIClient.Create("localhost:17112", "", "", null, null, "http").getNonce().Error);
    }
}
