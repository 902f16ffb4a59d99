/*
 * Describes one license file by its key, activation method, LicenseFile string and status text.
 */
namespace LicenseWebAPI.Controllers.Models
{
    public class LicenseFileInfo
    {
        public string LicenseKey { get; set; }
        public LicenseActiveMethod ActiveMethod { get; set; }
        public string LicenseFile { get; set; }
        public string LicenseStatus { get; set; }
    }

}
