/*
 * Holds a point's X and Y values with a FitInfo string and an AvgDataDescription string that
 * starts empty rather than null.
 */
using System.Windows;
using Infragistics.Controls.Charts;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class FitPointData
    {
        private double x;
        private double y;
        private string fitInfo;
        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public string FitInfo { get { return fitInfo; } set { fitInfo = value; } }

        public string AvgDataDescription { get; set; } = "";
    }
}
