/*
 * Holds two process-wide static byte lists; Program.Main fills each at startup only while it is
 * still empty.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace LicenseClientCS
{
    internal class LicenseEnvironment
    {
        public static List<byte> ByteMachineCodes = new List<byte>();

        public static List<byte> ByteDeviceIds = new List<byte>();
    }
}
