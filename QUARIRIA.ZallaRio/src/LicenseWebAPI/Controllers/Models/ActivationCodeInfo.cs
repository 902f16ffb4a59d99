/*
 * Plain data holders for activation. One pairs an activation code with its activation and expiry
 * dates, and the other holds a partial id, license type, channel count, expiry settings and dates.
 */
using System;

namespace LicenseWebAPI.Controllers.Models
{
    class ActivationCodeInfo
    {

        public string ActivationCode { get; set; }
        public DateTime ActiveDate { get; set; }
        public DateTime ExpireDate { get; set; }

    }

    class ActiveCodeDecodeInfo
    {
        public uint uPartialId { get; set; }
        public byte[] btPartialId { get; set; }

        public byte LicenseTypeId { get; set; }
        public int Channels { get; set; }

        public byte ExpireTypeId { get; set; }
        public byte ExpireDays { get; set; }

        public DateTime ActiveDate { get; set; }
        public DateTime ExpireDate { get; set; }


    }

}
