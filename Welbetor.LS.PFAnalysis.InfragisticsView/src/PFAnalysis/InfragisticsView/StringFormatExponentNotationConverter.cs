using System;
using System.Windows;
using System.Windows.Data;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    /// <summary>
    /// 指数表を小数表に変更
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class StringFormatExponentNotationConverter : IValueConverter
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
            // One mantissa decimal and a minimal exponent, for example 1234.5 gives "1.2e3" and
            // 0.00012 gives "1.2e-4". The decimal separator follows the current culture.
            // Convert.ChangeType throws for values not convertible to double.
            return ((double)System.Convert.ChangeType(value, typeof(double))).ToString("0.0e0");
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

    /// <summary>
    /// 指数表記→仮数部
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class StringFormatExponentNotationConverter1 : IValueConverter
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
            // For example, 1234.5 gives "1.2e3", and the part before 'e' is "1.2".
            string result = ((double)System.Convert.ChangeType(value, typeof(double))).ToString("0.0e0");
            int num = result.IndexOf('e');
            // Everything from 'e' on is removed, leaving the mantissa.
            return num < 0 ? result : result.Remove(num);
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

    /// <summary>
    /// 指数表記→指数部
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class StringFormatExponentNotationConverter2 : IValueConverter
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
            // For example, 0.00012 gives "1.2e-4", so the returned exponent is "-4".
            string result = ((double)System.Convert.ChangeType(value, typeof(double))).ToString("0.0e0");
            int num = result.IndexOf('e');
            // Everything up to and including 'e' is removed, so a negative sign stays with the
            // exponent.
            return result.Remove(0, num + 1);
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
            // The exponent text is one-way only, and binding back throws.
            throw new InvalidOperationException("EnumToStringConverterは双方のコンバートに対応していません。");
        }
        #endregion
    }
}
