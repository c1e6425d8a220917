/*
 * Selects the events of a parent population that lie inside a gate on one or two measurement axes,
 * and returns their IDs as long[] arrays. The geometric gates map parent IDs to positions in
 * list_id with GetIndex. When an axis is logarithmic, they pass both the data and the gate
 * parameters through GetLogScaleValue. Each gate then tests every mapped point against its shape
 * and trims a result array, sized for every parent, down to the hit count. The hinged quadrant
 * gates choose one of three private helpers by comparing the centre with an axis crossing.
 * LogicGate combines two ID arrays by intersection, union or difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.GateProcessor;
using Welbetor.LS.PFAnalysis.ImageProcessing;
namespace Welbetor.LS.PFAnalysis.GateProcessor {
    public partial class GateProcessor {
        /// <summary>
        /// Points in polygons are tested by this core object.
        /// </summary>
        GateProcessorCore core = new GateProcessorCore();
        /// <summary>
        /// Accepts any numeric array; values are converted to double before gating.
        /// </summary>
        public long[] GateLinear(long[] src_id, long[] list_id, Array list_x, decimal startX, decimal endX, bool isLogX) {
            // A double[] argument goes through unchanged. An int[] such as {1, 2} becomes {1.0,
            // 2.0}. The double[] overload below does all the gating, and isLogX has no default in
            // this overload, so callers must give it.
            double[] d_list_x = ConvertArrayToDouble(list_x);
            return GateLinear(src_id, list_id, d_list_x, startX, endX, isLogX);
        }
        /// <summary>
        /// src_id is the parent population, and list_id gives the ID at each data position. The
        /// result holds only IDs from the parent set that fall inside the gate.
        /// </summary>
        public long[] GateLinear(long[] src_id, long[] list_id, double[] list_x, decimal startX, decimal endX, bool isLogX = false) {
            // With an empty src_id, GetIndex would return an empty index anyway. An empty list_id
            // with a non-empty src_id would make GetIndex read past the end, so both cases return
            // an empty array here first.
            if (src_id.Length == 0) return new long[0];
            if (list_id.Length == 0) return new long[0];

            // GetIndex maps each parent ID to its position in list_id. It needs src_id in the same
            // order as list_id and drawn from it.
            long[] index = GetIndex(src_id, list_id);
            // On a log axis, values at or below zero become NaN and are then skipped by the IsNaN
            // checks, so such events never pass a log gate.
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);

            // The bounds use the same scale as the data. For example, with isLogX set, startX 10
            // and endX 1000 become 1 and 3, so a value of 100 (log 2) passes. A bound of 0 or less
            // becomes NaN; every comparison with it is then false, and the gate returns nothing.
            double d_startX = GetLogScaleValue(startX, isLogX);
            double d_endX = GetLogScaleValue(endX, isLogX);

            // The result is allocated for the case where every parent passes. n counts the hits
            // and is the length kept by the resize below.
            long[] result = new long[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                // index[i] is a position in list_id. It is used both for this value lookup and for
                // the ID copied below, so list_x must line up with list_id element for element.
                double d_x = d_list_x[index[i]];
                // Unlike the int version, the lower bound is exclusive here: a value equal to
                // startX is rejected.
                if (!double.IsNaN(d_x) && d_startX < d_x && d_x <= d_endX) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            // Hits appear in the order of index, which is src_id order and therefore also list_id
            // order.
            return result;
        }
        /// <summary>
        /// Between them, the four simple quadrant gates place every non-NaN point in exactly one
        /// quadrant. S1 takes x right of the centre with y at or above it, plus the centre itself.
        /// S2 takes x at or left of the centre with y above it. S3 takes x left of the centre with
        /// y at or below it. S4 takes x at or right of the centre with y below it.
        /// </summary>
        public long[] GateQuadtreeS1TopRight(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false) {

            // 0 Values Shortcut
            if (src_id.Length == 0) return new long[0];
            if (list_id.Length == 0) return new long[0];

            // Positions come from the forward-scan GetIndex, so these quadrant gates need src_id
            // in list_id order.
            long[] index = GetIndex(src_id, list_id);
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            // A centre of 0 or less on a log axis becomes NaN. The strict comparisons and the
            // equality test then all fail, so no point passes.
            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);


            long[] result = new long[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {

                double d_x = d_list_x[index[i]];
                double d_y = d_list_y[index[i]];

                bool x_nan = double.IsNaN(d_x);
                bool y_nan = double.IsNaN(d_y);


                if (!x_nan && !y_nan) {
                    // The exact-centre clause matches the int version, so the centre point belongs
                    // only to the top-right quadrant. The comparison is done after the log
                    // transform.
                    if ((d_centerX < d_x && d_centerY <= d_y) ||
                        (d_centerX == d_x && d_centerY == d_y)) {
                        result[n] = list_id[index[i]];
                        n++;
                    }
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Top-left quadrant. A point on the vertical centre line belongs here when it is above the
        /// centre; a point on the horizontal centre line does not.
        /// </summary>
        public long[] GateQuadtreeS2TopLeft(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new long[0];
            if (list_id.Length == 0) return new long[0];

            long[] index = GetIndex(src_id, list_id);
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);

            long[] result = new long[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                double d_x = d_list_x[index[i]];
                double d_y = d_list_y[index[i]];

                bool x_nan = double.IsNaN(d_x);
                bool y_nan = double.IsNaN(d_y);

                // For example, with the centre at (5, 5), the point (5, 6) passes and (4, 5) does
                // not; (4, 5) falls to S3 instead.
                if (!x_nan && !y_nan && d_x <= d_centerX && d_centerY < d_y) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Bottom-left quadrant. It takes points on the horizontal centre line that are left of the
        /// centre, but nothing on the vertical centre line.
        /// </summary>
        public long[] GateQuadtreeS3BottomLeft(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new long[0];
            if (list_id.Length == 0) return new long[0];

            long[] index = GetIndex(src_id, list_id);
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);

            long[] result = new long[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                double d_x = d_list_x[index[i]];
                double d_y = d_list_y[index[i]];

                bool x_nan = double.IsNaN(d_x);
                bool y_nan = double.IsNaN(d_y);

                // With the centre at (5, 5), (4, 5) passes and (5, 4) does not. (5, 4) belongs to
                // S4, because there an x equal to centerX counts as right of the centre.
                if (!x_nan && !y_nan && d_x < d_centerX && d_y <= d_centerY) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Bottom-right quadrant. It takes points on the vertical centre line that are below the
        /// centre, but nothing on the horizontal centre line.
        /// </summary>
        public long[] GateQuadtreeS4BottomRight(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new long[0];
            if (list_id.Length == 0) return new long[0];

            long[] index = GetIndex(src_id, list_id);
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);

            long[] result = new long[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                double d_x = d_list_x[index[i]];
                double d_y = d_list_y[index[i]];

                bool x_nan = double.IsNaN(d_x);
                bool y_nan = double.IsNaN(d_y);

                // With the centre at (5, 5), (5, 4) passes, while (6, 5) is rejected here and
                // taken by S1 instead.
                if (!x_nan && !y_nan && d_centerX <= d_x && d_y < d_centerY) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// The two coordinate arrays are converted independently, so list_x and list_y may hold
        /// different numeric element types. isLogX and isLogY must be given explicitly in this
        /// overload.
        /// </summary>
        public long[] GatePolygon(long[] src_id, long[] list_id, Array list_x, Array list_y, List<decimal> polyX, List<decimal> polyY, bool isLogX, bool isLogY) {
            double[] d_list_x = ConvertArrayToDouble(list_x);
            double[] d_list_y = ConvertArrayToDouble(list_y);
            return GatePolygon(src_id, list_id, d_list_x, d_list_y, polyX, polyY, isLogX, isLogY);
        }
        /// <summary>
        /// Returns the parents whose point lies inside the polygon given by the parallel vertex
        /// lists polyX and polyY, tested in the transformed axes when a log flag is set. Mismatched
        /// vertex counts, or any vertex that turns into NaN under the log transform, give an empty
        /// result rather than an exception.
        /// </summary>
        public long[] GatePolygon(long[] src_id, long[] list_id, double[] list_x, double[] list_y, List<decimal> polyX, List<decimal> polyY, bool isLogX = false, bool isLogY = false) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new long[0];
            if (list_id.Length == 0) return new long[0];
            // 矛盾データ
            if (polyX.Count != polyY.Count) return new long[0];

            // Polygon vertices get a copy of the first vertex appended, which closes the shape,
            // then the same log transform.
            long[] index = GetIndex(src_id, list_id);
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            // Each vertex list becomes an array one longer than the list. Two empty lists pass the
            // count check above but fail here, since GetLogScaleValueForPolygonData needs a first
            // vertex.
            double[] d_Poly_x = GetLogScaleValueForPolygonData(polyX, isLogX);
            double[] d_Poly_y = GetLogScaleValueForPolygonData(polyY, isLogY);

            // Poly_xに0が入っていたら、logスケールへの変換に失敗しているのでエラーを返す
            if (CheckPolygonData(d_Poly_x, d_Poly_y) == false) return new long[0];

            long[] result = new long[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                double d_x = d_list_x[index[i]];
                double d_y = d_list_y[index[i]];

                bool x_nan = double.IsNaN(d_x);
                bool y_nan = double.IsNaN(d_y);

                if (!x_nan && !y_nan) {
                    // Points and vertices are in the same transformed space here, and the vertex
                    // arrays already repeat the first vertex at the end.
                    if (InPolygon(d_x, d_y, d_Poly_x, d_Poly_y)) {
                        result[n] = list_id[index[i]];
                        n++;
                    }
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Hands the point and the closed vertex arrays to the shared core object unchanged; the
        /// inside test itself is done there.
        /// </summary>
        internal bool InPolygon(double fx, double fy, double[] poly_x, double[] poly_y) {
            return core.InPolygon(fx, fy, poly_x, poly_y);
        }

        /// <summary>
        /// Converts both Array arguments with ConvertArrayToDouble and gates with the double[]
        /// overload. The scale flags have no defaults here.
        /// </summary>
        public long[] GateRectangle(long[] src_id, long[] list_id, Array list_x, Array list_y, decimal startX, decimal startY, decimal endX, decimal endY, bool isLogX, bool isLogY) {
            double[] d_list_x = ConvertArrayToDouble(list_x);
            double[] d_list_y = ConvertArrayToDouble(list_y);
            return GateRectangle(src_id, list_id, d_list_x, d_list_y, startX, startY, endX, endY, isLogX, isLogY);
        }

        /// <summary>
        /// Axis-aligned rectangle whose four edges are all inclusive. startX must not exceed endX,
        /// nor startY exceed endY; otherwise no point can meet both comparisons and the result is
        /// empty.
        /// </summary>
        public long[] GateRectangle(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal startX, decimal startY, decimal endX, decimal endY, bool isLogX = false, bool isLogY = false) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new long[0];
            if (list_id.Length == 0) return new long[0];

            long[] index = GetIndex(src_id, list_id);
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            // Each bound is transformed with the flag of its own axis: the X bounds follow isLogX
            // and the Y bounds follow isLogY. A bound of 0 or less on a log axis becomes NaN and
            // empties the result.
            double d_startX = GetLogScaleValue(startX, isLogX);
            double d_startY = GetLogScaleValue(startY, isLogY);
            double d_endX = GetLogScaleValue(endX, isLogX);
            double d_endY = GetLogScaleValue(endY, isLogY);

            long[] result = new long[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                double d_x = d_list_x[index[i]];
                double d_y = d_list_y[index[i]];

                bool x_nan = double.IsNaN(d_x);
                bool y_nan = double.IsNaN(d_y);

                if (!x_nan && !y_nan) {
                    // Example: start (1, 1) and end (3, 3) accept (1, 3) and (3, 1) on the edges,
                    // but reject (0.5, 2).
                    if (
                        (d_startX <= d_x && d_x <= d_endX) && (d_startY <= d_y && d_y <= d_endY)

                        ) {
                        result[n] = list_id[index[i]];
                        n++;
                    }
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Converts the Array inputs to double[] and passes them on; the ellipse itself is built in
        /// the overload below.
        /// </summary>
        public long[] GateEllipse(long[] src_id, long[] list_id, Array list_x, Array list_y, decimal coefX, decimal coefY, decimal angle, decimal centerX, decimal centerY, bool isLogX, bool isLogY) {
            double[] d_list_x = ConvertArrayToDouble(list_x);
            double[] d_list_y = ConvertArrayToDouble(list_y);
            return GateEllipse(src_id, list_id, d_list_x, d_list_y, coefX, coefY, angle, centerX, centerY, isLogX, isLogY);
        }

        /// <summary>
        /// Treats coefX and coefY as the semi-axes along X and Y before rotation. A point is kept
        /// when the sum of its distances to the two foci is no more than the length of the major
        /// axis, which is the focal definition of a filled ellipse.
        /// </summary>
        public long[] GateEllipse(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal coefX, decimal coefY, decimal angle, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false) {

            // The length check comes before the empty checks, so mismatched arrays throw even when
            // src_id is empty.
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            // 0 Values Shortcut
            if (list_id.Length == 0) return new long[0];
            if (src_id.Length == 0) return new long[0];

            // Unlike the simpler gates above, the ellipse checks list_x and list_y against list_id
            // for length before doing anything else.
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            // The centre is log-scaled but coefX, coefY and the foci offsets are not. On a log
            // axis the radii are therefore in log units, added to the log-scaled centre.
            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);

            double m, j, l, k, x;
            // The longer semi-axis decides where the foci sit. With coefX 5 and coefY 3, tmp is 25
            // - 9 = 16, so the foci start at (4, 0) and (-4, 0). When coefY is the larger, they
            // sit on the Y axis instead. Equal coefficients give tmp 0 and put both foci at the
            // centre, which makes a circle.
            if (coefY <= coefX) {
                double tmp = (double)((coefX * coefX) - (coefY * coefY));
                if (tmp < 0) tmp = 0;
                m = Math.Sqrt(tmp);
                l = -Math.Sqrt(tmp);
                j = 0;
                k = 0;
                // x is the largest focal distance sum a point may have: twice the longer
                // semi-axis, so 10 in the example above.
                x = (double)(2.0M * coefX);
            } else {
                double tmp = (double)((coefY * coefY) - (coefX * coefX));
                if (tmp < 0) tmp = 0;
                m = 0;
                l = 0;
                j = Math.Sqrt(tmp);
                k = -Math.Sqrt(tmp);
                x = (double)(2.0M * coefY);
            }
            // angle goes straight to Math.Cos and Math.Sin, so it is in radians. It rotates the
            // foci counterclockwise about the origin before they are moved to the centre.
            double cosangle = Math.Cos((double)angle);
            double sinangle = Math.Sin((double)angle);

            // (p, q) and (r, s) are the two foci after rotation. With the example foci and an
            // angle of 0, they stay at (4, 0) and (-4, 0).
            double p = (m * cosangle) - (j * sinangle);
            double q = (m * sinangle) + (j * cosangle);
            double r = (l * cosangle) - (k * sinangle);
            double s = (l * sinangle) + (k * cosangle);

            // With a centre of (10, 20) and an angle of 0, the example foci become (14, 20) and
            // (6, 20).
            p = p + d_centerX;
            q = q + d_centerY;
            r = r + d_centerX;
            s = s + d_centerY;

            // The index lookup is done after the ellipse is set up, so malformed IDs only fail
            // once the geometry has been computed.
            long[] index = GetIndex(src_id, list_id);
            // index has one slot per parent, so result can hold every parent if all of them pass.
            long[] result = new long[index.Length];
            int n = 0;
            for (int i = 0; i < index.Length; i++) {
                long d = index[i];
                double d_x = d_list_x[d];
                double d_y = d_list_y[d];

                bool x_nan = double.IsNaN(d_x);
                bool y_nan = double.IsNaN(d_y);

                if (!x_nan && !y_nan) {
                    // distance1 and distance2 are squared distances to the two foci; the square
                    // roots are taken in the test below.
                    double distance1 = (p - d_x) * (p - d_x) + (q - d_y) * (q - d_y);
                    double distance2 = (r - d_x) * (r - d_x) + (s - d_y) * (s - d_y);
                    if (distance1 < 0) distance1 = 0;
                    if (distance2 < 0) distance2 = 0;


                    // Example with foci (4, 0) and (-4, 0) and x 10: the point (5, 0) has
                    // distances 1 and 9, summing to 10, and passes because the boundary is
                    // inclusive. The point (6, 0) sums to 12 and is rejected.
                    if ((Math.Sqrt(distance1) + Math.Sqrt(distance2)) <= x) {
                        result[n] = list_id[d];
                        n++;
                    }
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Gates the top-right region bounded by two rays from the centre. One ray runs to
        /// (XAxisMax, CrossYAxisRight) on the right edge, the other to (CrossXAxisTop, YAxisMax) on
        /// the top edge. Comparing centerX with CrossXAxisTop decides whether the top ray leans
        /// right, stands vertical or leans left, and each case has its own helper. Afterwards, a
        /// point exactly at the centre is added back.
        /// </summary>
        public long[] GateQuadtreeWithHingeS1TopRight(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new long[0];
            if (src_id.Length == 0) return new long[0];
            // Here the centre-on-axis check runs before the collapsed-crossing check, the reverse
            // of the int[]-only version. A gate matching both throws instead of returning empty.
            if (centerX == XAxisMax || centerY == YAxisMax) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            // The throw above stops XAxisMax - centerX, the divisor of the right ray, from being
            // zero. Equality here means a ray would end in the top-right corner, so the gate
            // returns an empty array without building any line.
            if (CrossXAxisTop == XAxisMax || YAxisMax == CrossYAxisRight) return new long[0];

            // The forward-scan GetIndex needs src_id to be an ordered subsequence of list_id. The
            // helpers receive positions, not IDs.
            long[] index = GetIndex(src_id, list_id);
            long[] result;
            // The branch compares raw decimals, while the helpers work in log space when isLog is
            // set. log10 preserves order for positive values, so both agree on the branch.
            if (centerX < CrossXAxisTop)
                result = GateQuadtreeWithHingeS1TopRightRight(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisRight,
                    CrossXAxisTop,
                    XAxisMax,
                    YAxisMax,
                    isLogX, isLogY);
            else if (centerX == CrossXAxisTop)
                result = GateQuadtreeWithHingeS1TopRightCenter(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisRight,
                    CrossXAxisTop,
                    XAxisMax,
                    YAxisMax,
                    isLogX, isLogY);
            else
                result = GateQuadtreeWithHingeS1TopRightLeft(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisRight,
                    CrossXAxisTop,
                    XAxisMax,
                    YAxisMax,
                    isLogX, isLogY);

            // The first parent whose coordinates equal the centre is spliced into the helper
            // result. This gives S1 the centre point, as the simple S1 quadrant has. The S2 to S4
            // hinge gates in this file have no such step.
            for (int n = 0; n < index.Length; n++) {
                long i = index[n];
                // The centre match uses the raw values, not the log-scaled ones; a value converted
                // from double must equal centerX exactly.
                if ((decimal)list_x[i] == centerX && (decimal)list_y[i] == centerY)
                {
                    long[] ResultWithCenter = new long[result.Length + 1];
                    int pos = 0;
                    // pos counts how many result entries come from positions before n, which is
                    // where the centre ID must go to keep list order. Example: positions 0 to 3, a
                    // helper result holding the IDs at positions 0 and 3, and the centre at
                    // position 2. Only position 0 matches, so pos is 1 and the new array holds the
                    // IDs at 0, 2 and 3.
                    for (int k = 0; k < n; k++) {
                        if (pos < result.Length && result[pos] == list_id[index[k]]) pos++;
                    }
                    Array.Copy(result, ResultWithCenter, pos);
                    ResultWithCenter[pos] = list_id[i];
                    Array.Copy(result, pos, ResultWithCenter, pos + 1, result.Length - pos);
                    return ResultWithCenter;
                }
            }

            return result;
        }

        /// <summary>
        /// Top-left hinge. The rays run from the centre to (CrossXAxisTop, YAxisMax) on the top
        /// edge and to (XAxisMin, CrossYAxisLeft) on the left edge. Both are handled as x in terms
        /// of y, and comparing centerY with CrossYAxisLeft picks the helper. No centre point is
        /// added.
        /// </summary>
        public long[] GateQuadtreeWithHingeS2TopLeft(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new long[0];
            if (src_id.Length == 0) return new long[0];
            if (centerX == XAxisMin || centerY == YAxisMax) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            // YAxisMax - centerY divides the top-ray coefficients in every helper, which the
            // centre check above keeps from being zero. Either crossing placed in the top-left
            // corner returns an empty result.
            if (CrossXAxisTop == XAxisMin || YAxisMax == CrossYAxisLeft) return new long[0];

            long[] index = GetIndex(src_id, list_id);
            long[] result;
            // If centerY is below CrossYAxisLeft, the left ray climbs toward the left edge (High).
            // If they are equal, the ray is horizontal and is handled without its slope (Center).
            // If centerY is above, the ray falls (Low).
            if (centerY < CrossYAxisLeft)
                result = GateQuadtreeWithHingeS2TopLeftHigh(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisLeft,
                    CrossXAxisTop,
                    XAxisMin,
                    YAxisMax,
                    isLogX, isLogY);
            else if (centerY == CrossYAxisLeft)
                result = GateQuadtreeWithHingeS2TopLeftCenter(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisLeft,
                    CrossXAxisTop,
                    XAxisMin,
                    YAxisMax,
                    isLogX, isLogY);
            else
                result = GateQuadtreeWithHingeS2TopLeftLow(
                index,
                list_id,
                list_x,
                list_y,
                centerX,
                centerY,
                CrossYAxisLeft,
                CrossXAxisTop,
                XAxisMin,
                YAxisMax,
                isLogX, isLogY);

            return result;
        }

        /// <summary>
        /// Bottom-left hinge. The rays run from the centre to (XAxisMin, CrossYAxisLeft) and to
        /// (CrossXAxisBottom, YAxisMin), both as y in terms of x. XAxisMin - centerX is the divisor
        /// of the left ray, and the centre check keeps it from being zero.
        /// </summary>
        public long[] GateQuadtreeWithHingeS3BottomLeft(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new long[0];
            if (src_id.Length == 0) return new long[0];
            if (centerX == XAxisMin || centerY == YAxisMin) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            if (CrossXAxisBottom == XAxisMin || YAxisMin == CrossYAxisLeft) return new long[0];

            long[] index = GetIndex(src_id, list_id);
            long[] result;
            // If centerX is left of CrossXAxisBottom, the bottom ray runs down and to the right.
            // If they are equal, the ray is vertical, so the Center helper leaves it out along
            // with its zero divisor. If centerX is right of it, the ray runs down and to the left.
            if (centerX < CrossXAxisBottom)
                result = GateQuadtreeWithHingeS3BottomLeftRight(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisLeft,
                    CrossXAxisBottom,
                    XAxisMin,
                    YAxisMin,
                    isLogX, isLogY);
            else if (centerX == CrossXAxisBottom)
                result = GateQuadtreeWithHingeS3BottomLefttCenter(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisLeft,
                    CrossXAxisBottom,
                    XAxisMin,
                    YAxisMin,
                    isLogX, isLogY);
            else
                result = GateQuadtreeWithHingeS3BottomLeftLeft(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisLeft,
                    CrossXAxisBottom,
                    XAxisMin,
                    YAxisMin,
                    isLogX, isLogY);

            return result;
        }
        /// <summary>
        /// Bottom-right hinge. The rays run from the centre to (CrossXAxisBottom, YAxisMin) and to
        /// (XAxisMax, CrossYAxisRight), both as x in terms of y. YAxisMin - centerY divides the
        /// bottom ray, and the centre check keeps it from being zero.
        /// </summary>
        public long[] GateQuadtreeWithHingeS4BottomRight(long[] src_id, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new long[0];
            if (src_id.Length == 0) return new long[0];
            if (centerX == XAxisMax || centerY == YAxisMin) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            if (CrossXAxisBottom == XAxisMax || YAxisMin == CrossYAxisRight) return new long[0];

            long[] index = GetIndex(src_id, list_id);
            long[] result;
            // An equal Y means a horizontal right ray, whose x-in-terms-of-y form would divide by
            // zero, so the Center helper leaves it out.
            if (centerY < CrossYAxisRight)
                result = GateQuadtreeWithHingeS4BottomRightHigh(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisRight,
                    CrossXAxisBottom,
                    XAxisMax,
                    YAxisMin,
                    isLogX, isLogY);
            else if (centerY == CrossYAxisRight)
                result = GateQuadtreeWithHingeS4BottomRightCenter(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisRight,
                    CrossXAxisBottom,
                    XAxisMax,
                    YAxisMin,
                    isLogX, isLogY);
            else
                result = GateQuadtreeWithHingeS4BottomRightLow(
                    index,
                    list_id,
                    list_x,
                    list_y,
                    centerX,
                    centerY,
                    CrossYAxisRight,
                    CrossXAxisBottom,
                    XAxisMax,
                    YAxisMin,
                    isLogX, isLogY);

            return result;
        }
        /// <summary>
        /// Combines two ID arrays with a set operation. A formula other than And, Or or Sub throws
        /// ArgumentException, but only when at least one input is non-empty, because two empty
        /// inputs return first.
        /// </summary>
        public long[] LogicGate(logicalFormulaEnum logicalFormula, long[] src1, long[] src2) {
            if (src1.Length == 0 && src2.Length == 0) {
                return new long[0];
            }

            long[] result;

            if (logicalFormula == logicalFormulaEnum.And) {
                result = LogicGateAnd(logicalFormula, src1, src2);
            } else if (logicalFormula == logicalFormulaEnum.Or) {
                result = LogicGateOr(logicalFormula, src1, src2);
            } else if (logicalFormula == logicalFormulaEnum.Sub) {
                result = LogicGateSub(logicalFormula, src1, src2);
            } else {
                throw new ArgumentException("Invalid Parameter", "logicalFormula");
            }

            return result;
        }


        /// <summary>
        /// Intersection through a HashSet, so duplicates collapse. Example: {3, 1, 2} And {2, 3, 5}
        /// gives {2, 3}, sorted ascending.
        /// </summary>
        private long[] LogicGateAnd(logicalFormulaEnum logicalFormula, long[] src1, long[] src2) {
            if (src1.Length == 0 || src2.Length == 0) {
                return new long[0];
            }

            HashSet<long> set = new HashSet<long>(src1);
            // IntersectWith keeps only the IDs also present in src2, however many times they
            // appear there.
            set.IntersectWith(src2);

            return (from mm in set orderby mm select mm).ToArray<long>();
        }

        /// <summary>
        /// When exactly one side is empty, the other is cloned as it is, keeping its order and
        /// duplicates. Otherwise the union is deduplicated and sorted, so {3, 1} Or {1, 4} gives
        /// {1, 3, 4}.
        /// </summary>
        private long[] LogicGateOr(logicalFormulaEnum logicalFormula, long[] src1, long[] src2) {
            if (src1.Length == 0 && src2.Length != 0) {
                return src2.Clone() as long[];
            }
            if (src1.Length != 0 && src2.Length == 0) {
                return src1.Clone() as long[];
            }

            HashSet<long> set = new HashSet<long>(src1);
            set.UnionWith(src2);

            return (from mm in set orderby mm select mm).ToArray<long>();
        }

        /// <summary>
        /// Removes the IDs of src2 from src1. A non-empty src1 with an empty src2 is cloned
        /// unsorted; otherwise the difference is sorted, so {5, 1, 3} Sub {3} gives {1, 5}.
        /// </summary>
        private long[] LogicGateSub(logicalFormulaEnum logicalFormula, long[] src1, long[] src2) {
            if (src1.Length != 0 && src2.Length == 0) {
                return src1.Clone() as long[];
            }
            if (src1.Length == 0 && src2.Length != 0) {
                return new long[0];
            }

            HashSet<long> set = new HashSet<long>(src1);
            set.ExceptWith(src2);

            return (from mm in set orderby mm select mm).ToArray<long>();
        }
        /// <summary>
        /// Each element passed to Convert.ChangeType must be convertible to double, for example an
        /// int, float or decimal; an element that is not causes an exception. GetValue(i) reads the
        /// array as one-dimensional.
        /// </summary>
        public double[] ConvertArrayToDouble(Array array) {
            double[] result;
            // A double[] is returned as the same instance, not a copy; any other element type is
            // converted one element at a time with Convert.ChangeType.
            if (array.GetType() == typeof(double[])) {
                result = (double[])((object)array);
            } else {
                result = new double[array.Length];
                for (int i = 0; i < array.Length; i++) {
                    result[i] = (double)Convert.ChangeType(array.GetValue(i), typeof(double));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns, for each parent ID in turn, its position in list_id. Example: list_id {10, 20,
        /// 30, 40} with src_id {20, 40} gives {1, 3}. The scan stops as soon as the last parent is
        /// found, so it reads nothing beyond that position.
        /// </summary>
        private long[] GetIndex(long[] src_id, long[] list_id) {
            long[] index = new long[src_id.Length];
            int n = 0;

            // A single forward scan: src_id must be an ordered subsequence of list_id. An ID
            // missing from list_id, or out of order, runs i past the end and throws
            // IndexOutOfRangeException.
            for (int i = 0; n < src_id.Length; i++) {
                if (src_id[n] == list_id[i]) {
                    index[n] = i;
                    n++;
                }
            }

            return index;
        }

        /// <summary>
        /// Looks up each ID's position through a dictionary, so src_id may come in any order; the
        /// result keeps src_id order.
        /// </summary>
        private long[] GetIndex2(long[] src_id, long[] list_id) {
            // convert to dictionary beforehand
            Dictionary<long, long> map = new Dictionary<long, long>();
            // A duplicate ID keeps the last position, and a parent ID that is not present throws
            // KeyNotFoundException.
            for (int i = 0; i < list_id.Length; ++i) {
                map[list_id[i]] = i;
            }

            long[] index = new long[src_id.Length];

            for (int i = 0; i < src_id.Length; ++i) {
                index[i] = map[src_id[i]];
            }

            return index;
        }

        /// <summary>
        /// A nested scan whose cost is the length of list_id times the length of src_id; it stops
        /// after the first matching parent for each list entry. If list_id holds more matching
        /// entries than src_id has elements, the write to index throws IndexOutOfRangeException.
        /// </summary>
        private long[] GetIndex3(long[] src_id, long[] list_id) {

            long n = 0;

            long[] index = new long[src_id.Length];

            // Walks list_id in order and records each position whose ID is in src_id, so the
            // output follows list_id order. Slots for unmatched parent IDs stay 0 and point to
            // position 0.
            for (int i = 0; i < list_id.Length; i++) {
                for (int j = 0; j < src_id.Length; j++) {
                    if (list_id[i] == src_id[j]) {
                        index[n] = i;
                        n++;
                        break;
                    }
                }
            }


            return index;
        }

        /// <summary>
        /// The log path writes into a new array, leaving the input untouched. Example: {100, 0, -1,
        /// 0.1} becomes {2, NaN, NaN, -1}.
        /// </summary>
        internal double[] GetLogScaleValue(double[] list, bool isLog) {
            double[] result;

            if (isLog) {
                result = new double[list.Length];
                for (long i = 0; i < list.Length; i++) {
                    // Log10 is undefined at zero or below, so NaN marks the value as unplottable
                    // instead of throwing.
                    if (list[i] <= 0) {
                        result[i] = double.NaN;
                    } else {
                        // Math.Log with base 10 matches the scalar overload below, so data and
                        // gate parameters land on the same scale.
                        result[i] = Math.Log(list[i], 10);
                    }
                }
            } else {
                // With log off, the input array is returned itself, not copied.
                result = list;
            }
            return result;
        }

        /// <summary>
        /// Without the flag, the decimal is only cast to double. Every decimal value fits in the
        /// double range, though the cast may round.
        /// </summary>
        internal double GetLogScaleValue(decimal data, bool isLog) {
            double result = (double)data;
            if (isLog) {
                // For example, 100 maps to 2 and 0.01 maps to -2; a value of 0 or less becomes
                // NaN.
                if (data <= 0) {
                    result = double.NaN;
                } else {
                    result = Math.Log((double)data, 10);
                }
            }
            return result;
        }

        /// <summary>
        /// Example: {1, 10, 100} becomes {1, 10, 100, 1}, and with isLog set, {0, 1, 2, 0}. The
        /// closing vertex is added before the log pass, so after the transform it still equals the
        /// first vertex.
        /// </summary>
        internal double[] GetLogScaleValueForPolygonData(List<decimal> list, bool isLog) {
            // One extra slot holds the closing vertex. An empty list makes First() throw
            // InvalidOperationException.
            double[] dpolyX = new double[list.Count + 1];
            long i = 0;
            foreach (decimal val in list) {
                dpolyX[i] = (double)val;
                i++;
            }
            //polygonを閉じるために始点を登録する
            dpolyX[i] = (double)list.First();


            // With isLog off, GetLogScaleValue returns dpolyX itself.
            dpolyX = GetLogScaleValue(dpolyX, isLog);

            return dpolyX;
        }

        /// <summary>
        /// Returns false at the first NaN in either array, checking x and then y at each position.
        /// Arrays with no NaN, or an empty Poly_x, return true.
        /// </summary>
        internal bool CheckPolygonData(double[] Poly_x, double[] Poly_y) {
            bool ok = true;

            // Poly_y must be at least as long as Poly_x; both come from lists whose counts were
            // checked equal.
            for (int i = 0; i < Poly_x.Length; i++) {
                ok = !double.IsNaN(Poly_x[i]);
                if (!ok) {
                    return false;
                }
                ok = !double.IsNaN(Poly_y[i]);
                if (!ok) {
                    return false;
                }
            }

            return ok;
        }
        /// <summary>
        /// The case where the top ray leans right (centerX &lt; CrossXAxisTop). It keeps points
        /// right of the centre that lie on or above the right ray and strictly below the top ray.
        /// Both rays are written as y = slope times x plus intercept.
        /// </summary>
        private long[] GateQuadtreeWithHingeS1TopRightRight(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            // Every helper transforms all of list_x and list_y, not only the parent positions, and
            // then reads them through index.
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisRight = GetLogScaleValue(CrossYAxisRight, isLogY);
            double d_CrossXAxisTop = GetLogScaleValue(CrossXAxisTop, isLogX);
            double d_XAxisMax = GetLogScaleValue(XAxisMax, isLogX);
            double d_YAxisMax = GetLogScaleValue(YAxisMax, isLogY);

            // Line through the centre and (XAxisMax, CrossYAxisRight), computed in log space when
            // an axis is log-scaled.
            double a = d_XAxisMax - d_centerX;
            // b and c describe the right ray: at x = XAxisMax it gives CrossYAxisRight, and at x =
            // centerX it gives centerY. Example: centre (0, 0), XAxisMax 10 and CrossYAxisRight 2
            // give b 0.2 and c 0.
            double b = (d_CrossYAxisRight - d_centerY) / a;
            double c = (d_XAxisMax * d_centerY - d_centerX * d_CrossYAxisRight) / a;
            // d and e describe the top ray through the centre and (CrossXAxisTop, YAxisMax). With
            // CrossXAxisTop 5 and YAxisMax 10 in the same example, d is 2 and e is 0.
            double d = (d_YAxisMax - d_centerY) / (d_CrossXAxisTop - d_centerX);
            double e = (d_CrossXAxisTop * d_centerY - d_centerX * d_YAxisMax) / (d_CrossXAxisTop - d_centerX);

            long[] result = new long[index.Length];
            int n = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                // The line values are computed even for NaN points; NaN only propagates into r and
                // l, and the IsNaN check rejects the point.
                double r = b * x + c;
                double l = d * x + e;
                // With the example lines, (4, 3) passes because 0.8 ≤ 3 < 8. The point (4, 9)
                // fails at the top ray and (4, 0.5) at the right ray.
                if (!x_nan && !y_nan && d_centerX < x && (r <= y) && (y < l)) {
                    result[n] = list_id[ac];
                    n++;
                }
            }

            Array.Resize(ref result, n);
            return result;
        }

        /// <summary>
        /// The case where the top ray is vertical (centerX == CrossXAxisTop). It has no finite
        /// slope, so only the right ray is built, and the test that x is right of the centre takes
        /// the place of the top ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS1TopRightCenter(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisRight = GetLogScaleValue(CrossYAxisRight, isLogY);
            double d_CrossXAxisTop = GetLogScaleValue(CrossXAxisTop, isLogX);
            double d_XAxisMax = GetLogScaleValue(XAxisMax, isLogX);
            double d_YAxisMax = GetLogScaleValue(YAxisMax, isLogY);

            double div = d_XAxisMax - d_centerX;
            // k and l are the slope and intercept of the right ray, the same values as b and c in
            // the other two S1 helpers.
            double k = (d_CrossYAxisRight - d_centerY) / (d_XAxisMax - d_centerX);
            double l = (d_XAxisMax * d_centerY - d_centerX * d_CrossYAxisRight) / (d_XAxisMax - d_centerX);

            long[] result = new long[index.Length];
            int n = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * x + l;

                // Example with centre (0, 0) and the right ray ending at (10, 2): (4, 1) passes
                // because the ray is at 0.8 there, and (0, 5) fails because x must be right of the
                // centre.
                if (!x_nan && !y_nan && d_centerX < x && (t <= y)) {
                    result[n] = list_id[ac];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }

        /// <summary>
        /// The case where the top ray leans left (centerX &gt; CrossXAxisTop). Right of the centre,
        /// the region is everything on or above the right ray. At or left of the centre, it is
        /// everything strictly above the leaning top ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS1TopRightLeft(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisRight = GetLogScaleValue(CrossYAxisRight, isLogY);
            double d_CrossXAxisTop = GetLogScaleValue(CrossXAxisTop, isLogX);
            double d_XAxisMax = GetLogScaleValue(XAxisMax, isLogX);
            double d_YAxisMax = GetLogScaleValue(YAxisMax, isLogY);

            double a = (d_XAxisMax - d_centerX);
            double b = (d_CrossYAxisRight - d_centerY) / a;
            double c = (d_XAxisMax * d_centerY - d_centerX * d_CrossYAxisRight) / a;
            double d = (d_YAxisMax - d_centerY) / (d_CrossXAxisTop - d_centerX);
            double e = (d_CrossXAxisTop * d_centerY - d_centerX * d_YAxisMax) / (d_CrossXAxisTop - d_centerX);

            long[] result = new long[index.Length];
            int n = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double r = b * x + c;
                double l = d * x + e;
                if (!x_nan && !y_nan) {
                    // Example: centre (5, 0) with the top ray to (0, 10) gives d -2 and e 10. At x
                    // 3 the top ray is at 4, so (3, 5) passes and (3, 3) does not.
                    if (d_centerX < x && (r <= y)) {
                        result[n] = list_id[ac];
                        n++;
                    } else if (x <= d_centerX && (l < y)) {
                        result[n] = list_id[ac];
                        n++;
                    }
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }

        /// <summary>
        /// The case where the left ray climbs toward the left edge (centerY &lt; CrossYAxisLeft).
        /// Both rays are written as x = slope times y plus intercept. A point above the centre
        /// passes when it lies between the left ray and the top ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS2TopLeftHigh(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisLeft = GetLogScaleValue(CrossYAxisLeft, isLogY);
            double d_CrossXAxisTop = GetLogScaleValue(CrossXAxisTop, isLogX);
            double d_XAxisMin = GetLogScaleValue(XAxisMin, isLogX);
            double d_YAxisMax = GetLogScaleValue(YAxisMax, isLogY);

            double div = d_YAxisMax - d_centerY;
            // k and l describe the top ray: at y = YAxisMax it gives CrossXAxisTop, and at y =
            // centerY it gives centerX. Example: centre (5, 5), YAxisMax 10 and CrossXAxisTop 3
            // give k -0.4 and l 7.
            double k = (d_CrossXAxisTop - d_centerX) / div;
            double l = (d_YAxisMax * d_centerX - d_centerY * d_CrossXAxisTop) / div;
            // m and n describe the left ray to (XAxisMin, CrossYAxisLeft). With XAxisMin 0 and
            // CrossYAxisLeft 8 in the same example, m is -5/3 and n is 40/3, so at y 8 the ray is
            // at x 0.
            double m = (d_XAxisMin - d_centerX) / (d_CrossYAxisLeft - d_centerY);
            double n = (d_CrossYAxisLeft * d_centerX - d_centerY * d_XAxisMin) / (d_CrossYAxisLeft - d_centerY);

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                // t and o are the x positions of the top and left rays at the point's height. With
                // the example lines at y 6 they are 4.6 and 3.33, so (4, 6) passes and (5, 6) lies
                // right of the top ray.
                double t = k * y + l;
                double o = m * y + n;

                // Above the centre, between the left line and the upper line, in the transformed
                // axes.
                if (!x_nan && !y_nan && d_centerY < y && ((x <= t) && (o < x))) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the left ray is horizontal (centerY == CrossYAxisLeft). Its
        /// x-in-terms-of-y form would divide by zero, so only the top ray is built, and the test
        /// that y is above the centre takes the place of the left ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS2TopLeftCenter(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_YAxisMax = GetLogScaleValue(YAxisMax, isLogY);
            double d_CrossXAxisTop = GetLogScaleValue(CrossXAxisTop, isLogX);

            double div = d_YAxisMax - d_centerY;
            double k = (d_CrossXAxisTop - d_centerX) / div;
            double l = (d_YAxisMax * d_centerX - d_centerY * d_CrossXAxisTop) / div;
            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * y + l;

                if (!x_nan && !y_nan && d_centerY < y && (x <= t)) {
                    result[r] = list_id[ac];
                    r++;
                }

            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }



        /// <summary>
        /// The case where the left ray falls toward the left edge (centerY &gt; CrossYAxisLeft).
        /// Above the centre, a point passes when it is on or left of the top ray. At or below the
        /// centre, it passes when it is strictly left of the left ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS2TopLeftLow(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisLeft = GetLogScaleValue(CrossYAxisLeft, isLogY);
            double d_CrossXAxisTop = GetLogScaleValue(CrossXAxisTop, isLogX);
            double d_XAxisMin = GetLogScaleValue(XAxisMin, isLogX);
            double d_YAxisMax = GetLogScaleValue(YAxisMax, isLogY);

            double div = d_YAxisMax - d_centerY;
            double k = (d_CrossXAxisTop - d_centerX) / div;
            double l = (d_YAxisMax * d_centerX - d_centerY * d_CrossXAxisTop) / div;
            // div is reused as the left ray's divisor once k and l are computed.
            div = d_CrossYAxisLeft - d_centerY;
            double m = (d_XAxisMin - d_centerX) / div;
            double n = (d_CrossYAxisLeft * d_centerX - d_centerY * d_XAxisMin) / div;

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {

                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                // Both x limits are computed for every point, and the branch on y decides which
                // one applies.
                double t = k * y + l;

                double o = m * y + n;
                //t = k * y + l => x = t
                if (!x_nan && !y_nan) {
                    if (d_centerY < y && ((x <= t))) {
                        result[r] = list_id[ac];
                        r++;
                    }
                    //o = m * y + n => x = o
                    else if ((y <= d_centerY) && ((x < o))) {
                        result[r] = list_id[ac];
                        r++;
                    }
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }





        /// <summary>
        /// The case where the bottom ray runs down and to the right (centerX &lt;
        /// CrossXAxisBottom). Both rays are y in terms of x. Left of the centre, a point passes on
        /// or below the left ray; from the centre rightwards, strictly below the bottom ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS3BottomLeftRight(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisLeft = GetLogScaleValue(CrossYAxisLeft, isLogY);
            double d_CrossXAxisBottom = GetLogScaleValue(CrossXAxisBottom, isLogX);
            double d_XAxisMin = GetLogScaleValue(XAxisMin, isLogX);
            double d_YAxisMin = GetLogScaleValue(YAxisMin, isLogY);

            // Example: centre (5, 5) with XAxisMin 0 and CrossYAxisLeft 2 gives k 0.6 and l 2.
            // With CrossXAxisBottom 8 and YAxisMin 0, m is -5/3 and n is 40/3, so the bottom ray
            // reaches y 0 at x 8.
            double k = (d_CrossYAxisLeft - d_centerY) / (d_XAxisMin - d_centerX);
            double l = (d_XAxisMin * d_centerY - d_centerX * d_CrossYAxisLeft) / (d_XAxisMin - d_centerX);
            double m = (d_YAxisMin - d_centerY) / (d_CrossXAxisBottom - d_centerX);
            double n = (d_CrossXAxisBottom * d_centerY - d_centerX * d_YAxisMin) / (d_CrossXAxisBottom - d_centerX);

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * x + l;
                double o = m * x + n;

                if (!x_nan && !y_nan) {
                    // With those lines, (2, 3) passes because the left ray is at 3.2 there. The
                    // point (6, 3) passes because the bottom ray is at 3.33 at x 6.
                    if ((x < d_centerX && (y <= t))) {
                        result[r] = list_id[ac];
                        r++;
                    } else if (d_centerX <= x && (y < o)) {
                        result[r] = list_id[ac];
                        r++;
                    }
                }
            }

            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the bottom ray is vertical (centerX == CrossXAxisBottom). Only the left
        /// ray is built, and the test that x is left of the centre takes the place of the bottom
        /// ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS3BottomLefttCenter(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisLeft = GetLogScaleValue(CrossYAxisLeft, isLogY);
            double d_XAxisMin = GetLogScaleValue(XAxisMin, isLogX);

            double k = (d_CrossYAxisLeft - d_centerY) / (d_XAxisMin - d_centerX);
            double l = (d_XAxisMin * d_centerY - d_centerX * d_CrossYAxisLeft) / (d_XAxisMin - d_centerX);

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * x + l;

                if (!x_nan && !y_nan && x < d_centerX && (y <= t)) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the bottom ray runs down and to the left (centerX &gt; CrossXAxisBottom).
        /// Only points left of the centre qualify: on or below the left ray and strictly above the
        /// bottom ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS3BottomLeftLeft(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisLeft = GetLogScaleValue(CrossYAxisLeft, isLogY);
            double d_CrossXAxisBottom = GetLogScaleValue(CrossXAxisBottom, isLogX);
            double d_XAxisMin = GetLogScaleValue(XAxisMin, isLogX);
            double d_YAxisMin = GetLogScaleValue(YAxisMin, isLogY);

            double k = (d_CrossYAxisLeft - d_centerY) / (d_XAxisMin - d_centerX);
            double l = (d_XAxisMin * d_centerY - d_centerX * d_CrossYAxisLeft) / (d_XAxisMin - d_centerX);
            double m = (d_YAxisMin - d_centerY) / (d_CrossXAxisBottom - d_centerX);
            double n = (d_CrossXAxisBottom * d_centerY - d_centerX * d_YAxisMin) / (d_CrossXAxisBottom - d_centerX);

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * x + l;
                double o = m * x + n;

                // Example: centre (5, 5), left ray to (0, 2) and bottom ray to (2, 0) give m 5/3
                // and n -10/3. At x 3 the rays are at 3.8 and 1.67, so (3, 3) passes and (3, 1) is
                // below the bottom ray.
                if (!x_nan && !y_nan && x < d_centerX && (y <= t) && (o < y)) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the right ray climbs toward the right edge (centerY &lt;
        /// CrossYAxisRight). Both rays are x in terms of y. Below the centre, a point passes on or
        /// right of the bottom ray; at or above the centre, strictly right of the right ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS4BottomRightHigh(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisRight = GetLogScaleValue(CrossYAxisRight, isLogY);
            double d_CrossXAxisBottom = GetLogScaleValue(CrossXAxisBottom, isLogX);
            double d_XAxisMax = GetLogScaleValue(XAxisMax, isLogX);
            double d_YAxisMin = GetLogScaleValue(YAxisMin, isLogY);

            // k and l describe the bottom ray, which reaches CrossXAxisBottom at y = YAxisMin. m
            // and n describe the right ray, which reaches XAxisMax at y = CrossYAxisRight.
            // Example: centre (5, 5) with the bottom ray to (7, 0) gives k -0.4 and l 7.
            double k = (d_CrossXAxisBottom - d_centerX) / (d_YAxisMin - d_centerY);
            double l = (d_YAxisMin * d_centerX - d_centerY * d_CrossXAxisBottom) / (d_YAxisMin - d_centerY);
            double m = (d_XAxisMax - d_centerX) / (d_CrossYAxisRight - d_centerY);
            double n = (d_CrossYAxisRight * d_centerX - d_centerY * d_XAxisMax) / (d_CrossYAxisRight - d_centerY);

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * y + l;
                double o = m * y + n;
                if (!x_nan && !y_nan) {
                    // With that bottom ray, at y 2 the ray sits at x 6.2, so (6.5, 2) passes and
                    // (6, 2) does not.
                    if ((y < d_centerY && (t <= x))) {
                        result[r] = list_id[ac];
                        r++;
                    } else if (d_centerY <= y && (o < x)) {
                        result[r] = list_id[ac];
                        r++;
                    }
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the right ray is horizontal (centerY == CrossYAxisRight). Only the bottom
        /// ray is built, and the test that y is below the centre takes the place of the right ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS4BottomRightCenter(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossXAxisBottom = GetLogScaleValue(CrossXAxisBottom, isLogX);
            double d_YAxisMin = GetLogScaleValue(YAxisMin, isLogY);

            double k = (d_CrossXAxisBottom - d_centerX) / (d_YAxisMin - d_centerY);
            double l = (d_YAxisMin * d_centerX - d_centerY * d_CrossXAxisBottom) / (d_YAxisMin - d_centerY);

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * y + l;
                if (!x_nan && !y_nan && y < d_centerY && (t <= x)) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }


        /// <summary>
        /// The case where the right ray falls toward the right edge (centerY &gt; CrossYAxisRight).
        /// Only points below the centre qualify: on or right of the bottom ray and strictly left of
        /// the right ray.
        /// </summary>
        private long[] GateQuadtreeWithHingeS4BottomRightLow(long[] index, long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false) {
            double[] d_list_x = GetLogScaleValue(list_x, isLogX);
            double[] d_list_y = GetLogScaleValue(list_y, isLogY);

            double d_centerX = GetLogScaleValue(centerX, isLogX);
            double d_centerY = GetLogScaleValue(centerY, isLogY);
            double d_CrossYAxisRight = GetLogScaleValue(CrossYAxisRight, isLogY);
            double d_CrossXAxisBottom = GetLogScaleValue(CrossXAxisBottom, isLogX);
            double d_XAxisMax = GetLogScaleValue(XAxisMax, isLogX);
            double d_YAxisMin = GetLogScaleValue(YAxisMin, isLogY);

            double k = (d_CrossXAxisBottom - d_centerX) / (d_YAxisMin - d_centerY);
            double l = (d_YAxisMin * d_centerX - d_centerY * d_CrossXAxisBottom) / (d_YAxisMin - d_centerY);
            double m = (d_XAxisMax - d_centerX) / (d_CrossYAxisRight - d_centerY);
            double n = (d_CrossYAxisRight * d_centerX - d_centerY * d_XAxisMax) / (d_CrossYAxisRight - d_centerY);

            long[] result = new long[index.Length];
            int r = 0;

            for (long i = 0; i < index.Length; i++) {
                long ac = index[i];

                double x = d_list_x[ac];
                double y = d_list_y[ac];

                bool x_nan = double.IsNaN(x);
                bool y_nan = double.IsNaN(y);

                double t = k * y + l;
                double o = m * y + n;
                // Example: centre (5, 5), bottom ray to (7, 0) and right ray to (10, 2). At y 3
                // the x limits are 5.8 and 8.33, so (7, 3) passes.
                if (!x_nan && !y_nan && y < d_centerY && (t <= x) && (x < o)) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }
    }
}
