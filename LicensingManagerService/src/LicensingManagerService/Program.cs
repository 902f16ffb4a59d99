/*
 * Prepares machine identity bytes, then runs the licensing service either as a console program or
 * under the service control manager. Main fills LicenseEnvironment.ByteMachineCodes from a network
 * adapter's physical address and ByteDeviceIds from the OS serial number, each only while that
 * list is empty. With a "console" argument it attaches to or creates a console, starts
 * HVALManagerService directly, waits for a key and stops it; otherwise it hands a new
 * HVALManagerService to ServiceBase.Run.
 */
using LicenseClientCS;
using LicenseClientCS.Local;
using LicenseWebAPI.Local;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;

namespace LicensingManagerService
{
    static class Program
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AllocConsole();

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FreeConsole();

        [DllImport("kernel32", SetLastError = true)]
        static extern Boolean AttachConsole(int dwProcessId);

        [DllImport("user32.dll")]//얘는 윈도우의 포그라운드의 핸들값을 가져옴
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("kernel32.dll")]
        static extern System.IntPtr GetConsoleWindow();

        [DllImport("User32.dll")]
        static extern bool ShowWindow(
            System.IntPtr hWnd,
            int nCmdShow);

        static void Main(string[] args)
        {
            bool bStartConsole = false;

            // Skipped when the list already holds bytes, so the machine code is added at most once
            // per process.
            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                // Written before any ConsoleTraceListener is added, so this message reaches only
                // the trace listeners already configured.
                TraiceLog($"ByteMachineCodes generate");

                Dictionary<string, byte[]> ipAddressAndPhysicalTypes = null;

                // Three lookups are tried in turn; each later one runs only when the previous
                // result is null or an empty dictionary.
                ipAddressAndPhysicalTypes = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();

                if (ipAddressAndPhysicalTypes == null || ipAddressAndPhysicalTypes.Count == 0)
                {
                    ipAddressAndPhysicalTypes = NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (ipAddressAndPhysicalTypes == null || ipAddressAndPhysicalTypes.Count == 0)
                    {
                        ipAddressAndPhysicalTypes = NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }

                // If all three lookups come back empty, ByteMachineCodes stays empty.
                if (ipAddressAndPhysicalTypes != null && ipAddressAndPhysicalTypes.Count > 0)
                {
                    string ipAddress = ipAddressAndPhysicalTypes.First().Key;
                    // Only the first dictionary entry is used, and its physical address bytes
                    // become the machine code.
                    byte[] bytePhysicalAddress = ipAddressAndPhysicalTypes.First().Value;

                    LicenseEnvironment.ByteMachineCodes.AddRange(bytePhysicalAddress);
                }
            }

            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                TraiceLog($"ByteDeviceIds generate");

                string oSSerialNumber = HardwareInfo.GetOSSerialNumber();
                // Dashes are removed before ASCII encoding, e.g. "AB-12" becomes "AB12" and then
                // bytes 0x41 0x42 0x31 0x32.
                oSSerialNumber = oSSerialNumber.Replace("-", "");
                byte[] byteDeviceId = Encoding.ASCII.GetBytes(oSSerialNumber);

                LicenseEnvironment.ByteDeviceIds.AddRange(byteDeviceId);
            }

            // Any argument equal to "console" in any letter case selects console mode; in service
            // mode the arguments are passed to HVALManagerService instead.
            foreach (string item in args)
            {
                if (item.ToLower() == "console")
                {
                    bStartConsole = true;
                }
            }

            if (bStartConsole)
            {
                int procId;
                // Finds the process that owns the foreground window; when it is cmd, the service
                // attaches to that console so output appears in the launching window.
                GetWindowThreadProcessId(GetForegroundWindow(), out procId);
                Process prc = System.Diagnostics.Process.GetProcessById(procId);
                if (prc.ProcessName == "cmd")
                {
                    AttachConsole(prc.Id);
                    // Routes later Trace output, including TraiceLog messages, to the console.
                    Trace.Listeners.Add(new ConsoleTraceListener());
                    Console.WriteLine("Service starting....");
                    HVALManagerService.ServiceStartUp();

                    Console.WriteLine("Press any key to exit");
                    // Blocks until a key is pressed; only then is the service stopped.
                    Console.ReadKey();
                    HVALManagerService.ServiceStop();
                }
                else
                {
                    AllocConsole();
                    // -1 asks Windows to attach to the parent process's console.
                    AttachConsole(-1);
                    Trace.Listeners.Add(new ConsoleTraceListener());
                    Console.WriteLine("Service starting....");
                    HVALManagerService.ServiceStartUp();

                    Console.WriteLine("Press any key to exit");
                    Console.ReadKey();
                    HVALManagerService.ServiceStop();
                }

                // Detaches from the console and returns, so ServiceBase.Run is never reached in
                // console mode.
                FreeConsole();
                return;
            }



            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new HVALManagerService(args)
            };

            // Blocks while the service control manager runs the service.
            ServiceBase.Run(ServicesToRun);
        }

        static void DebugLog(string txt)
        {
            
        }

        static void TraiceLog(string txt)
        {
            // Prefixes each message, e.g. TraiceLog("x") writes "[HVALManagerService]x".
            Trace.WriteLine($"[HVALManagerService]{txt}");
        }
    }
}
