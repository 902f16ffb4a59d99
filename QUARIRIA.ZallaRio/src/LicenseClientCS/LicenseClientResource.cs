/*
 * Holds a license snapshot: its creation time, its last refresh time and its license entries.
 */
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;

namespace LicenseClientCS
{
    public class LicenseClientResource
    {
        public DateTime Created { get; set; }
        public DateTime LastUpdate { get; set; }
        public List<LicenseCheckInfo> Licenses { get; set; }
    }
}
