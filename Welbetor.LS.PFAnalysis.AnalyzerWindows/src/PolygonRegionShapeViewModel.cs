/*
 * View model for one polygon region shape. It tags itself as polygon analysis when constructed and
 * exposes a point collection that raises change notification whenever it is replaced.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
    public class PolygonRegionShapeViewModel : RegionShapeViewModelBase, ICloneable {
        private PointCollection points;

        public PolygonRegionShapeViewModel() {
            RegionAnalysisType = RegionAnalysisType.Polygon;
        }

        public PointCollection Points {
            get { return points; }
            set {
                points = value;
                RaisePropertyChanged("Points");
            }
        }

        /// <summary>
        /// Raises notification for Stroke and Points without assigning either, so bindings read
        /// their current values again.
        /// </summary>
        public override void UpdateProperty() {
            RaisePropertyChanged("Stroke");
            RaisePropertyChanged("Points");
        }

        /// <summary>
        /// The base clone keeps the runtime type and deep-copies only Sources, so the clone shares
        /// this instance's Points collection.
        /// </summary>
        public override object Clone() {
            return base.Clone() as PolygonRegionShapeViewModel;
        }
    }
}
