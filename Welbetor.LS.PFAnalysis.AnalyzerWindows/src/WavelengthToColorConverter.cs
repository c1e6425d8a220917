/*
 * Maps an integer wavelength to a brush whose colour comes from a shared wavelength-to-colour
 * helper. A missing or zero wavelength is shown as white.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using Welbetor.LS.PF.Utility;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    [ValueConversion(typeof(int), typeof(Color))]
    public class WavelengthToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing to int? accepts null or a boxed int. A value of any other boxed type throws
            // here.
            var wl = (int?)value;
            if (wl == null || wl == 0) return Brushes.White;

            return new SolidColorBrush(WaveLengthToColor.GetColorFromWavelength(wl.Value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back yields 0 whatever brush is passed in.
            return 0;
        }
    }
}
