/*
 * Installs, uninstalls, starts and stops the Windows service and manages its firewall rules. Most
 * methods launch an external tool (InstallUtil, sc, net or netsh) through the shell with the RunAs
 * verb, which asks for elevation, and block until that tool exits. StopService3, StartService3 and
 * ServiceExists use ServiceController directly and wait on or read the service's status. The
 * methods are static and independent, so they can be called in any order.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace LicensingManagerService
{
    class ServiceControl
    {
        public static string ServiceName = "HVALManagerService";

        /// <summary>
        /// Runs InstallUtil from the fixed .NET Framework 4 32-bit directory and blocks until it
        /// exits.
        /// </summary>
        public static void ServiceInstall4(string binPath)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = @"C:\Windows\Microsoft.NET\Framework\v4.0.30319" + @"\InstallUtil.exe";
                // binPath is wrapped in double quotes so a path with spaces reaches InstallUtil as
                // one argument; quotes inside binPath are not stripped.
                p.StartInfo.Arguments = "\"" + binPath + "\"";
                p.StartInfo.CreateNoWindow = true;
                // The RunAs verb takes effect only because UseShellExecute is true.
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }

        public static void ServiceUninstall4(string binPath)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = @"C:\Windows\Microsoft.NET\Framework\v4.0.30319" + @"\InstallUtil.exe";
                // The /u switch makes InstallUtil uninstall the assembly at binPath.
                p.StartInfo.Arguments = @"/u " + "\"" + binPath + "\"";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Prints the service's name, display name, type and status, and returns true only if all
        /// of these reads succeed. For an unknown name the property reads throw, so the catch
        /// prints "No service" and false is returned.
        /// </summary>
        public static bool ServiceExists(string serviceName)
        {
            bool bExist = false;
            try
            {
                ServiceController controller = new ServiceController(serviceName);
                if (controller == null)
                {
                    Console.WriteLine("No service: " + serviceName);
                }
                else
                {
                    Console.WriteLine("ServiceName: " + controller.ServiceName);            // 서비스 이름
                    Console.WriteLine("DisplayName: " + controller.DisplayName);            // 윈도우에 등록된 이름
                    Console.WriteLine("ServiceType : " + controller.ServiceType.ToString()); // 서비스 종류
                    Console.WriteLine("Status: " + controller.Status.ToString());           // 서비스 동작 상태
                    bExist = true;
                }
            }
            catch (Exception)
            {
                Console.WriteLine("No service: " + serviceName);
            }

            return bExist;
        }

        /// <summary>
        /// Does nothing if the service is already stopped; otherwise it requests a stop and waits
        /// up to one minute. WaitForStatus throws a timeout exception if that minute passes, and an
        /// unknown service name throws when Status is read.
        /// </summary>
        public static void StopService3(string serviceName)
        {
            ServiceController controller = new ServiceController(serviceName);
            if (controller != null)
            {
                TimeSpan timeout = TimeSpan.FromMinutes(1);
                if (controller.Status != ServiceControllerStatus.Stopped)
                {
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }
            }
        }

        /// <summary>
        /// Mirrors StopService3: it starts the service only when it is not running and waits up to
        /// one minute for the Running state.
        /// </summary>
        public static void StartService3(string serviceName)
        {
            ServiceController controller = new ServiceController(serviceName);
            if (controller != null)
            {
                TimeSpan timeout = TimeSpan.FromMinutes(1);
                if (controller.Status != ServiceControllerStatus.Running)
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
        }

        public static void ServiceStart2(string serviceName)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "sc";
                // Embedded quotes are removed before quoting, e.g. my"svc gives start "mysvc"; a
                // null name gives start "" because ?. yields null and concatenation treats it as
                // empty.
                p.StartInfo.Arguments = "start \"" + serviceName?.Replace("\"", "") + "\"";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Same quoting as ServiceStart2, but passes stop to sc.
        /// </summary>
        public static void ServiceStop2(string serviceName)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "sc";
                p.StartInfo.Arguments = "stop \"" + serviceName?.Replace("\"", "") + "\"";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Uses net start instead of sc, with the same quote stripping and null handling.
        /// </summary>
        public static void ServiceStart1(string serviceName)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "net";
                p.StartInfo.Arguments = "start \"" + serviceName?.Replace("\"", "") + "\"";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }



        public static void FirewallPortAdd(int port)
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "netsh";
                // Adds an inbound TCP allow rule for the given port, e.g. port 8080 ends the
                // arguments with localport=8080.
                p.StartInfo.Arguments = "advfirewall firewall add rule name=\"HVALManagerService\" dir=in action=allow protocol=TCP localport=" + port.ToString();
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
            // Printed once netsh exits, whatever its outcome.
            Console.WriteLine("Installed");
        }

        public static void FirewallFileAdd()
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "netsh";
                // Allows inbound traffic for one fixed executable path under Program Files (x86),
                // not for the calling binary's own location.
                p.StartInfo.Arguments = "advfirewall firewall add rule name=\"HVALManagerService\" dir=in action=allow program=\"C:\\Program Files (x86)\\Elmebex\\MELDETEC License Manager\\LicensingManagerService.exe\" enable=yes";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
            Console.WriteLine("Installed");
        }

        public static void FirewallDelete()
        {
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "netsh";
                // netsh deletes every rule with this name, so both the port rule and the program
                // rule added above are removed.
                p.StartInfo.Arguments = "advfirewall firewall Delete rule name=\"HVALManagerService\"";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
            Console.WriteLine("Installed");
        }
    }
}
