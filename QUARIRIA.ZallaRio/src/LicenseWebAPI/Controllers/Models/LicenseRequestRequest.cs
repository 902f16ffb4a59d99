/*
 * Request body holding only a license key.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class LicenseRequestRequest
    {

        public string LicenseKey { get; set; }

    }

}
