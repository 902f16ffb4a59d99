/*
 * Drives the setup installer through its install-time steps and checks what it writes to a shared
 * log file under local application data. Run gives each step a fresh temporary folder as the
 * installer's assembly path and records the log length beforehand. It returns only the text
 * appended during the step, followed by "|" and that folder, so tests can match the logged
 * assembly directory.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;
using SetupHelper;
using Xunit;

public class SetupHelperTests
{
    static readonly string Log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "waveplugin.log");

    static string Run(Action<ZALLEDORInstaller> step)
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // A missing log counts as length zero, so the whole file is read afterwards.
        long start = File.Exists(Log) ? new FileInfo(Log).Length : 0;
        using (var installer = new ZALLEDORInstaller())
        {
            installer.Context = new InstallContext();
            installer.Context.Parameters["assemblypath"] = Path.Combine(dir, "SetupHelper.dll");
            step(installer);
        }
        // FileShare.ReadWrite lets the log be read even while another handle still has it open for
        // writing.
        using (var reader = new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            reader.Seek(start, SeekOrigin.Begin);
            // Backslashes in the appended log text become forward slashes; the folder added after
            // "|" is left as it is.
            return new StreamReader(reader).ReadToEnd().Replace("\\", "/") + "|" + dir;
        }
    }

    [Fact]
    public void CommitRunsEveryStepAndLogsIt()
    {
        string log = Run(i => { var state = new Hashtable(); i.Install(state); i.Commit(state); });
        // The folder is whatever follows the last "|", which Run appended, so a "|" inside the log
        // text does not disturb it.
        string dir = log.Substring(log.LastIndexOf('|') + 1);
        Assert.Contains("Install leave", log);
        Assert.Contains("assemblyDir=" + dir, log);
        Assert.Contains("Microsoft Visual C++ Redistributable", log);
        Assert.Contains("QUARIRIAFensafenWAVEWrapper is not register", log);
        Assert.Contains("QUARIRIA.ZallaRio.Server is not register", log);
        Assert.Contains("Commit end", log);
    }

    [Fact]
    public void UninstallRemovesOnlyRegistrationsWhoseMarkerExists()
    {
        // The installer checks this key under HKLM Classes before removing a registration, so it
        // serves as a marker. The test creates it only for the server class, and the finally block
        // deletes it even if an assertion fails.
        const string marker = "SOFTWARE\\Classes\\QUARIRIA.ZallaRio.Server";
        Registry.LocalMachine.CreateSubKey(marker).Close();
        try
        {
            string log = Run(i => i.Uninstall(new Hashtable()));
            Assert.Contains("QUARIRIA.ZallaRio.Server is registered", log);
            Assert.DoesNotContain("QUARIRIAFensafenWAVEWrapper is registered", log);
            Assert.Contains("Uninstall end", log);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(marker, false);
        }
    }
}
