using System;

namespace LicenseWebAPI.Dto
{
    /// <summary>
    /// Both dates are nullable, so any reader must handle a key with no activation or expiry date
    /// recorded.
    /// </summary>
    class LicenseInfo
    {
        /// <summary>
        /// 라이센스 번호
        /// </summary>
        public string LicenseKey { get; set; }

        /// <summary>
        /// 라이센스 최초 활성화 일자
        /// </summary>
        public DateTime? ActivatedDate { get; set; }

        /// <summary>
        /// 라이센스 만료 일자
        /// </summary>
        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// 라이센스 체험판 유/무
        /// </summary>
        public int LicenseStatus { get; set; }

        /// <summary>
        /// 라이센스 인증 실패 시 실패 메세지
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
