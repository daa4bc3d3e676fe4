/*
 * Converts between DateTime and Unix seconds and formats UTC times in Japan time.
 */
using System;

namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public static class DateTimeUtils
    {
        public static long ToUnixTimeSec(this DateTime dt)
        {
            // Fractional seconds are truncated and dt.Kind is ignored, so a local time is measured
            // as if it were UTC.
            return (long)dt.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
        public static DateTime ToUTCDateTimeFromUnixTimeSec(this long unixTimeSec)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeSec);
        }
        public static string ToDateTimeStrJST(this DateTime dt)
        {
            // This is a Windows time zone id; ConvertTimeFromUtc throws when dt.Kind is Local.
            TimeZoneInfo jaTz = TimeZoneInfo.FindSystemTimeZoneById("Tokyo Standard Time");

            return TimeZoneInfo.ConvertTimeFromUtc(dt, jaTz).ToString("yyyy-MM-dd HH:mm:ss Japan (UTC+9)");
        }
    }

}
