/*
 * Holds shared date format strings and computes the current Unix time in whole seconds.
 */
using System;

namespace Alsaren.miviVel.Common.Client.Helpers
{
    public class DateTimeHelper
    {
        /// <summary>
        /// 日期格式-年月日 形如2020-07-08
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd";
        /// <summary>
        /// 日期格式-年月日 形如2020-07-08 09:30
        /// </summary>
        public const string DateHourMinuteFormat = "yyyy-MM-dd HH:mm";
        /// <summary>
        /// 日期格式-年月日 形如2020-07-08 09:30:10
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 获取unix时间戳(unix时间戳以秒为单位)
        /// </summary>
        public static long GetUnixTimeStamp()
        {
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            // Subtracting 719162 days of ticks moves the origin from 0001-01-01 to 1970-01-01.
            // Integer division then drops any fraction, so a moment 1.9 seconds after the epoch
            // gives 1.
            long ret = (now.Ticks - TimeSpan.TicksPerDay * 719162) / TimeSpan.TicksPerSecond;
            return ret;
        }
    }
}
