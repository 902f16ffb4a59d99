/*
 * Stores the four strings that describe one plug-in object to the host, turning types and a
 * category GUID into brace-formatted GUID strings. The three-argument form is for objects without
 * a parent server. It also fills the shared licence identity lists when they are empty, the same
 * way the Plugin constructor does.
 */
using System;
using SymConfig;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;

namespace QUARIRIA.ZallaRio
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("72AECBFE-56E3-44B3-B1F3-723F6500FEB7")]
    [ProgId("QUARIRIA.ZallaRio.PluginProperties")]
    public class PluginProperties : IPluginProperties
    {
        public PluginProperties(string displayText, Type device, Guid category)
            : this(displayText, device, null, category)
        {
            // The chained constructor has already run by this point, so the string properties are
            // set before the licence fill starts.
            if (LicenseClientCS.LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                Dictionary<string, byte[]> ipAndPhysicalAddress = null;

                ipAndPhysicalAddress = LicenseWebAPI.Local.NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (ipAndPhysicalAddress == null || ipAndPhysicalAddress.Count == 0)
                {
                    ipAndPhysicalAddress = LicenseWebAPI.Local.NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (ipAndPhysicalAddress == null || ipAndPhysicalAddress.Count == 0)
                    {
                        ipAndPhysicalAddress = LicenseWebAPI.Local.NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }

                if (ipAndPhysicalAddress != null && ipAndPhysicalAddress.Count > 0)
                {
                    byte[] physical = ipAndPhysicalAddress.First().Value;
                    LicenseClientCS.LicenseEnvironment.ByteMachineCodes.AddRange(physical);
                }
            }

            if (LicenseClientCS.LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                string hex = LicenseWebAPI.Local.HardwareInfo.GetOSSerialNumber();
                // This is the same conversion as in Plugin: dashes are dropped and each character
                // becomes one ASCII byte.
                hex = hex.Replace("-", "");
                byte[] deviceIds = Encoding.ASCII.GetBytes(hex);
                LicenseClientCS.LicenseEnvironment.ByteDeviceIds.AddRange(deviceIds);
            }
        }

        public PluginProperties(string displayText, Type device, Type server, Guid category)
        {
            DisplayText = displayText;
            // Type.GUID returns the GUID the type declares through GuidAttribute, or one generated
            // for the type.
            CoClassGUID = device.GUID.ToString("B");

            // A null server marks a top-level object and is stored as an empty string rather than
            // null.
            if (server != null)
            {
                ServerCoClassGUID = server.GUID.ToString("B");
            }
            else
            {
                ServerCoClassGUID = String.Empty;
            }

            CategoryGUID = category.ToString("B");
        }

        public string CategoryGUID { get; set; }

        public string CoClassGUID { get; set; }

        public string DisplayText { get; set; }

        public string ServerCoClassGUID { get; set; }

    }
}
