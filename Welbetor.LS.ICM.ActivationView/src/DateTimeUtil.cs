using System;

namespace Welbetor.LS.ICM.ActivationView
{
    /// <summary>
    /// DateTimeに関するユーティリティ
    /// </summary>
    public static class DateTimeUtil
    {
        /// <summary>
        /// 日数の原点(2016/01/01)
        /// </summary>
        private static readonly DateTime origin = new DateTime(2016, 01, 01, 0, 0, 0, DateTimeKind.Local);

        /// <summary>
        /// 原点からの日数をDateTimeにする
        /// </summary>
        public static DateTime ConvertFromDay(ushort day)
        {
            // Day 0 is the origin itself; the largest ushort, 65535, lands roughly 179 years after
            // it.
            return origin + TimeSpan.FromDays(day);
        }

        /// <summary>
        /// DateTimeを原点からの日数にする
        /// </summary>
        public static ushort ConvertToDay(DateTime dt)
        {
            if (dt < origin)
            {
                throw new ArgumentException(string.Format("Date time of the argument[{0}] is older than origin.", dt));
            }
            // The fractional part is truncated: 2016/01/02 18:00 gives 1.
            return (ushort)(dt - origin).TotalDays;
        }
    }
}
