/*
 * Per-license outcome with its own error fields, which start as success and OK, plus key, status
 * and license file text; activation results carry these.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class LicenseFileResult : IResult
    {

        public LicenseFileResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public string LicenseKey { get; set; }
        public string LicenseStatus { get; set; }
        public string LicenseFile { get; set; }

    }

}
