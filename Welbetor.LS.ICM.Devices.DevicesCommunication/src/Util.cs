/*
 * Timing and time-format helpers. The counter methods return Stopwatch timestamps and their
 * frequency per second, and the static constructor prepares an adjusted copy of the current
 * culture's time format.
 */
namespace Welbetor.LS.ICM.Devices.DevicesCommunication
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class Util
    {
        private static DateTimeFormatInfo dateTimeFormatInfo;

        [DllImport("Kernel32", EntryPoint = "QueryPerformanceCounter", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool QueryPerformanceCounterNative(ref long lpPerformanceCount);

        [DllImport("Kernel32", EntryPoint = "QueryPerformanceFrequency", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool QueryPerformanceFrequencyNative(ref long lpFrequency);

        /// <summary>
        /// Initializes static members of the Util class.
        /// </summary>
        static Util()
        {
            // The culture's format object may be read-only, so a clone is edited instead. Any
            // single H or h in LongTimePattern is doubled so hours print with two digits: "h:mm:ss
            // tt" becomes "hh:mm:ss tt", while "HH:mm:ss" stays as is. A single h as the last
            // character is left single.
            dateTimeFormatInfo = (DateTimeFormatInfo)((DateTimeFormatInfo)CultureInfo.CurrentCulture.GetFormat(typeof(DateTimeFormatInfo))).Clone();
            var sb = new StringBuilder();
            var twelveHourIndicator = '\0';
            var patternText = dateTimeFormatInfo.LongTimePattern;
            for (var i = 0; i < patternText.Length; i++)
            {
                char c = patternText[i];
                if (twelveHourIndicator == '\0')
                {
                    if (c == 'H' || c == 'h')
                    {
                        twelveHourIndicator = c;
                    }

                    sb.Append(c);
                }
                else
                {
                    if (c != twelveHourIndicator)
                    {
                        sb.Append(twelveHourIndicator);
                    }

                    sb.Append(c);
                    twelveHourIndicator = '\0';
                }
            }

            dateTimeFormatInfo.LongTimePattern = sb.ToString();
        }

        public static long QueryPerformanceCounter()
        {
            // Stopwatch reads the same performance counter on Windows and also runs where Kernel32
            // is absent (Mono on Linux).
            return System.Diagnostics.Stopwatch.GetTimestamp();
        }

        /// <summary>
        /// Ticks per second for QueryPerformanceCounter values; elapsed seconds are (end - start) /
        /// frequency.
        /// </summary>
        public static long QueryPerformanceFrequency()
        {
            return System.Diagnostics.Stopwatch.Frequency;
        }
    }
}
