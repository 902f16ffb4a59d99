/*
 * Event data for StatusChanged, carrying an error code and a message.
 */
using System;

namespace LicenseClientCS
{
    public class LicenseStatusChangedEventArg : EventArgs
    {
        public int error { get; set; }
        public string ErrorMsg { get; set; }
    }
}
