/*
 * Starts, stops and probes a Windows service, either by launching the built-in net and sc tools
 * with elevation or by querying ServiceController. The two start/stop pairs address the service
 * differently: the methods ending in 1 pass a display name to net, and those ending in 2 pass a
 * short service name to sc. ServiceExists catches every exception and answers with a bool. Each
 * step is traced through the private DebugLog.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;
using Microsoft;
using Microsoft.Win32;



namespace SetupHelper
{
    class ServiceControl
    {
        public static void ServiceStart1()
        {
            DebugLog("ServiceStart1()");
            // UseShellExecute must be true for the RunAs verb to apply, so Windows asks for
            // elevation. WaitForExit makes the method return only after net has exited.
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "net";
                p.StartInfo.Arguments = "start \"Symmetry Integration Server\"";
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }

        public static void ServiceStop1()
        {
            DebugLog("ServiceStop1()");
            // Same elevated launch as ServiceStart1 but with stop, and it also returns only after
            // net exits.
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "net";
                p.StartInfo.Arguments = "stop \"Symmetry Integration Server\"";
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }

        public static void ServiceStart2()
        {
            DebugLog("ServiceStart2()");
            // Of the four start/stop methods, this is the only one with no WaitForExit. It returns
            // as soon as sc is launched, so the service may not be running yet when the caller
            // continues.
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "sc";
                p.StartInfo.Arguments = "start integrationserver";
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.Verb = "RunAs";
                p.Start();
            }
        }

        public static void ServiceStop2()
        {
            DebugLog("ServiceStop2()");
            using (Process p = new Process())
            {
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.FileName = "sc";
                p.StartInfo.Arguments = "stop integrationserver";
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.Verb = "RunAs";
                p.Start();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Returns true only when the service's properties can be read, and prints them to the
        /// console along the way.
        /// </summary>
        public static bool ServiceExists(String serviceName)
        {
            bool bReturn = false;
            try
            {
                // The constructor does not look the service up. Reading the properties below
                // queries the service control manager and throws for an unknown name, and the
                // catch turns that into a false result.
                ServiceController sc = new ServiceController(serviceName);
                if (sc == null)
                {
                    Console.WriteLine("No service: " + serviceName);
                }
                else
                {
                    Console.WriteLine("ServiceName: " + sc.ServiceName);
                    Console.WriteLine("DisplayName: " + sc.DisplayName);
                    Console.WriteLine("ServiceType : " + sc.Status.ToString());
                    Console.WriteLine("Status: " + sc.Status.ToString());
                    bReturn = true;
                }
            }
            catch (Exception)
            {
                DebugLog("No service: " + serviceName);
            }
            return bReturn;
        }



        /// <summary>
        /// Writes only to the Trace listeners, with a fixed prefix. The installer's own DebugLog
        /// also appends to a file.
        /// </summary>
        private static void DebugLog(String txt)
        {
            Trace.WriteLine("[ZALLEDORInstaller] " + txt);
        }

    }
}
