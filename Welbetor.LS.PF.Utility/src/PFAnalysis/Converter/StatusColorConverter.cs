using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.Converter
{
    /// <summary>
    /// A flag to a brush: the parameter names the colour for true and for false, e.g. "Red|Transparent".
    /// Written for the build (no part holds it): what the analyzer's cell information view binds (IsSelected to a border).
    /// </summary>
    public class StatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var colors = (parameter as string ?? "").Split('|');
            var name = (value is bool && (bool)value) ? colors[0] : (colors.Length > 1 ? colors[1] : "Transparent");
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(name));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
