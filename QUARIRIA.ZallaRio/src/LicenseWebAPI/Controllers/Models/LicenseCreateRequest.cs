/*
 * Request body for license creation, naming only the product.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class LicenseCreateRequest
    {

        public string ProductName { get; set; }

    }

}
