/*
 * Turns an ECellChartMode into Visibility by looking for the mode's letter in the parameter
 * string: S for Scatter, H for Histogram, P for Pie. For example, "SH" shows the element for
 * Scatter and Histogram and collapses it for Pie and for any other mode.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    [ValueConversion(typeof(ECellChartMode), typeof(Visibility))]
    public class CellChartModeVisiblityConverter : IValueConverter
    {
        public string selectItem;

        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            ECellChartMode mode = (ECellChartMode)value;
            // A null parameter throws when the mode is Scatter, Histogram or Pie.
            string s = parameter as string;

            if (mode == ECellChartMode.Scatter && s.Contains("S")) return Visibility.Visible;
            if (mode == ECellChartMode.Histogram && s.Contains("H")) return Visibility.Visible;
            if (mode == ECellChartMode.Pie && s.Contains("P")) return Visibility.Visible;

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Only one-way binding is supported; any conversion back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException(
                     "EnumToStringConverterは双方のコンバートに対応していません。");
        }
        #endregion
    }
}
