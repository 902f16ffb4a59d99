/*
 * Partner identity on a license file, a code and a name.
 */
namespace LicenseWebAPI.Controllers.Models
{
    public class LicenseFilePartner
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

}
