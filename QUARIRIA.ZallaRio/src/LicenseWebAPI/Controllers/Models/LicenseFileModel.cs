/*
 * Full record of one license file: key, product, partner, product code, machine code, license id,
 * request and activation codes, and dates. ActivatedDate and ExpireDate are nullable, so either
 * can stay unset while CreateDate is always a value.
 */
using System;

namespace LicenseWebAPI.Controllers.Models
{
    public class LicenseFileModel
    {
        public string LicenseKey { get; set; }
        public LicenseFileProduct Product { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ActivatedDate { get; set; }
        public DateTime? ExpireDate { get; set; }
        public string RequestCode { get; set; }
        public string ActivationCode { get; set; }
        public string ProductCode { get; set; }
        public LicenseFilePartner Partner { get; set; }
        public string MachineCode { get; set; }
        public string LicenseId { get; set; }


    }

}
