/*
 * Sends text to Trace listeners, prefixed by the method name in brackets.
 */
namespace LicenseClientCS {
    using System.Diagnostics;

    class LicenseClientUtility {
        public static void DebugLog(string method, string txt) {
            Trace.WriteLine("["+method+"]" + txt);
        }
    }
}
