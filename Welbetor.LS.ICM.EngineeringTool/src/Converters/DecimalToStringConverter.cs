/*
 * Formats decimal values as text with a configurable number of decimal places and parses edited
 * text back to a decimal. Anything that is not a decimal is shown as NAString.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.Converters
{
    [ValueConversion(typeof(decimal), typeof(string))]
    public class DecimalToStringConverter : IValueConverter
    {
        private string naString = "-.-";
        /// <summary>
        /// String shown when there is no value
        /// </summary>
        public string NAString
        {
            get { return naString; }
            set { naString = value; }
        }

        private int decimalPlace = 1;
        /// <summary> Number of decimal places </summary>
        public int DecimalPlace
        {
            get { return decimalPlace; }
            set { decimalPlace = value; }
        }
        public bool FixedDecimalPoint {get;set;}

        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-decimal input yields the placeholder, and this includes other numeric
            // types such as a boxed double.
            if (value == null || !(value is decimal))
            {
                return NAString;
            }
            decimal decValue = (decimal)value;
            // The '0' character keeps trailing zeros and '#' drops them. Example with DecimalPlace
            // 2 and the value 1.5: "0.00" gives "1.50" and "0.##" gives "1.5".
            char format = FixedDecimalPoint ? '0' : '#';
            string fromat = "0." + new string(format, DecimalPlace);
            return decValue.ToString(fromat);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string val = (string)value;
            decimal _num = default(decimal);
            // Text that cannot be parsed, the placeholder included, leaves _num at its default, so
            // the result is 0.
            decimal.TryParse(val, out _num);
            return _num;
        }

        #endregion
    }
}
