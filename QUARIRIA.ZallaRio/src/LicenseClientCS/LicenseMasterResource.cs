/*
 * Defines the argument of LicenseHandler.StatusChanged, carrying an error code and message, and a
 * record pairing a creation time with license entries.
 */
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;

namespace LicenseClientCS
{
    public class LicenseStatusChangedEventArg : EventArgs
    {
        public int error { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class LicenseMasterResource
    {
        public DateTime Created { get; set; }
        public List<LicenseFileInfo> Licenses { get; set; }
    }
}
