/*
 * Colors a single heat-map cell from one number: the XMemberName entry of the first feature in the
 * first list of Data. HeatMapValue and GetHeatmapValue read that number as text or as a nullable
 * double, and both give an empty result when no value is there. HeatMapBrush clamps the number
 * into MinAxesX..MaxAxesX and blends between the min and max colors, or through an optional middle
 * color. HeatMapPow bends the blend curve.
 */
using System;
using System.Windows.Media;
using Welbetor.LS.PFAnalysis.DBManager;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class HeatMapViewModel : ChartAxiesViewModelBase
    {
        public string HeatMapValue
        {
            get
            {
                // An empty Data or an empty first list means there is no cell value; the second
                // test only runs once Data has at least one list.
                if (Data.Count == 0 || Data.Count > 0 && Data[0].Count == 0)
                {
                    return "";
                }
                if (Data[0][0].DataDic[XMemberName] == null)
                {
                    return "";
                }
                // Formats with XDecimalPlace digits after the point and group separators ("N2"
                // shows 1234.5 as 1,234.50).
                return ((double)Convert.ChangeType(Data[0][0].DataDic[XMemberName], typeof(double))).ToString("N" + XDecimalPlace);
            }
        }

        public double? GetHeatmapValue()
        {
            if (Data.Count == 0 || Data.Count > 0 && Data[0].Count == 0)
            {
                return null;
            }
            if (Data[0][0].DataDic[XMemberName] == null)
            {
                return null;
            }
            return (double)Convert.ChangeType(Data[0][0].DataDic[XMemberName], typeof(double));
        }

        Color heatMapMinColor;

        public Color HeatMapMinColor
        {
            get { return heatMapMinColor; }
            set { heatMapMinColor = value; }
        }
        Color? heatMapMiddleColor;

        public Color? HeatMapMiddleColor
        {
            get { return heatMapMiddleColor; }
            set { heatMapMiddleColor = value; }
        }

        Color heatMapMaxColor;

        public Color HeatMapMaxColor
        {
            get { return heatMapMaxColor; }
            set { heatMapMaxColor = value; }
        }

        /// <summary>
        /// Exponent used on the blend fraction: 1 blends evenly, and higher values keep colors near
        /// the low end longer.
        /// </summary>
        int heatMapPow = 1;

        public int HeatMapPow
        {
            get { return heatMapPow; }
            set { heatMapPow = value; }
        }

        public Brush HeatMapBrush
        {
            get
            {
                Color maxColor = this.heatMapMaxColor;
                Color minColor = this.heatMapMinColor;
                byte stepRMin = minColor.R;
                byte stepGMin = minColor.G;
                byte stepBMin = minColor.B;
                byte stepR = maxColor.R;
                byte stepG = maxColor.G;
                byte stepB = maxColor.B;

                // An empty value text means the cell has no data, so it is drawn transparent.
                if (this.HeatMapValue == "")
                {
                    return new SolidColorBrush(Colors.Transparent);
                }
                // A zero-width axis range would divide by zero below, so the min color is used.
                if (this.MaxAxesX - this.MinAxesX == 0)
                {
                    return new SolidColorBrush(minColor);
                }
                var x = ((double)Convert.ChangeType(Data[0][0].DataDic[XMemberName], typeof(double)));
                // The value is clamped into the axis range so the fraction stays between 0 and 1.
                if (x < this.MinAxesX)
                {
                    x = this.MinAxesX;
                }
                if (x > this.MaxAxesX)
                {
                    x = this.MaxAxesX;
                }
                //中間色がない場合
                if (this.HeatMapMiddleColor == null)
                {
                    // With min 0, max 100, x 25, red 0 at min and 200 at max: a power of 1 gives
                    // 0.25 and R 50, and a power of 2 gives 0.0625 and R 12.5, which the byte cast
                    // cuts to 12.
                    var base1 = Math.Pow((x - this.MinAxesX) / (this.MaxAxesX - this.MinAxesX), this.heatMapPow);
                    var R = stepRMin + base1 * (stepR - stepRMin);
                    var G = stepGMin + base1 * (stepG - stepGMin);
                    var B = stepBMin + base1 * (stepB - stepBMin);
                    return new SolidColorBrush(new Color()
                    {
                        R = (byte)R,
                        B = (byte)B,
                        G = (byte)G,
                        A = 255
                    });
                }
                else//中間色がある
                {
                    var middleC = heatMapMiddleColor.Value;
                    var stepRMid = middleC.R;
                    var stepGMid = middleC.G;
                    var stepBMid = middleC.B;
                    // The midpoint of the axis range, which gets the middle color; with min 0 and
                    // max 100 it is 50.
                    var halfValu = (this.MaxAxesX - this.MinAxesX) / 2 + this.MinAxesX;
                    if (x > halfValu)
                    {
                        // Above the midpoint the blend runs from the middle color at 50 to the max
                        // color at 100; x 75 gives 0.5.
                        var base1 = Math.Pow((x - halfValu) / (this.MaxAxesX - halfValu), this.heatMapPow);
                        var R = stepRMid + base1 * (stepR - stepRMid);
                        var G = stepGMid + base1 * (stepG - stepGMid);
                        var B = stepBMid + base1 * (stepB - stepBMid);
                        return new SolidColorBrush(new Color()
                        {
                            R = (byte)R,
                            B = (byte)B,
                            G = (byte)G,
                            A = 255
                        });
                    }
                    else
                    {
                        // At or below the midpoint the blend runs from the middle color toward the
                        // min color, measured from the midpoint outward; x 25 gives 0.5 and x 50
                        // gives exactly the middle color.
                        var base1 = Math.Pow((halfValu - x) / (halfValu - this.MinAxesX), this.heatMapPow);
                        var R = stepRMid + base1 * (stepRMin - stepRMid);
                        var G = stepGMid + base1 * (stepGMin - stepGMid);
                        var B = stepBMid + base1 * (stepBMin - stepBMid);
                        return new SolidColorBrush(new Color()
                        {
                            R = (byte)R,
                            B = (byte)B,
                            G = (byte)G,
                            A = 255
                        });
                    }
                }
            }
        }

        string validationInfo;

        public string ValidationInfo
        {
            get { return validationInfo; }
            set { validationInfo = value; }
        }
        public HeatMapViewModel()
        {
        }
        /// <summary>
        /// Ties the model to one table cell through the key and reads shared chart settings through
        /// settingBase.
        /// </summary>
        public HeatMapViewModel(CellChartKey key, ChartSettingViewModelBase settingBase)
        {
            CellChartKey = key;
            SettingBase = settingBase;
        }
    }
}
