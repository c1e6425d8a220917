/*
 * Plain rectangle holder with a top-left point, a height and a width, all settable.
 */
using System.Windows;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class ScreenRect
    {
        #region Auto-Implemented Properties (3)

        public Point TopLeftPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }

        #endregion Auto-Implemented Properties
    }
}
