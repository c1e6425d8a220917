/*
 * View model for an axis-aligned rectangle gate, typed as Rectangle. SetPoint stores the four
 * bounds and rebuilds the corner polygon in place, announcing Points. Source and Stroke expose the
 * first parameter and the first brush.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class RectangleGateShapeViewModel : GateShapeViewModelBase
    {
        private PointCollection points = new PointCollection();

        public RectangleGateShapeViewModel()
        {
            GateAnalysisType = GateAnalysisType.Rectangle;
        }

        public IGateParameter Source
        {
            // Null when Sources is empty; otherwise the first entry, ignoring any others.
            get { return Sources == null || Sources.Count <= 0 ? null : Sources[0]; }
        }

        public Brush Stroke
        {
            get { return Strokes == null || Strokes.Count <= 0 ? null : Strokes[0]; }
        }

        public PointCollection Points
        {
            get { return points; }
            set
            {
                points = value;
                RaisePropertyChanged("Points");
            }
        }

        /// <summary>
        /// Arguments come as minX, maxX, minY, maxY, unlike the minX, minY, maxX, maxY order of
        /// SetGraphParameterMinMax.
        /// </summary>
        public void SetPoint(double minX, double maxX, double minY, double maxY)
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;

            // The same collection is refilled, clockwise from the min corner; SetPoint(1, 4, 2, 5)
            // yields (1,2), (4,2), (4,5), (1,5). The setter is never called, so Points is raised
            // explicitly.
            points.Clear();
            points.Add(new Point { X = minX, Y = minY });
            points.Add(new Point { X = maxX, Y = minY });
            points.Add(new Point { X = maxX, Y = maxY });
            points.Add(new Point { X = minX, Y = maxY });
            RaisePropertyChanged("Points");
        }

        /// <summary>
        /// MinX, MaxX, MinY and MaxY are plain auto-properties, so setting them raises no
        /// notification and does not update Points; only SetPoint keeps the bounds and corners in
        /// step.
        /// </summary>
        public double MinX { get; set; }

        public double MaxX { get; set; }

        public double MinY { get; set; }

        public double MaxY { get; set; }

        public override void UpdateProperty()
        {
            RaisePropertyChanged("Stroke");
            RaisePropertyChanged("Points");
        }   
    }
}
