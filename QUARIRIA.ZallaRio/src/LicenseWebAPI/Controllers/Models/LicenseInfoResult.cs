/*
 * License view model and its response envelope. LicenseInfoModel flattens a license into channel
 * count, activation date, expiry text, product, status, error message, request and activation
 * codes and license type. LicenseInfoResult wraps one such model with error fields that start as
 * success and OK.
 */
using System;

namespace LicenseWebAPI.Controllers.Models
{
    public class LicenseInfoModel
    {
        public string LicenseKey { get; set; }
        public int Channels { get; set; }
        public DateTime? ActivatedDate { get; set; }
        public string ExpireDate { get; set; }
        public LicenseFileProduct Product { get; set; }
        public string LicenseStatus { get; set; }
        public string ErrorMessage { get; set; }
        public string RequestCode { get; set; }
        public string ActivationCode { get; set; }
        public string LicenseType { get; set; }

    }

    class LicenseInfoResult : IResult
    {

        public LicenseInfoResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public LicenseInfoModel LicenseInfo { get; set; }

    }

}
