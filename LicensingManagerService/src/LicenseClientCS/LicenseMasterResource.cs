/*
 * Holds a creation time and a list of license entries, both settable.
 */
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;

namespace LicenseClientCS
{
    public class LicenseMasterResource
    {
        public DateTime Created { get; set; }

        public List<LicenseFileInfo> Licenses { get; set; }
    }
}
