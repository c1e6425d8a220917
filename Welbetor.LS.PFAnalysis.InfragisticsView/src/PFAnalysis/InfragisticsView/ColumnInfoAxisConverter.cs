/*
 * Builds an axis title from a bound ColumnInfo: its Caption, then its unit in square brackets with
 * every caret written as a double asterisk. Any other value gives an empty string, and converting
 * back is refused.
 */
using System;
using System.Windows.Data;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// ColumnInfoAxisConverter
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class ColumnInfoAxisConverter : IValueConverter
    {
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
            string type = "";

            ColumnInfo json = value as ColumnInfo;
            if(json != null)
            {
                // This trailing space plus the leading space of the unit part leave two spaces
                // before the bracket. With no unit, the title still ends in one space.
                type = json.Caption + " ";
                if(json.Unit != null)
                {
                    // Example: Caption "Area" and Unit "um^2" give "Area  [um**2]".
                    type += " ["+json.Unit.Replace("^","**")+"]";
                }
            }
            return type;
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
