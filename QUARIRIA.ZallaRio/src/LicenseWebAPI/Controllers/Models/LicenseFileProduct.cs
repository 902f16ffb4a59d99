/*
 * Product identity on a license file; ToString returns Title, so the product shows as its title
 * wherever it is turned into text.
 */
namespace LicenseWebAPI.Controllers.Models
{
    public class LicenseFileProduct
    {

        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public override string ToString()
        {
            return Title;
        }

    }

}
