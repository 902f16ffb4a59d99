/*
 * Links a license key to an id and a creation date.
 */
using System;

namespace LicenseWebAPI.Controllers.Models
{
    class LicenseReference
    {
        public string LicenseKey { get; set; }
        public string Id { get; set; }
        public DateTime CreateDate { get; set; }
    }

}
