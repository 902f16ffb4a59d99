/*
 * Response that wraps a LicenseEntireResource snapshot of licenses and status counts, and starts
 * as success with message OK.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class LicenseEntireResourceResult : IResult
    {

        public LicenseEntireResourceResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public LicenseEntireResource Resource { get; set; }

    }

} //namespace LicenseWebAPI.Controllers.Models
