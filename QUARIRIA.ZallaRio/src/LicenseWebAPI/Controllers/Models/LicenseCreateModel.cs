/*
 * Holds one created license key; create results return these in a sequence.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class LicenseCreateModel
    {

        public string LicenseKey { get; set; }

    }

}
