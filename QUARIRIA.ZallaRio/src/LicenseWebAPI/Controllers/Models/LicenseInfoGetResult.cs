/*
 * Response that carries one license's Dto information and a SystemTime value, and starts as
 * success with message OK.
 */
using System;

namespace LicenseWebAPI.Controllers.Models
{
    internal class LicenseInfoGetResult : IResult
    {

        public LicenseInfoGetResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public LicenseWebAPI.Dto.LicenseInfo License { get; set; }
        public DateTime SystemTime { get; set; }

    }

}
