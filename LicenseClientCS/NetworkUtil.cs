/*
 * Maps this machine's IPv4 addresses to their interfaces' 6-byte MAC addresses. Filters choose
 * interfaces that are up, up with a gateway, any interface, or Ethernet ones. Each public method
 * only picks a filter for Collect, and the Ethernet form also writes each MAC as hex text for the
 * licence checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using LicenseWebAPI.Controllers.Models;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// IPv4 addresses of this machine's network interfaces with their MAC addresses.
    /// </summary>
    public static class NetworkUtil
    {
        /// <summary>
        /// Interfaces that are up and have a default gateway.
        /// </summary>
        public static Dictionary<string, byte[]> GetPrimaryIp4AndPhysicalAddress()
        {
            // Gateways of either address family count, so an interface with only an IPv6 gateway
            // also qualifies.
            return Collect(x => x.OperationalStatus == OperationalStatus.Up && x.GetIPProperties().GatewayAddresses.Count > 0);
        }

        public static Dictionary<string, byte[]> GetUpIp4AndPhysicalAddress()
        {
            return Collect(x => x.OperationalStatus == OperationalStatus.Up);
        }

        public static Dictionary<string, byte[]> GetIp4AndPhysicalAddress()
        {
            return Collect(x => true);
        }

        /// <summary>
        /// The Ethernet interfaces: Name is the IPv4 address, Value the MAC as 12 hex digits.
        /// </summary>
        public static List<NameParameter> GetEthernetIp4AndPhysicalAddressInfo()
        {
            // A MAC of 00-1A-2B-3C-4D-5E gives the Value 001A2B3C4D5E.
            return Collect(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                .Select(x => new NameParameter { Name = x.Key, Value = string.Concat(x.Value.Select(b => b.ToString("X2"))) })
                .ToList();
        }

        private static Dictionary<string, byte[]> Collect(System.Func<NetworkInterface, bool> filter)
        {
            Dictionary<string, byte[]> result = new Dictionary<string, byte[]>();
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces without a hardware address give an empty array, which the length
                // check below skips.
                byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
                // Loopback interfaces and any address that isn't 6 bytes are dropped before the
                // caller's filter runs.
                if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback || mac.Length != 6 || !filter(nic))
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                {
                    // Keyed by address text, so when two interfaces share an IPv4 address the one
                    // enumerated first keeps it; an interface with several addresses maps each of
                    // them to the same MAC array.
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork && !result.ContainsKey(address.Address.ToString()))
                    {
                        result.Add(address.Address.ToString(), mac);
                    }
                }
            }
            return result;
        }
    }
}
