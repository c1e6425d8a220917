/*
 * View model for a gate that splits the plot into four sections around a movable center. Each
 * section is tied to at most one gate parameter and outlined by its own list of four points.
 * CenterX, CenterY and the four Cross values are set from outside, and SetPoint then combines them
 * with the plot size into Points1 to Points4, replacing the earlier collections so change
 * notifications fire. Each section's stroke is read from Strokes at the index its parameter holds
 * in Sources, so those two collections must line up entry by entry. UpdateProperty re-raises the
 * computed strokes after their inputs change.
 */
using System.Linq;
using System.Windows.Media;
using System.Windows;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.DBManager.DAO;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.InfragisticsView
{
    public class QuadtreeWithHingeGateShapeViewModel : GateShapeViewModelBase
    {
        private double centerX;
        public double CenterX
        {
            get { return centerX; }
            set
            {
                centerX = value;
                RaisePropertyChanged(() => CenterX);
            }
        }
        private double centerY;
        public double CenterY
        {
            get { return centerY; }
            set
            {
                centerY = value;
                RaisePropertyChanged(() => CenterY);
            }
        }
        /// <summary>
        /// X position on the top edge (Y = 0) where sections 1 and 2 meet, as SetPoint uses it;
        /// CrossXAxisBottom is the same on the bottom edge, between sections 3 and 4.
        /// </summary>
        private double crossXAxisTop;

        public double CrossXAxisTop
        {
            get { return crossXAxisTop; }
            set
            {
                crossXAxisTop = value;
                RaisePropertyChanged(() => CrossXAxisTop);
            }
        }
        private double crossXAxisBottom;

        public double CrossXAxisBottom
        {
            get { return crossXAxisBottom; }
            set
            {
                crossXAxisBottom = value;
                RaisePropertyChanged(() => CrossXAxisBottom);
            }
        }
        /// <summary>
        /// Y position on the left edge (X = 0) between sections 2 and 3; CrossYAxisRight is the Y
        /// on the right edge, between sections 4 and 1.
        /// </summary>
        private double crossYAxisLeft;

        public double CrossYAxisLeft
        {
            get { return crossYAxisLeft; }
            set
            {
                crossYAxisLeft = value;
                RaisePropertyChanged(() => CrossYAxisLeft);
            }
        }
        private double crossYAxisRight;

        public double CrossYAxisRight
        {
            get { return crossYAxisRight; }
            set
            {
                crossYAxisRight = value;
                RaisePropertyChanged(() => CrossYAxisRight);
            }
        }

        /// <summary>
        /// Only SetPoint fills this, so it stays null until SetPoint has run once.
        /// </summary>
        private PointCollection points1;

        public PointCollection Points1
        {
            get { return points1; }
            set
            {
                points1 = value;
                RaisePropertyChanged(() => Points1);
            }
        }

        private PointCollection points2;

        public PointCollection Points2
        {
            get { return points2; }
            set
            {
                points2 = value;
                RaisePropertyChanged(() => Points2);
            }
        }

        private PointCollection points3;

        public PointCollection Points3
        {
            get { return points3; }
            set
            {
                points3 = value;
                RaisePropertyChanged(() => Points3);
            }
        }

        private PointCollection points4;

        public PointCollection Points4
        {
            get { return points4; }
            set
            {
                points4 = value;
                RaisePropertyChanged(() => Points4);
            }
        }

        /// <summary>
        /// Every entry of Sources is cast to QuadtreeWithHingeParameter, so an entry of another
        /// type throws InvalidCastException. Two entries with the same section make SingleOrDefault
        /// throw, and none gives null.
        /// </summary>
        public IGateParameter SourceS1
        {
            get { return Sources.SingleOrDefault(item => ((QuadtreeWithHingeParameter)item).Section == SectionType.S1); }
        }

        public IGateParameter SourceS2
        {
            get { return Sources.SingleOrDefault(item => ((QuadtreeWithHingeParameter)item).Section == SectionType.S2); }
        }

        public IGateParameter SourceS3
        {
            get { return Sources.SingleOrDefault(item => ((QuadtreeWithHingeParameter)item).Section == SectionType.S3); }
        }

        public IGateParameter SourceS4
        {
            get { return Sources.SingleOrDefault(item => ((QuadtreeWithHingeParameter)item).Section == SectionType.S4); }
        }


        /// <summary>
        /// Null when no parameter covers section 1; otherwise the brush at the same index in
        /// Strokes, so if SourceS1 sits at index 2 of Sources, Strokes[2] is returned.
        /// </summary>
        public Brush Stroke1
        {
            get
            {
                if (SourceS1 != null)
                {
                    return Strokes[Sources.IndexOf(SourceS1)];
                }
                return null;
            }
        }

        public Brush Stroke2
        {
            get
            {
                if (SourceS2 != null)
                {
                    return Strokes[Sources.IndexOf(SourceS2)];
                }
                return null;
            }
        }

        public Brush Stroke3
        {
            get
            {
                if (SourceS3 != null)
                {
                    return Strokes[Sources.IndexOf(SourceS3)];
                }
                return null;
            }
        }

        public Brush Stroke4
        {
            get
            {
                if (SourceS4 != null)
                {
                    return Strokes[Sources.IndexOf(SourceS4)];
                }
                return null;
            }
        }

        /// <summary>
        /// Fixes the analysis type for this gate kind at construction.
        /// </summary>
        public QuadtreeWithHingeGateShapeViewModel()
        {
            GateAnalysisType = GateAnalysisType.QuadtreeWithHinge;
        }

        /// <summary>
        /// True when every entry of Sources is null, and also when Sources is empty, since All
        /// returns true for no items.
        /// </summary>
        public bool CanRemove()
        {
            return Sources.All(item => item == null);
        }

        /// <summary>
        /// Stroke1 to Stroke4 are computed and have no setters, so after Sources or Strokes change
        /// this override raises their notifications for bindings to re-read.
        /// </summary>
        public override void UpdateProperty()
        {
            RaisePropertyChanged(() => Stroke1);
            RaisePropertyChanged(() => Stroke2);
            RaisePropertyChanged(() => Stroke3);
            RaisePropertyChanged(() => Stroke4);
            RaisePropertyChanged("Point1");
            RaisePropertyChanged("Point2");
            RaisePropertyChanged("Point3");
            RaisePropertyChanged("Point4");
        }

        /// <summary>
        /// Builds four point lists. Each starts at the center, runs to a crossing point on one
        /// edge, then a plot corner, then a crossing point on the next edge. Neighbouring lists
        /// share the center and one crossing point, so their outlines meet along common edges.
        /// Example: width 200, height 100, center (100,50), CrossXAxisTop 120 and CrossYAxisRight
        /// 60 give Points1 = (100,50), (200,60), (200,0), (120,0), the section at corner (200,0).
        /// </summary>
        public void SetPoint(double actualWidth, double actualHeight)
        {
            var p1 = new PointCollection();
            var p2 = new PointCollection();
            var p3 = new PointCollection();
            var p4 = new PointCollection();
            // The center goes first into every list, so all four sections share it as a vertex.
            p1.Add(new Point() { X = CenterX, Y = CenterY });
            p2.Add(new Point() { X = CenterX, Y = CenterY });
            p3.Add(new Point() { X = CenterX, Y = CenterY });
            p4.Add(new Point() { X = CenterX, Y = CenterY });
            p1.Add(new Point() { X = actualWidth, Y = CrossYAxisRight });
            p1.Add(new Point() { X = actualWidth, Y = 0 });
            p1.Add(new Point() { X = CrossXAxisTop, Y = 0 });
            p2.Add(new Point() { X = CrossXAxisTop, Y = 0 });
            p2.Add(new Point() { X = 0, Y = 0 });
            p2.Add(new Point() { X = 0, Y = CrossYAxisLeft });
            p3.Add(new Point() { X = 0, Y = CrossYAxisLeft });
            p3.Add(new Point() { X = 0, Y = actualHeight });
            p3.Add(new Point() { X = CrossXAxisBottom, Y = actualHeight });
            p4.Add(new Point() { X = CrossXAxisBottom, Y = actualHeight });
            p4.Add(new Point() { X = actualWidth, Y = actualHeight });
            p4.Add(new Point() { X = actualWidth, Y = CrossYAxisRight });
            // New collections are assigned rather than edited in place, so each setter raises a
            // notification and bound shapes redraw.
            Points1 = p1;
            Points2 = p2;
            Points3 = p3;
            Points4 = p4;
        }

    }
}
