/*
 * Holds client constants: the demo length in days used by the expiry check, a partner code, and
 * two host addresses. The addresses are stored as byte arrays and turned into strings by
 * ConvertDecodeKey on every property read.
 */
using LicenseWebAPI.Local;

namespace LicenseClientCS
{
    class LicenseClientDefine
    {
        public static int DemoMaxDays = 30;
        public static string PartnerCode = "HWTW";
        public static string DataHostAddress
        {
            get { return btDataHostAddress.ConvertDecodeKey(); }
        }

        public static string QRActiveHostAddress
        {
            get { return btQRActiveHostAddress.ConvertDecodeKey(); }
        }
        private static byte[] btDataHostAddress = new byte[] { 147, 150, 156, 154, 145, 140, 154, 137, 154, 141, 150, 153, 134, 209, 136, 150, 140, 154, 145, 154, 139, 155, 154, 137, 209, 156, 144, 146 };
        private static byte[] btQRActiveHostAddress = new byte[] { 147, 150, 156, 154, 145, 140, 154, 209, 151, 158, 145, 136, 151, 158, 140, 154, 156, 138, 141, 150, 139, 134, 209, 156, 144, 146 };
    }
}
