namespace LicenseWebAPI.Dto
{
    /// <summary>
    /// Id is a byte, so license type ids must fit in 0–255.
    /// </summary>
    class LicenseTypeDto
    {
        /// <summary>
        /// 라이센스 유형 ID
        /// </summary>
        public byte Id { get; set; }
        /// <summary>
        /// 라이센스 유형 Value
        /// </summary>
        public string Name { get; set; }
    }
}
