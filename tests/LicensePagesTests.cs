/*
 * Drives the licence configuration pages through the host program and checks the labels they show,
 * the dialogs they answer and the process-wide licence cache. Page opens a page type and runs the
 * given actions on its controls. It returns the captured output, which includes the texts of the
 * named controls. Apply fills in a server address and port and presses apply. Tests that need the
 * licensing manager service start it on port 7111 and stop it in finally. Tests that change the
 * LicenseClientFile singleton restore its entries and Created date afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LicenseWebAPI.Local;
using LicensingManagerService;
using QUARIRIA.ZallaRio.ConfigPages;
using SymConfig;
using SymmetryHost;
using Xunit;
using static WaveServerFixture;

[Collection("wave")]
public class LicensePagesTests
{
    /// <summary>
    /// Runs once before the first test of this class, so the setup it calls is in place for every
    /// page shown.
    /// </summary>
    static LicensePagesTests()
    {
        UseWindowsToolsStandIn();
    }

    static string Page(Type page, Action<Control> actions, params string[] shown)
    {
        var output = new StringWriter();
        SymmetryHost.Program.ShowLicencePage(page, output, actions, shown);
        return output.ToString();
    }

    static void Apply(Control page, string host, string port)
    {
        // Find searches nested controls too; indexing [0] throws if no control of that name
        // exists.
        page.Controls.Find("textBox_Server_Address", true)[0].Text = host;
        page.Controls.Find("textBox_Server_Port", true)[0].Text = port;
        SymmetryHost.Program.Click((Button)page.Controls.Find("BTN_Server_Apply", true)[0]);
    }

    [Fact]
    public void ManagePageFetchesTheLicenceCheckFromTheServiceAndCachesIt()
    {
        HVALManagerService.ServiceStartUp();
        try
        {
            string shown = Page(typeof(LicenseManagePage), page => Apply(page, "localhost", "7111"), "label_License_Status_Message", "label_LastUpdate_Message");
            Assert.Contains("label_License_Status_Message: No activated license.", shown);
            LicenseClientFile cache = LicenseClientFile.GetInstance();
            // Fetching through the page refreshes the cache: LastUpdate falls within the last
            // minute and Created matches the controller's licences.
            Assert.InRange(cache.LastUpdate, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal(LicenseClientCS.LicenseController.GetLicenses("SSIC").Created, cache.Created);
        }
        finally
        {
            HVALManagerService.ServiceStop();
        }
        // Once the service has stopped, pointing the page at port 1 makes it answer a
        // ConnectFailure error dialog.
        string absent = Page(typeof(LicenseManagePage), page => Apply(page, "localhost", "1"));
        Assert.Contains("dialog answered: Error: ConnectFailure", absent);
    }

    [Fact]
    public void PluginStartsTheBackgroundLicenceRefresh()
    {
        HVALManagerService.ServiceStartUp();
        try
        {
            Page(typeof(LicenseManagePage), page => Apply(page, "localhost", "7111"));
            DateTime before = LicenseClientFile.GetInstance().LastUpdate;
            // A plug-in created by an earlier test has the refresh running already: stopped, as at a host's start.
            typeof(QUARIRIA.ZallaRio.Plugin).Assembly.GetType("LicenseClientCS.LicenseClientHandler").GetMethod("Stop").Invoke(null, null);
            // The plug-in is created from its class GUID in braces ("B") format, which is what
            // starts the background refresh.
            SymmetryHost.Program.Create(typeof(QUARIRIA.ZallaRio.Plugin).GUID.ToString("B"));
            Thread.Sleep(12000);
            // Passes only if a refresh completes within the 12-second wait and moves LastUpdate
            // past the earlier value.
            Assert.True(LicenseClientFile.GetInstance().LastUpdate > before);
        }
        finally
        {
            HVALManagerService.ServiceStop();
        }
    }

    [Fact]
    public void PastTheTrialWithoutLicencesSavingStopsAndTheVideoSaysSo()
    {
        LicenseClientFile cache = LicenseClientFile.GetInstance();
        DateTime created = cache.Created;
        // A copy of the entries is taken so finally can put back the shared cache exactly as it
        // was.
        var kept = cache.ToList();
        try
        {
            cache.Clear();
            cache.Created = DateTime.UtcNow;
            var bag = new PropertyBag();
            ((ISMSItemPropertyBagStorage)SymmetryHost.Program.Create(SymmetryHost.Program.ServerClass)).Save(bag);
            // Within the trial and with no licences, saving the server object writes 2 values.
            Assert.Equal(2, bag.Count);

            // Created is set DemoMaxDays + 1 days back, one day past the end of the trial.
            cache.Created = DateTime.UtcNow.AddDays(-LicenseClientCS.LicenseClientDefine.DemoMaxDays - 1);
            bag = new PropertyBag();
            ((ISMSItemPropertyBagStorage)SymmetryHost.Program.Create(SymmetryHost.Program.ServerClass)).Save(bag);
            ((ISMSItemPropertyBagStorage)SymmetryHost.Program.Create(SymmetryHost.Program.CameraClass)).Save(bag);
            // Past the trial, neither the server nor the camera saves anything into the bag.
            Assert.Equal(0, bag.Count);
            using (Control video = SymmetryHost.Program.CreateVideoControl())
            {
                Assert.Contains(video.Controls.Cast<Control>(), c => c.Text == "Fensafen License has expired.");
            }
        }
        finally
        {
            cache.Clear();
            kept.ForEach(cache.Add);
            cache.Created = created;
        }
    }

    [Fact]
    public void LocalPageMakesRequestCodesAndRefusesWhatFailsTheChecks()
    {
        // A temporary file holding text that is not a licence, for the file activation path.
        string bad = Path.GetTempFileName();
        File.WriteAllText(bad, "not a licence");
        string requestCode = null;
        string shown = Page(typeof(LicenseLocalPage), page =>
        {
            ((TabControl)page.Controls.Find("tabControl_Activation", true)[0]).SelectedTab = (TabPage)page.Controls.Find("tabPage_Manual", true)[0];
            page.Controls.Find("maskedTextBox_Manual_LicenseKey", true)[0].Text = "10000-10000-10000-10000-10000";
            SymmetryHost.Program.Click((Button)page.Controls.Find("Btn_Manual_RequestCode_Generate", true)[0]);
            requestCode = page.Controls.Find("maskedTextBox_Manual_RequestCode", true)[0].Text;
            page.Controls.Find("maskedTextBox_Manual_ActiveCode", true)[0].Text = "ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ";
            SymmetryHost.Program.Click((Button)page.Controls.Find("Btn_Manual_License_Active", true)[0]);
            page.Controls.Find("textBox_LicenseFile_Filename", true)[0].Text = bad;
            SymmetryHost.Program.Click((Button)page.Controls.Find("Btn_LicenseFile_License_Active", true)[0]);
        }, "label_License_Status_Message");
        // The generated request code has five dash-separated groups.
        Assert.Equal(5, requestCode.Split('-').Length);
        // The invalid activation code and the bad licence file each produce one "The input string
        // is not valid" dialog, so exactly two such lines appear.
        Assert.Equal(2, shown.Split('\n').Count(l => l.StartsWith("dialog answered: The input string is not valid")));
        Assert.Contains("label_License_Status_Message: No activated license.", shown);
    }
}
