using System.Collections.Generic;
using Microsoft.Win32;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// The operating system's serial number, name and version, from
    /// HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion (the values WMI's Win32_OperatingSystem
    /// reports as SerialNumber, Caption and Version).
    /// </summary>
    public static class HardwareInfo
    {
        const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        public static string GetOSSerialNumber()
        {
            return (Registry.GetValue(CurrentVersionKey, "ProductId", "") ?? "").ToString();
        }

        public static Dictionary<string, string> GetOSInformation()
        {
            return new Dictionary<string, string>
            {
                { "Caption", (Registry.GetValue(CurrentVersionKey, "ProductName", "") ?? "").ToString() },
                { "Version", string.Format("{0}.{1}.{2}",
                    Registry.GetValue(CurrentVersionKey, "CurrentMajorVersionNumber", 0),
                    Registry.GetValue(CurrentVersionKey, "CurrentMinorVersionNumber", 0),
                    Registry.GetValue(CurrentVersionKey, "CurrentBuildNumber", "0")) },
            };
        }
    }
}
