/*
 * Multi-binding converter that returns true unless one of the first two values parses as true. A
 * third value that is true together with the first overrides this, and too few or unparsable
 * inputs also give true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Welbetor.LS.PF.ControlLibrary
{
    public class ConfigEnabler : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() < 2) return true;

            bool val0 = false;
            bool val1 = false;
            // A null binding value converts to an empty string and does not parse.
            if (!bool.TryParse(System.Convert.ToString(values[0]), out val0) || !bool.TryParse(System.Convert.ToString(values[1]), out val1)) return true;

            if (values.Count() == 3)
            {
                bool val2 = false;
                bool.TryParse(System.Convert.ToString(values[2]), out val2);

                // For example, (true, true, true) gives true, although the first two alone would
                // give false.
                if (val2 & val0) return val2;
            }

            // True only when both are false: (false, false) gives true, (true, false) gives false.
            return !new List<bool>() { val0, val1 }.Any(x => x);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
