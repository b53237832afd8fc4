/*
 * Current local time in whole milliseconds, used for timing steps.
 */
using System;

namespace PhotoSearch.util
{
    class ProfileUtil
    {
        public static long currentTimeMillis()
        {
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }
    }
}
