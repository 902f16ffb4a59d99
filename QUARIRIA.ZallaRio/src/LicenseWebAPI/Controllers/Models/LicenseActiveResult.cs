/*
 * Activation response that starts as success with message OK and carries a sequence of license
 * file results.
 */
using System.Collections.Generic;

namespace LicenseWebAPI.Controllers.Models
{
    class LicenseActiveResult : IResult
    {

        public LicenseActiveResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public IEnumerable<LicenseFileResult> LicenseActive { get; set; }

    }

}
