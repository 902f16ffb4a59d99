/*
 * Defines two error carriers for the license client. One is a mutable record that pairs a numeric
 * error code with a name and a description. The other is an exception type whose every constructor
 * sets the same fixed HResult, so a handler can recognise it by HResult whichever constructor
 * built it.
 */
using System;
using System.Net.Http;
using System.ServiceProcess;

namespace LicenseClientCS.Local
{
   public class LicenseError
    {
        public LicenseError(int error, string name, string description)
        {
            Error = error;
            Name = name;
            Description = description;
        }

        public int Error { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    [Serializable]
    class LicenseScriptException : Exception
    {
        const int SecondLevelHResult = unchecked((int)0x81234567);

        public LicenseScriptException()
        {
            this.HResult = SecondLevelHResult;
        }
        public LicenseScriptException(string message) : base(message)
        {
            this.HResult = SecondLevelHResult;
        }
        public LicenseScriptException(string message, Exception inner) : base(message, inner)
        {
            this.HResult = SecondLevelHResult;
        }

    }
}
