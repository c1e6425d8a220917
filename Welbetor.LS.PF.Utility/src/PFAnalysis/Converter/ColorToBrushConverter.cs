using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.Converter
{
    /// <summary>
    /// A colour to a brush of that colour.
    /// Written for the build (no part holds it): the analyzer's cell information view declares it as a resource.
    /// </summary>
    public class ColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Color ? new SolidColorBrush((Color)value) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SolidColorBrush ? (object)((SolidColorBrush)value).Color : null;
        }
    }
}
