/*
 * Request to remove a license, given its key together with its request and activation codes.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class LicenseRemoveRequest
    {

        public string LicenseKey { get; set; }
        public string RequestCode { get; set; }
        public string ActivationCode { get; set; }

    }

}
