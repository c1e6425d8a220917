/*
 * Turns a bound HistFeature into a category-axis label. The label is the value's RangeMin when
 * neither axis end equals its RangeMiddle, and an empty string otherwise; converting back is
 * refused.
 */
using System;
using System.Windows.Data;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    [ValueConversion(typeof(object), typeof(string))]
    public class CategoryXAxisConverter : IValueConverter
    {
        public string selectItem;

        #region IValueConverter メンバ
        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// 
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string type = value.GetType().Name;

            HistFeature histFeature = value as HistFeature;
            if(histFeature != null)
            {
                // Both tests must hold, so the label is left blank if either AxisMax or AxisMin
                // equals RangeMiddle. Example: AxisMin 0, RangeMiddle 5, AxisMax 10 gives
                // RangeMin, while AxisMin 0, RangeMiddle 0 gives "".
                if(histFeature.AxisMax != histFeature.RangeMiddle && histFeature.AxisMin != histFeature.RangeMiddle)
                {
                    return histFeature.RangeMin;
                }
            }

            // A non-null value that is not a HistFeature also ends here with an empty label.
            return "";
        }
        /// <summary>
        /// ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }
        #endregion
    }
}
