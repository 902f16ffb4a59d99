/*
 * Probes the local machine for an installed Symmetry system and finds its database host. The
 * service and process checks print what they find to the console and turn any exception into
 * false, so callers get only a yes-or-no answer. The two address readers take the DatabaseInstance
 * setting, one from the 32-bit registry view and one from an ini file under ProgramData. Both
 * reduce it to a bare host name by the same rules and return an empty string when their source is
 * absent.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Net.Http;
using System.IO;
using System.ServiceProcess;
using QUARIRIA.ZallaRio.Utility;

namespace LicenseClientCS
{
    class SymmetryFinder
    {
        /// <summary>
        /// Creating a ServiceController does not check that the service exists. Reading its
        /// properties does, and throws when no service by that name is installed; the catch logs
        /// this and returns false.
        /// </summary>
        public static bool ServiceExists(string serviceName)
        {
            bool bRet = false;
            try
            {
                ServiceController sc = new ServiceController(serviceName);

                if (sc == null)
                {
                    Console.WriteLine("No service: " + serviceName);
                }
                else
                {
                    Console.WriteLine("ServiceName: " + sc.ServiceName);
                    Console.WriteLine("DisplayName: " + sc.DisplayName);
                    Console.WriteLine("ServiceType : " + sc.ServiceType);
                    Console.WriteLine("StartType : " + sc.StartType);
                    Console.WriteLine("Status: " + sc.Status.ToString());
                    bRet = true;
                }
            }
            catch (Exception )
            {
                Console.WriteLine("No service: " + serviceName);
            }
            return bRet;
        }

        public static bool FindProcess(string name)
        {
            bool bRet = false;
            try
            {
                // Takes a process name without the .exe extension, and only the first match is
                // printed when several instances run.
                Process[] procList = Process.GetProcessesByName(name);                
                if (procList.Length != 0)
                {
                    bRet = true;
                    Console.WriteLine("{0}:ID: {1} {2}", name, procList[0].Id, procList[0].ProcessName);
                }
                else
                {
                    Console.WriteLine("{0} Not Found", name);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return bRet;
        }

        public static string Address_FromRegistry()
        {
            string strAddress  = "";
            // Opens the WOW6432Node path, where 64-bit Windows keeps registry values for 32-bit
            // software; a missing key yields an empty result.
            var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Fenvinor\\Multimax\\Multimax");
            if (registryKey != null)
            {
                TraiceLog("Symmetry installed");
                foreach (string Name in registryKey.GetValueNames())
                {
                    // Every value under the key is traced, not only DatabaseInstance.
                    TraiceLog(string.Format("{0,-8}: {1}", Name, registryKey.GetValue(Name).ToString()));
                    if (Name == "DatabaseInstance")
                    {                        
                        string strAddr = registryKey.GetValue(Name).ToString();

                        // A value with a comma, such as dbhost,1433, keeps the part before the
                        // comma. Any other value is parsed as the authority of an http URL, so
                        // dbhost:1433 and plain dbhost both yield dbhost.
                        if (strAddr.Contains(","))
                        {
                            strAddress = strAddr.Split(',')[0];
                        }
                        else if(strAddr.Contains(":"))
                        {
                            Uri uri = new Uri("http://" + strAddr);
                            strAddress = uri.Host;
                        }
                        else
                        {
                            Uri uri = new Uri("http://" + strAddr);
                            strAddress = uri.Host;
                        }
                    }
                }
            }
            else
            {
                TraiceLog("Symmetry is not exist. ");
            }
            return strAddress;
        }
        public static string Addres_FromInstalledFile()
        {
            string strAddress = "";
            string path = @"C:\ProgramData\Security Management System\multimax.ini";
            if (File.Exists(path))
            {
                IniFile sec = new IniFile(path);
                string strAddr = sec.Read("DatabaseInstance", "multimax");

                // Same reduction as the registry reader: dbhost,1433 and dbhost:1433 both give
                // dbhost.
                if (strAddr.Contains(","))
                {
                    strAddress = strAddr.Split(',')[0];
                }
                else if (strAddr.Contains(":"))
                {
                    Uri uri = new Uri("http://" + strAddr);
                    strAddress = uri.Host;
                }
                else
                {
                    Uri uri = new Uri("http://" + strAddr);
                    strAddress = uri.Host;
                }
            }
            return strAddress;
        }

        /// <summary>
        /// Writes through System.Diagnostics.Trace with a [SymmetryFinder] prefix, so these
        /// messages go to trace listeners rather than to the console the probe methods use.
        /// </summary>
        static void TraiceLog(string txt)
        {
            System.Diagnostics.Trace.WriteLine("[SymmetryFinder]" + txt);
        }
        static void DebugLog(string txt)
        {
        }
    }
}
