using System;

namespace QUARIRIA.ZallaRio.Utility
{
    public static class Utility
    {
        /// <summary>
        /// UTC milliseconds since 1970 as a UTC DateTime (WaveVMSApi's conversion).
        /// </summary>
        public static DateTime UtcMsToDateTime(double utcMs)
        {
            return WaveVMSApi.Utility.UtcMsToUtcDateTime((long)utcMs);
        }
    }
}
