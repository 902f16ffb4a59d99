/*
 * Request body for activation: a license key plus a request string.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class LicenseActiveRequest
    {

        public string LicenseKey { get; set; }
        public string RequestString { get; set; }

    }

}
