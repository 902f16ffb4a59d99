/*
 * Declares an error code and message result contract, and a combinable flags enum of license
 * activation methods.
 */
namespace LicenseWebAPI.Controllers.Models
{
    public interface IResult
    {
        int Error { get; set; }

        string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Values are distinct bits so methods combine, e.g. Internet | QRCode = 5; NotActivated (0)
    /// means no bit set.
    /// </summary>
    [System.Flags]
    public enum LicenseActiveMethod
    {
        NotActivated = 0,
        Internet = 1,
        Manual = 2,
        QRCode = 4,
        File = 8
    }
}
