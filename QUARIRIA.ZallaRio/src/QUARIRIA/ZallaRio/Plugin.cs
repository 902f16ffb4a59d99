/*
 * Acts as the COM entry point that tells the host which device objects it provides: a video
 * server, and a camera whose parent is that server. Its constructor also fills the shared licence
 * identity lists with a network hardware address and the OS serial number when they are still
 * empty. The host reads PluginObjectCount and then calls PluginObjectProperties for each index.
 * Registration adds a category key under the class's CLSID, and unregistration removes that whole
 * CLSID key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Management;
using System.Net.Http;
using SymConfig;
using System.Runtime.InteropServices;

namespace QUARIRIA.ZallaRio
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5BEDC200-66A3-422F-ABCB-29C25329153E")]
    [ProgId("QUARIRIA.ZallaRio.Plugin")]

    public class Plugin : IPlugin
    {
        private IList<IPluginProperties> m_pluginProperties;

        public Plugin()
        {
            DebugLog("Constructor");
            // The order of this list fixes each entry's index in PluginObjectProperties. Building
            // the first, three-argument entry already runs the licence identity fill in
            // PluginProperties, so the checks below normally find the lists already filled.
            m_pluginProperties = new List<IPluginProperties>
            {
                new PluginProperties(Resources.VideoServer, typeof (Server), Symmetry.ServerWithIPAddressInHeader),
                new PluginProperties(Resources.Camera, typeof (Camera), typeof (Server), Symmetry.Camera),
            };
            if (LicenseClientCS.LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                DebugLog("ByteMachineCodes generate");
                Dictionary<string, byte[]> ipAndPhysicalAddress = null;

                ipAndPhysicalAddress = LicenseWebAPI.Local.NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                // The three lookups are tried in turn; a later one runs only when the one before
                // it returned null or an empty dictionary.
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
                    // Only the bytes of the first entry the dictionary enumerates are added. If
                    // all three lookups come back empty, the list stays empty and the next
                    // construction tries again.
                    byte[] physical = ipAndPhysicalAddress.First().Value;
                    LicenseClientCS.LicenseEnvironment.ByteMachineCodes.AddRange(physical);
                }
            }

            if (LicenseClientCS.LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                DebugLog("ByteDeviceIds generate");
                string hex = LicenseWebAPI.Local.HardwareInfo.GetOSSerialNumber();
                // Dashes are stripped and each remaining character becomes one ASCII byte, so an
                // eight-character serial yields eight bytes.
                hex = hex.Replace("-", "");
                byte[] deviceIds = Encoding.ASCII.GetBytes(hex);
                LicenseClientCS.LicenseEnvironment.ByteDeviceIds.AddRange(deviceIds);
            }
            // The background licence refresh starts with the plug-in, once its machine identity is
            // known; a second Plugin finds it running.
            LicenseClientCS.LicenseClientHandler.Start();
        }

        public int PluginObjectCount
        {
            get { return m_pluginProperties.Count; }
        }

        public void PluginObjectProperties(int index, IPluginProperties pluginProperties)
        {
            // The list indexer throws for an index outside 0 to PluginObjectCount - 1. The four
            // values are copied into the host-supplied object rather than the entry being
            // returned.
            var props = m_pluginProperties[index];
            pluginProperties.DisplayText = props.DisplayText;
            pluginProperties.CategoryGUID = props.CategoryGUID;
            pluginProperties.CoClassGUID = props.CoClassGUID;
            pluginProperties.ServerCoClassGUID = props.ServerCoClassGUID;
        }

        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            GuidAttribute guidAttribute = (GuidAttribute)Attribute.GetCustomAttribute(typeof(Plugin), typeof(GuidAttribute)) as GuidAttribute;
            // The "B" format writes the GUID in braces, which matches the CLSID key names that COM
            // registration uses.
            Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"CLSID\" + new Guid(guidAttribute.Value).ToString("B") + @"\Implemented Categories\{18A359CD-5881-4569-A8FE-2B02FA5D2256}");

        }

        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            GuidAttribute guidAttribute = (GuidAttribute)Attribute.GetCustomAttribute(typeof(Plugin), typeof(GuidAttribute)) as GuidAttribute;
            try
            {
                // Deletes the whole CLSID key, not just the category subkey. Any failure, such as
                // the key already being missing, is ignored.
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + new Guid(guidAttribute.Value).ToString("B"));
            }
            catch (Exception)
            {
            }
        }

        void DebugLog(string txt)
        {
            System.Diagnostics.Trace.WriteLine("[PLUGIN][" + this.GetHashCode().ToString("X8") + "]" + txt);

        }
    }
}
