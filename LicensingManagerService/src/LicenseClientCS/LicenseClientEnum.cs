/*
 * Defines the numeric codes for a license client's status, its license type, and how its expiry
 * period is counted.
 */
namespace LicenseClientCS
{
    internal enum LicenseClientStatus
    {
        NoInitialize,
        Initialized,
        Activated,
        Suspend,
        Revoked,
        Deleted,
        /// <summary>
        /// Expired is pinned to 9 rather than following Deleted (5), so the status values are not
        /// contiguous.
        /// </summary>
        Expired = 9,
    }

    internal enum LicenseClientType
    {
        Initial = 0,
        Demonstration = 1,
        Trial = 2,
        Academic = 5,
        Subscription = 11,
        AllAccessible = 30,
    }

    internal enum enumExpireType : byte
    {
        Day = 1,
        Month = 2,
        Year = 3,
        Daily = 4,
        Monthly = 5,
        Yearly = 6,
        Lifetime = 9
    }
}
