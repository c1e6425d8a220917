/*
 * View model for a polygon gate, typed as Polygon, exposing the first stroke brush and a point
 * collection. UpdateProperty re-announces both after Strokes or the points change.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media;
using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class PolygonGateShapeViewModel : GateShapeViewModelBase
    {
        public PolygonGateShapeViewModel()
        {
            GateAnalysisType = GateAnalysisType.Polygon;
        }

        public Brush Stroke
        {
            get { return Strokes == null || Strokes.Count <= 0 ? null : Strokes[0]; }
        }

        /// <summary>
        /// Unlike the other shapes, the points field starts null until a collection is assigned.
        /// </summary>
        private PointCollection points;
        public PointCollection Points
        {
            get { return points; }
            set
            {
                points = value;
                RaisePropertyChanged("Points");
            }
        }

        public override void UpdateProperty()
        {
            RaisePropertyChanged("Stroke");
            RaisePropertyChanged("Points");
        }
    }
}
