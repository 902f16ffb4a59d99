/*
 * Create response that starts as success with message OK and lists the created license keys as
 * LicenseCreateModel items.
 */
using System.Collections.Generic;

namespace LicenseWebAPI.Controllers.Models
{
    class LicenseCreateResult : IResult
    {

        public LicenseCreateResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public IEnumerable<LicenseCreateModel> LicenseCreates { get; set; }

    }

}
