/*
 * Fields decoded from a license key: product and partner codes, two partial ids each with a
 * byte-array field beside it, a utcTime value and a creation date.
 */
using System;

namespace LicenseWebAPI.Controllers.Models
{
    class LicenseDecodeInfo
    {

        public string ProductCode { get; set; }
        public string PartnerCode { get; set; }
        public uint uPartialId { get; set; }
        public byte[] btPartialId { get; set; }
        public uint uPartialId2 { get; set; }
        public byte[] btPartialId2 { get; set; }
        public long utcTime { get; set; }

        public DateTime Created { get; set; }

    }

}
