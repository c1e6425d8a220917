/*
 * View model for a gate that spans a range on the X axis only, typed as Linear. It exposes the
 * first stroke brush, a point collection and notifying MinX, MaxX and RectangleWidth values;
 * UpdateProperty re-announces Stroke and Points after shared state changes.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class LinearXGateShapeViewModel : GateShapeViewModelBase
    {
        private double minX;
        private double maxX;
        private double rectangleWidth;
        /// <summary>
        /// Starts as an empty collection, not null, so bindings and in-place edits work before any
        /// assignment.
        /// </summary>
        private PointCollection points = new PointCollection();

        public LinearXGateShapeViewModel()
        {
            GateAnalysisType = GateAnalysisType.Linear;
        }

        public Brush Stroke
        {
            // Returns null when Strokes is null or empty; otherwise only the first brush is used,
            // even if Strokes holds more.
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

        public double MinX
        {
            get { return minX; }
            set
            {
                minX = value;
                RaisePropertyChanged("MinX");
            }
        }

        public double MaxX
        {
            get { return maxX; }
            set
            {
                maxX = value;
                RaisePropertyChanged("MaxX");
            }
        }

        public double RectangleWidth
        {
            get { return rectangleWidth; }
            set
            {
                rectangleWidth = value;
                RaisePropertyChanged("RectangleWidth");
            }
        }

        public override void UpdateProperty()
        {
            RaisePropertyChanged("Stroke");
            // Edits made directly to the point collection bypass the Points setter, so this
            // re-raise is how such edits get announced.
            RaisePropertyChanged("Points");
        }
    }
}
