/*
 * Runs under the .NET installer framework. Install and Uninstall mostly defer to the base class,
 * while Commit does the setup work once the base commit has run. Commit logs the context
 * parameters, probes two services and derives the install folder from the assemblypath parameter.
 * It then installs the 32-bit Visual C++ runtime, registers a COM wrapper DLL with regsvr32 and
 * registers a .NET DLL with regasm, doing each only when a file or registry probe shows it
 * missing. Finally it runs RegPlugin.exe if either service exists. Uninstall reverses the two
 * registrations before calling the base. Each launched tool runs elevated and is waited for, and a
 * failure to launch it is logged rather than thrown.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Microsoft;
using Microsoft.Win32;

namespace SetupHelper
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find and instantiate this class
    /// in the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class ZALLEDORInstaller : Installer
    {
        /// <summary>
        /// Holds the container made in InitializeComponent so that Dispose can release it.
        /// </summary>
        private IContainer components;

        public ZALLEDORInstaller()
        {
            DebugLog("Constructor");
            InitializeComponent();
        }

        /// <summary>
        /// Adds nothing to the base install except logging. All setup work is done in Commit, which
        /// the framework calls only after every installer's Install has succeeded.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            DebugLog("Install start");
            base.Install(stateSaver);
            DebugLog("Install leave");
        }

        public override void Commit(IDictionary savedState)
        {
            DebugLog("Commit start");
            // The base commit runs first, so nested installers commit before any of the steps
            // below.
            base.Commit(savedState);

            DebugLog("Context Property : ");
            // With no Context, none of the steps below run, and only the start and end lines are
            // logged.
            if (Context != null) {
                if (Context.Parameters.Count > 0)
                {
                    foreach (String key in Context.Parameters.Keys)
                    {
                        DebugLog(key + "=" + Context.Parameters[key]);
                    }
                }

                // Server check
                bool soo_200 = false;
                // Both checks always run, so both results are logged. soo_200 becomes true if
                // either name exists, and it only decides whether RegPlugin.exe runs at the end.
                if (ServiceControl.ServiceExists("IntegrationServer")) {
                    soo_200 = true;
                    DebugLog("IntegrationServer Service Exist");
                } else {
                    DebugLog("IntegrationServer Servcei NOT Exist");
                }
                if (ServiceControl.ServiceExists("Symmetry Integration Server")) {
                    soo_200 = true;
                    DebugLog("Symmetry Integration Server Service Exist");
                }
                else
                {
                    DebugLog("Symmetry Integration Server Servcei NOT Exist");
                }

                // find directory
                String assemblyDir = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
                // assemblyDir is the folder of this installer assembly, taken from the
                // assemblypath parameter, and every DLL and tool below is looked up relative to
                // it. For an assemblypath of C:\App\Bin\Setup\SetupHelper.dll, it is
                // C:\App\Bin\Setup.
                DebugLog("assemblyDir=" + assemblyDir);

                // find system32 and syswow64
                String windowsDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                DebugLog("Windows=" + windowsDir);

                // check VCRedistributable first
                String vcruntime140DllFile = windowsDir + "\\SysWOW64" + "\\" + "vcruntime140.dll";
                // On 64-bit Windows, vcruntime140.dll in SysWOW64 is the 32-bit runtime copy, so
                // its absence is taken to mean the x86 runtime is missing. In that case
                // VC_redist.x86.exe is expected next to this assembly.
                if (!File.Exists(vcruntime140DllFile)) {
                    DebugLog("Microsoft Visual C++ Redistributable Requires.");
                    String vcCmd = assemblyDir + "\\VC_redist.x86.exe";
                    try
                    {
                        using (Process p = new Process())
                        {
                            p.StartInfo.UseShellExecute = true;
                            p.StartInfo.FileName = vcCmd;
                            p.StartInfo.CreateNoWindow = false;
                            p.StartInfo.WorkingDirectory = assemblyDir;
                            p.StartInfo.Verb = "RunAs";
                            p.Start();
                            // Waiting lets the recheck below see what the redistributable
                            // installed. That result is only logged, and Commit carries on either
                            // way.
                            p.WaitForExit();
                        }
                        if (File.Exists(vcruntime140DllFile))
                        {
                            DebugLog("Microsoft Visual C++ Redistributable installed. ");
                        }
                        else
                        {
                            DebugLog("Microsoft Visual C++ Redistributable not installed.");
                        }
                    }
                    catch (Exception e)
                    {
                        // A missing installer file or a declined elevation prompt makes Start
                        // throw. It is logged here, and the next step still runs.
                        DebugLog("Microsoft Visual C++ Redistributable: " + e.ToString());
                    }
                }
                else {
                    DebugLog("Microsoft Visual C++ Redistributable installed. ");
                }

                /* ONly install QUARIRIA.FensafenWAVEWrapper.dll when not registered */
                if (Registry.LocalMachine.OpenSubKey("Software\\Classes\\TypeLib\\{C509C13F-448A-4A54-9A54-7D925B76E05F}") == null)
                {
                    // The presence of this TypeLib key under HKLM is the test for the wrapper
                    // being registered. When the key exists, regsvr32 is skipped, so a repeated
                    // Commit does not register the wrapper again.
                    DebugLog("QUARIRIAFensafenWAVEWrapper is not register");
                    String regsvr32 = "regsvr32";
                    String fileFullName = assemblyDir + "\\QUARIRIAFensafenWAVEWrapper.dll";
                    try
                    {
                        using (Process p = new Process())
                        {
                            p.StartInfo.UseShellExecute = true;
                            p.StartInfo.FileName = regsvr32;
                            // /s stops regsvr32 from showing its message box. The path is quoted
                            // so that a folder with spaces stays one argument.
                            p.StartInfo.Arguments = "/s \"" + fileFullName + "\"";
                            p.StartInfo.CreateNoWindow = false;
                            p.StartInfo.WorkingDirectory = assemblyDir;
                            p.StartInfo.Verb = "RunAs";
                            p.Start();
                            p.WaitForExit();
                        }
                        // The same key is reread after regsvr32 exits, to log whether registration
                        // took effect. Nothing else reacts to a failure.
                        if (Registry.LocalMachine.OpenSubKey("Software\\Classes\\TypeLib\\{C509C13F-448A-4A54-9A54-7D925B76E05F}") == null)
                        {
                            DebugLog("QUARIRIAFensafenWAVEWrapper is not register");
                        }
                        else
                        {
                            DebugLog("QUARIRIAFensafenWAVEWrapper installed. ");
                        }
                    }
                    catch (Exception e)
                    {
                        DebugLog("QUARIRIAFensafenWAVEWrapper: " + e.ToString());
                    }
                }
                else
                {
                    DebugLog("QUARIRIAFensafenWAVEWrapper installed. ");
                }

                // use regasm to register QUARIRIA.ZallaRio.dll to sytem
                /* ONly register QUARIRIA.ZallaRio.dll when not registered */
                if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\QUARIRIA.ZallaRio.Server") == null)
                {
                    // The ProgID key under HKLM SOFTWARE\Classes decides whether regasm runs,
                    // following the same skip-if-present rule as the wrapper.
                    DebugLog("QUARIRIA.ZallaRio.Server is not register");
                    // https://stackoverflow.com/questions/7160006/command-line-to-register-or-unregister-a-net-based-dll-using-regasm

                    String rEGASM = "C:\\Windows\\Microsoft.NET\\Framework\\v4.0.30319\\regasm.exe";
                    // regasm is the 32-bit .NET Framework tool at a fixed path. /codebase writes
                    // the DLL's file location into the registry so COM clients can load it from
                    // assemblyDir, and /silent suppresses regasm's output.
                    String PluginFileFullName = assemblyDir + "\\QUARIRIA.ZallaRio.dll";

                    try
                    {
                        using (Process p = new Process())
                        {
                            p.StartInfo.UseShellExecute = true;
                            p.StartInfo.FileName = rEGASM;
                            p.StartInfo.Arguments = "\"" + PluginFileFullName + "\" /codebase /silent";
                            p.StartInfo.CreateNoWindow = false;
                            p.StartInfo.WorkingDirectory = assemblyDir;
                            p.StartInfo.Verb = "RunAs";
                            p.Start();
                            p.WaitForExit();
                        }
                        if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\QUARIRIA.ZallaRio.Server") == null)
                        {
                            DebugLog("QUARIRIA.ZallaRio.Server is not register");
                        }
                        else
                        {
                            DebugLog("QUARIRIA.ZallaRio.Server installed. ");

                        }

                    }
                    catch (Exception e)
                    {
                        DebugLog("QUARIRIA.ZallaRio.Server: " + e.ToString());
                    }
                }
                else
                {
                    DebugLog("QUARIRIA.ZallaRio.Server installed. ");
                }

                // This step runs only when soo_200 was set above. RegPlugin.exe sits two levels
                // above assemblyDir: for C:\App\Bin\Setup, it resolves to
                // C:\App\Bin\Setup\..\..\RegPlugin.exe, that is C:\App\RegPlugin.exe, and that
                // same folder is its working directory.
                if (soo_200) {
                    DebugLog("RegPlugin.exe run");
                    String regPluginFullFile = assemblyDir + "\\..\\..\\RegPlugin.exe";
                    try
                    {
                        using (Process p = new Process())
                        {
                            p.StartInfo.UseShellExecute = true;
                            p.StartInfo.FileName = regPluginFullFile;
                            p.StartInfo.CreateNoWindow = false;
                            p.StartInfo.WorkingDirectory = assemblyDir + "\\..\\..\\";
                            p.StartInfo.Verb = "RunAs";
                            p.Start();
                            p.WaitForExit();
                        }
                    }
                    catch (Exception e)
                    {
                        // The tool's exit code is never read; only a failure to launch it is
                        // logged.
                        DebugLog("RegPlugin.exe run fail: " + e.ToString());
                    }
                }
            }
            DebugLog("Commit end");
        }

        public override void Uninstall(IDictionary savedState)
        {
            // Unlike Commit, Uninstall reads Context without a null check. base.Uninstall runs
            // last, so both unregistrations happen before the nested installers uninstall.
            DebugLog("Uninstall start");
            // find directory
            String assemblyDir = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
            DebugLog("assemblyDir=" + assemblyDir);

            /* ONly unregister QUARIRIA.FensafenWAVEWrapper.dll when registered */
            if (Registry.LocalMachine.OpenSubKey("Software\\Classes\\TypeLib\\{C509C13F-448A-4A54-9A54-7D925B76E05F}") != null)
            {
                DebugLog("QUARIRIAFensafenWAVEWrapper is registered");
                String regsvr32 = "regsvr32";
                String fileFullName = assemblyDir + "\\QUARIRIAFensafenWAVEWrapper.dll";
                try
                {
                    using (Process p = new Process())
                    {
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.FileName = regsvr32;
                        // /u makes regsvr32 unregister. regsvr32 loads the DLL to do this, so the
                        // file must still be in assemblyDir.
                        p.StartInfo.Arguments = "/u /s \"" + fileFullName + "\"";
                        p.StartInfo.CreateNoWindow = false;
                        p.StartInfo.WorkingDirectory = assemblyDir;
                        p.StartInfo.Verb = "RunAs";
                        p.Start();
                        p.WaitForExit();
                    }
                    if (Registry.LocalMachine.OpenSubKey("Software\\Classes\\TypeLib\\{C509C13F-448A-4A54-9A54-7D925B76E05F}") == null)
                    {
                        DebugLog("QUARIRIAFensafenWAVEWrapper is not register");
                    }
                    else
                    {
                        DebugLog("QUARIRIAFensafenWAVEWrapper installed. ");
                    }
                }
                catch (Exception e)
                {
                    DebugLog("QUARIRIAFensafenWAVEWrapper: " + e.ToString());
                }
            }
            else
            {
                DebugLog("QUARIRIAFensafenWAVEWrapper installed. ");
            }

            // use regasm to unregister QUARIRIA.ZallaRio.dll from sytem
            /* ONly unregister QUARIRIA.ZallaRio.dll when registered */
            if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\QUARIRIA.ZallaRio.Server") != null)
            {
                DebugLog("QUARIRIA.ZallaRio.Server is registered");
                // https://stackoverflow.com/questions/7160006/command-line-to-register-or-unregister-a-net-based-dll-using-regasm

                String rEGASM = "C:\\Windows\\Microsoft.NET\\Framework\\v4.0.30319\\regasm.exe";
                String PluginFileFullName = assemblyDir + "\\QUARIRIA.ZallaRio.dll";

                try
                {
                    using (Process p = new Process())
                    {
                        p.StartInfo.UseShellExecute = true;
                        p.StartInfo.FileName = rEGASM;
                        // /unregister removes the entries that regasm wrote in Commit. regasm
                        // reads the types from the DLL to know what to remove.
                        p.StartInfo.Arguments = "\"" + PluginFileFullName + "\" /unregister /silent";
                        p.StartInfo.CreateNoWindow = false;
                        p.StartInfo.WorkingDirectory = assemblyDir;
                        p.StartInfo.Verb = "RunAs";
                        p.Start();
                        p.WaitForExit();
                    }
                    if (Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\QUARIRIA.ZallaRio.Server") == null)
                    {
                        DebugLog("QUARIRIA.ZallaRio.Server is not register");
                    }
                    else
                    {
                        DebugLog("QUARIRIA.ZallaRio.Server installed. ");

                    }

                }
                catch (Exception e)
                {
                    DebugLog("QUARIRIA.ZallaRio.Server: " + e.ToString());
                }
            }
            else
            {
                DebugLog("QUARIRIA.ZallaRio.Server installed. ");
            }

            base.Uninstall(savedState);
            DebugLog("Uninstall end");
        }

        /// <summary>
        /// Appends a timestamped line to waveplugin.log in the current user's local application
        /// data folder, then writes the same text to Trace. The file is opened and closed on every
        /// call, and AppendText creates it if it is missing. A line looks like [time]Install start,
        /// with no space after the bracket.
        /// </summary>
        private void DebugLog(String txt)
        {
            String dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            String fileFullName = dir + "\\waveplugin.log";
            using (StreamWriter sw = File.AppendText(fileFullName)) {
                sw.WriteLine("[" + DateTime.Now + "]" + txt);
            }
            Trace.WriteLine("[ZALLEDORInstaller] " + txt);
        }

        /// <summary>
        /// Standard dispose pattern: the container is released only on explicit disposal, and then
        /// the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called from the constructor, so components is set before Dispose can run.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
