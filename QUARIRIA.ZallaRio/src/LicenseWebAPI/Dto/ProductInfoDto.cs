namespace LicenseWebAPI.Dto
{
    /// <summary>
    /// The license type is nested as a whole object rather than an id, and since it is a reference
    /// it may be null.
    /// </summary>
    class ProductInfoDto
    {
        /// <summary>
        /// 제품명
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 제품명1
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 설명
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 제품코드
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        /// 라이센스유형
        /// </summary>
        public LicenseTypeDto LicenseType { get; set; }
    }
}
