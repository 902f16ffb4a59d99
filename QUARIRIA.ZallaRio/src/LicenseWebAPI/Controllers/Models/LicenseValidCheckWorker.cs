/*
 * Models for a check across licenses. LicenseCheckInfo describes one license's state.
 * LicenseCheckInfoResult returns a list of them with Expired, Activated and Other counts, a
 * creation time and a SystemTime value. LicenseEntireResource keeps the same three counts over
 * LicenseInfoModel items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Timers;
using LicenseClientCS.Local;

namespace LicenseWebAPI.Controllers.Models
{
    public class LicenseCheckInfo
    {

        public string LicenseKey { get; set; }
        public int Channels { get; set; }
        public DateTime? ActivatedDate { get; set; }
        public string ExpireDate { get; set; }
        public LicenseFileProduct Product { get; set; }

        public string LicenseStatus { get; set; }
        public string ErrorMessage { get; set; }
        public string LicenseType { get; set; }

    }

    internal class LicenseCheckInfoResult : IResult
    {
        public LicenseCheckInfoResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }
        public int Error { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime Created { get; set; }
        public int Expired { get; set; }
        public int Activated { get; set; }
        public int Other { get; set; }
        public List<LicenseCheckInfo> Licenses { get; set; }
        public DateTime SystemTime { get; set; }

    }

    internal class LicenseEntireResource
    {
        /// <summary>
        /// Starts with an empty list and zero counts, so a caller can add licenses and raise
        /// counters at once without null checks. Created is stamped in UTC here, so it records when
        /// this object was made rather than when any license was checked.
        /// </summary>
        public LicenseEntireResource()
        {
            Licenses = new List<LicenseInfoModel>();
            Created = DateTime.UtcNow;
            Expired = 0;
            Activated = 0;
            Other = 0;
        }

        public DateTime Created { get; set; }
        public int Expired { get; set; }
        public int Activated { get; set; }
        public int Other { get; set; }

        public List<LicenseInfoModel> Licenses { get; set; }

    } // class LicenseEntireResource
}
