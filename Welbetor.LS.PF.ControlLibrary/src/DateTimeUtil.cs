using System;

namespace Welbetor.LS.PF.ControlLibrary
{
    /// <summary>
    /// DateTimeに関するユーティリティ
    /// </summary>
    public static class DateTimeUtil
    {
        /// <summary>
        /// 年の原点(2016/01/01)
        /// </summary>
        private static DateTime origin = new DateTime(2016, 01, 01, 0, 0, 0, DateTimeKind.Local);

        /// <summary>
        /// 原点からの日数の値をDate Time形式にします
        /// </summary>
        /// <param name="day">原点からの日数</param>
        /// <returns>Date Time形式</returns>
        public static DateTime ConvertFromDay(this ushort day)
        {
            return origin + TimeSpan.FromDays(day);
        }

        /// <summary>
        /// Date Time形式の値を原点からの日数の値にします
        /// </summary>
        /// <param name="dt">Date Time形式</param>
        /// <returns>原点からの日数</returns>
        public static ushort ConvertToDay(this DateTime dt)
        {
            if ((dt.Ticks - origin.Ticks) < 0)
            {
                throw new System.ArgumentException(string.Format("Date time of the argument[{0}] is older than origin.", dt));
            }

            return (ushort)(dt - origin).TotalDays;
        }
    }
}
