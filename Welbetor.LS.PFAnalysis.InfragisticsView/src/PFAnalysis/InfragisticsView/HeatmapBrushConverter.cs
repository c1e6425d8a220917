/*
 * Turns a heat-map colour setting into a horizontal LinearGradientBrush. The minimum colour sits
 * on the left and the maximum on the right, with the middle colour at the centre only in
 * three-colour mode. A new brush is built on each call, and converting back is refused.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class HeatmapBrushConverter : IValueConverter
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
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value == null)
            {
                return null;
            }

            // Any non-null value must be a HeatmapBrushViewModel; another type makes this cast
            // throw InvalidCastException.
            ChartSettingViewModelBase.HeatmapBrushViewModel model = (ChartSettingViewModelBase.HeatmapBrushViewModel)value;

            LinearGradientBrush brosh = new LinearGradientBrush();
            // Start and end points are relative to the painted area, so y stays at its middle and
            // the colour changes only along x, from the left edge (0) to the right edge (1).
            brosh.StartPoint = new Point(0, 0.5);
            brosh.EndPoint = new Point(1, 0.5);

            GradientStop gStopS = new GradientStop();
            gStopS.Offset = 0;
            gStopS.Color = model.HeatMapMinColor;

            GradientStop gStopM = new GradientStop();
            gStopM.Offset = 0.5;
            gStopM.Color = model.HeatMapMiddleColor;

            GradientStop gStopL = new GradientStop();
            gStopL.Offset = 1;
            gStopL.Color = model.HeatMapMaxColor;

            brosh.GradientStops = new GradientStopCollection();
            brosh.GradientStops.Add(gStopS);
            // Without three-colour mode only offsets 0 and 1 remain, so the centre shows an even
            // blend of the min and max colours and HeatMapMiddleColor is not used.
            if(model.ThreeColorMode)
            { 
            brosh.GradientStops.Add(gStopM);
            }
            brosh.GradientStops.Add(gStopL);

            return brosh;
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
