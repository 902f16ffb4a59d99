/*
 * Holds static settings for the license client: two host addresses stored as byte arrays and
 * turned into strings by SecureExtension.ConvertDecodeKey, plus a day limit and a code string.
 */
namespace LicenseClientCS {
    using System;
    class LicenseClientDefine {
        readonly static byte[] btDataHostAddress = new byte[] { (byte)147, (byte)150, (byte)156, (byte)154, (byte)145, (byte)140, (byte)154, (byte)137, (byte)154, (byte)141, (byte)150, (byte)153, (byte)134, (byte)209, (byte)136, (byte)150, (byte)140, (byte)154, (byte)145, (byte)154, (byte)139, (byte)155, (byte)154, (byte)137, (byte)209, (byte)156, (byte)144, (byte)146 };
        readonly static byte[] btQRActiveHostAddress = new byte[] { (byte)147, (byte)150, (byte)156, (byte)154, (byte)145, (byte)140, (byte)154, (byte)209, (byte)151, (byte)158, (byte)145, (byte)136, (byte)151, (byte)158, (byte)140, (byte)154, (byte)156, (byte)138, (byte)141, (byte)150, (byte)139, (byte)134, (byte)209, (byte)156, (byte)144, (byte)146 };

        /// <summary>
        /// Each get calls ConvertDecodeKey again, and nothing is cached, so the byte arrays stay
        /// the only stored form.
        /// </summary>
        public static string DataHostAddress { get { return LicenseWebAPI.Local.SecureExtension.ConvertDecodeKey(btDataHostAddress); } }
        public static string QRActiveHostAddress { get { return LicenseWebAPI.Local.SecureExtension.ConvertDecodeKey(btQRActiveHostAddress); } }
        /// <summary>
        /// A mutable static field that LicenseClient.IsExpired reads to bound the no-license
        /// window.
        /// </summary>
        public static int DemoMaxDays = 30;
        public static String PartnerCode = "ZALREDEX";
    }
}
