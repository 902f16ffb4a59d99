namespace LicenseWebAPI.Controllers.Models
{
    /// <summary>
    /// Result code of the licence models; Success is EmumLicenseError.Success.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,
    }
}
