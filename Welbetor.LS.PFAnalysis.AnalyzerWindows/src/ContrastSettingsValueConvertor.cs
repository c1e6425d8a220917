/*
 * Value converters for the contrast settings. Two of them show a fraction as a percentage string
 * with two decimals and parse it back. The third combines seven flags into an enabled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    [ValueConversion(typeof(double), typeof(string))]
    public class ComplementDoubleToPercentage : IValueConverter
    {
        /// <summary>
        /// Shows the complement. For example, 0.12345 becomes 0.87655, then 87.655, then 8765.5,
        /// truncated to 8765, then 87.65, giving "87.65%". Truncation never rounds up, so 0.00001
        /// shows as "99.99%".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double percentage = (double)value;
            percentage = 1 - percentage;
            percentage *= 100;
            double truncatedPercentage = Math.Truncate(percentage * 100) / 100;
            return string.Format(culture, "{0:0.00}%", truncatedPercentage);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text before the first '%' is parsed. "87.65%" gives 0.8765, and the method returns
            // 0.1235. Text that does not parse leaves per at 0, so the result is 1.0.
            string percentage = value.ToString().Split('%')[0];
            double per = 0;
            double perD = 0;
            if (double.TryParse(percentage, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, culture, out perD))
            {
                per = perD / 100;
            }

            return (1.0 - per);
        }
    }

    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleToPercentage : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, 0.5 gives "50.00%", and 0.123456 gives 12.3456 truncated to "12.34%".
            double truncatedPercentage = Math.Truncate((double)value * 100 * 100) / 100;
            return string.Format(culture, "{0:0.00}%", truncatedPercentage);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string percentage = value.ToString().Split('%')[0];
            double per = 0;
            double perD = 0;
            if (double.TryParse(percentage, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, culture, out perD))
            {
                per = perD / 100;
            }

            // Text that does not parse returns 0.
            return per;
        }
    }

    public class LightControlEnableDisableConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects seven values. Indices 0 to 2 are the from, to and is-alternate flags, 3 is the
        /// alternate flag, 4 and 5 are the two pulse modes and 6 is the alexa mode.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var returnValue = false;
            if (values == null || values.Count() != 7 ||
                values.Where((v, i) => i != 3).Any(v => v == null || !bool.TryParse(v.ToString(), out bool parsed)))
            {
                return returnValue;
            }

            // Entries other than the alternate flag that are null or not True/False, for example
            // DependencyProperty.UnsetValue during binding setup, gave false above.
            var pulse1Mode = bool.Parse(values[4].ToString());
            var pulse2Mode = bool.Parse(values[5].ToString());
            bool alexaMode = bool.Parse(values[6].ToString());

            // Either pulse mode being on disables the control, whatever the other flags are.
            if (new List<bool>() { pulse1Mode, pulse2Mode }.Any(x => x == true))
            {
                return false;
            }

            var from = bool.Parse(values[0].ToString());
            var to = bool.Parse(values[1].ToString());
            var isAlternate = bool.Parse(values[2].ToString());
            var alternate = false;
            // Index 3 is the only value allowed to be null or unparseable, and then it counts as
            // false.
            bool.TryParse(values[3]?.ToString(), out alternate);

            // Without alternate the control is enabled. With alternate, from and to together need
            // both is-alternate and alexa mode, to alone enables it, and to false disables it.
            if (alternate)
            {
                if (from && to)
                {
                    return isAlternate && alexaMode;
                }
                else if(to)
                {
                    return to;
                }
            }
            else
            {
                return true;
            }

            return returnValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[0];
        }
    }

}
