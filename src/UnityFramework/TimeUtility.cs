using System;
using System.Globalization;

namespace UnityFramework
{
    /// <summary>
    /// Time stamps are Unix-epoch seconds written as a decimal string; they read back as local
    /// time, so GetDateTime(GetTimeStamp(t)) has the same date as t.
    /// </summary>
    public static class TimeUtility
    {
        public static string GetTimeStamp(DateTime t)
        {
            // An unspecified kind is taken as local time, as DateTime.Now is.
            long seconds = new DateTimeOffset(t).ToUnixTimeSeconds();
            return seconds.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Text that is not a number gives default(DateTime).
        /// </summary>
        public static DateTime GetDateTime(string stamp)
        {
            long seconds;
            if (!long.TryParse(stamp, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
            {
                return default(DateTime);
            }
            try
            {
                return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
            }
            catch (ArgumentOutOfRangeException)
            {
                return default(DateTime);
            }
        }
    }
}
