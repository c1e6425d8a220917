/*
 * Plain holder for one matched pair of a main and a sub label: for each side, its area center,
 * minimal bounding rectangle and contour points, plus the move center offsets and two
 * point-to-point records; it has no behavior of its own.
 */
using System.Collections.Generic;
using System.Windows;

namespace Correction
{
    //subとmainのラベルのペア情報
    public class PairInfo
    {
        public LabelPair LabelPair { get; set; }
        public AreaCenter MainAreaCenter { get; set; }
        public AreaCenter SubAreaCenter { get; set; }
        public Rect MainMinRect { get; set; }
        public Rect SubMinRect { get; set; }
        public List<Point> MainContour { get; set; }
        public List<Point> SubContour { get; set; }
        public double MoveCenterX { get; set; }
        public double MoveCenterY { get; set; }
        public PointToPointInfo PointSubAndMain { get; set; }
        public PointToPointInfo PointMoveAndMain { get; set; }
    }
}
