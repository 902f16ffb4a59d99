/*
 * Holds the machine code and device id bytes shared by every LicenseHandler; the getters return
 * the live static lists, which LicenseHandler's constructor fills once and passes to server
 * requests.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;


namespace LicenseClientCS
{
    internal class LicenseEnvironment
    {
        private static List<byte> byteMachineCodes = new List<byte>();
        public static List<byte> ByteMachineCodes
        {
            get
            {
                return byteMachineCodes;
            }
        }

        private static List<byte> byteDeviceIds = new List<byte>();
        public static List<byte> ByteDeviceIds
        {
            get
            {
                return byteDeviceIds;
            }
        }
    }
}
