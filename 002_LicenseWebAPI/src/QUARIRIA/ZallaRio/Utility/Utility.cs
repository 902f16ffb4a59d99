using System;

namespace QUARIRIA.ZallaRio.Utility
{
    public static class Utility
    {
        /// <summary>
        /// UTC milliseconds since 1970 as a UTC DateTime.
        /// </summary>
        public static DateTime UtcMsToDateTime(double utcMs)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(utcMs);
        }
    }
}
