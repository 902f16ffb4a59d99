/*
 * Product listing response: a sequence of ProductInfoDto items with TotalResult and CountResult
 * counts, and error fields that start as success and OK.
 */
using System.Collections.Generic;

namespace LicenseWebAPI.Controllers.Models
{
    class LicenseProductResult : IResult
    {

        public LicenseProductResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public long TotalResult { get; set; }
        public long CountResult { get; set; }

        public IEnumerable<LicenseWebAPI.Dto.ProductInfoDto> Products { get; set; }

    }

}
