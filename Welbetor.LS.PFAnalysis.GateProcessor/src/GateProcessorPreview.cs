/*
 * Selects data points lying inside preview gates: a one-axis range, four fixed quadrants, a
 * polygon, a rectangle, a rotated ellipse, four hinged quadrants, and logical combinations. Each
 * geometric gate scales the coordinates and its decimal parameters through the shared gatePro
 * helper with the per-axis log flag, tests every point in that scaled space, and skips points
 * whose scaled x or y is NaN. Results of the geometric gates are 0-based positions into the input
 * arrays, not list_id values, in ascending order except when the S1 hinged gate puts the hinge
 * point first. Each hinged public method validates its input, picks one of three line layouts and
 * calls a private method for it.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.GateProcessor
{
    /// <summary>
    /// ゲート処理の定義( previewゲート用 )
    /// </summary>
    public class GateProcessorPreview
    {
        /// <summary>
        /// One helper instance serves every method of this object. All scaling of coordinates and
        /// gate parameters, the polygon checks and the logical combination go through it, so a
        /// change to its scaling changes every gate here at once.
        /// </summary>
        private GateProcessor gatePro = new GateProcessor();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GateProcessorPreview()
        {
        }

        /// <summary>
        /// Linearゲートの処理
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="startX">ゲーティング開始x座標</param>
        /// <param name="endX">ゲーティング終了x座標</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateLinear(long[] list_id, double[] list_x, decimal startX, decimal endX, bool isLogX = false)
        {
            // An empty list_id ends the call with an empty array before any scaling is done, and a
            // null list_id throws here. list_x is not compared with list_id, and the loop reads
            // the scaled array v by the same index, so v must have at least list_id.Length
            // entries.
            if (list_id.Length == 0)
            {
                return new long[0];
            }
            // The output buffer is sized for the case where every point passes. cnt counts the
            // hits, and the buffer is trimmed to cnt at the end.
            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            // The points and both limits are scaled with the same isLogX flag, so the comparison
            // below works on scaled values rather than raw ones.
            double[] v = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double minX = this.gatePro.GetLogScaleValue(startX, isLogX);
            double maxX = this.gatePro.GetLogScaleValue(endX, isLogX);

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = v[idx];
                // The range is open at the start and closed at the end. With startX 10 and endX 20
                // on a linear axis, x = 10 is left out and x = 20 is kept. If the scaled start is
                // not below the scaled end, no point can pass. A NaN x is excluded.
                if (!double.IsNaN(x) && (minX < x) && (x <= maxX))
                {
                    // The stored value is the loop position idx, not list_id[idx], so callers get
                    // indices into the input arrays.
                    dst_id[cnt] = idx;
                    cnt++;
                }
            }

            // Array.Resize copies the first cnt entries into a new array of that length, so the
            // returned array has no unused trailing slots. With no hits, it has length zero.
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtreeゲートの第1象限(座標移動のない状態で右上象限)の処理
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング開始x座標</param>
        /// <param name="centerY">ゲーティング開始y座標</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <param name="isLogY">y軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeS1TopRight(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false)
        {
            // Empty input returns an empty array. list_x and list_y are not compared with list_id,
            // so both scaled arrays must have at least list_id.Length entries.
            if (list_id.Length == 0)
            {
                return new long[0];
            }

            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);
            // The centre is scaled per axis with the same flag as the points on that axis, so
            // centerX and centerY are compared with scaled coordinates.
            double minX = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double minY = this.gatePro.GetLogScaleValue(centerY, isLogY);

            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = vx[idx];
                double y = vy[idx];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);
                if (!x_isNan && !y_isNan)
                {
                    // The four quadrant methods divide the boundary rays between them. The ray to
                    // the right of the centre (x above, y equal) belongs here through minY <= y,
                    // and the centre itself matches only through the second clause. Checked
                    // against S2, S3 and S4, every non-NaN point falls in exactly one of the four
                    // quadrants for the same centre. With centre (0,0), the point (1,0) is kept
                    // here, (0,1) goes to S2, (-1,0) to S3, (0,-1) to S4, and (0,0) stays here.
                    if ((minX < x && minY <= y) || (minX == x && minY == y))
                    {
                        dst_id[cnt] = idx;
                        cnt++;
                    }
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtreeゲートの第2象限(座標移動のない状態で左上象限)の処理
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング開始x座標</param>
        /// <param name="centerY">ゲーティング開始y座標</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <param name="isLogY">y軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeS2TopLeft(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false)
        {
            // An empty list_id returns an empty array. As in the other quadrants, no length check
            // is made, so both scaled arrays must cover list_id.Length.
            if (list_id.Length == 0)
            {
                return new long[0];
            }

            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);
            // The centre is named maxX and minY here because this quadrant lies at or left of the
            // centre and strictly above it.
            double maxX = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double minY = this.gatePro.GetLogScaleValue(centerY, isLogY);

            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = vx[idx];
                double y = vy[idx];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);
                if (!x_isNan && !y_isNan)
                {
                    // The vertical ray above the centre (x equal, y above) is kept here. The
                    // horizontal ray to the left (y equal) is not, since minY < y is strict, and
                    // that ray goes to S3. With centre (2,3), (2,5) is kept and (1,3) is not.
                    if (x <= maxX && minY < y)
                    {
                        dst_id[cnt] = idx;
                        cnt++;
                    }
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }


        /// <summary>
        /// Quadtreeゲートの第3象限(座標移動のない状態で左下象限)の処理
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング開始x座標</param>
        /// <param name="centerY">ゲーティング開始y座標</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <param name="isLogY">y軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeS3BottomLeft(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false)
        {
            if (list_id.Length == 0)
            {
                return new long[0];
            }

            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);
            // Both centre coordinates act as upper bounds for this lower-left quadrant.
            double maxX = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double maxY = this.gatePro.GetLogScaleValue(centerY, isLogY);

            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = vx[idx];
                double y = vy[idx];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);
                if (!x_isNan && !y_isNan)
                {
                    // The ray to the left of the centre (y equal, x below) is kept through y <=
                    // maxY. The ray straight below it (x equal) is not, since x < maxX is strict,
                    // and it goes to S4. With centre (2,3), (1,3) is kept, (2,1) is not, and the
                    // centre (2,3) itself fails x < maxX.
                    if (x < maxX && y <= maxY)
                    {
                        dst_id[cnt] = idx;
                        cnt++;
                    }
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtreeゲートの第4象限(座標移動のない状態で右下象限)の処理
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング開始x座標</param>
        /// <param name="centerY">ゲーティング開始y座標</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <param name="isLogY">y軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeS4BottomRight(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false)
        {
            if (list_id.Length == 0)
            {
                return new long[0];
            }

            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);
            // The centre's x is a lower bound and its y an upper bound for this lower-right
            // quadrant.
            double minX = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double maxY = this.gatePro.GetLogScaleValue(centerY, isLogY);

            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = vx[idx];
                double y = vy[idx];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);
                if (!x_isNan && !y_isNan)
                {
                    // The ray straight below the centre (x equal, y below) is kept here. The ray
                    // to the right (y equal) is not, since y < maxY is strict, and S1 takes that
                    // ray. With centre (2,3), (2,1) is kept and (4,3) is not.
                    if (minX <= x && y < maxY)
                    {
                        dst_id[cnt] = idx;
                        cnt++;
                    }
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Polygonゲートの処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="polyX">ポリゴン頂点x座標配列</param>
        /// <param name="polyY">ポリゴン頂点y座標配列</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <param name="isLogY">y軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GatePolygon(long[] list_id, double[] list_x, double[] list_y, List<decimal> polyX, List<decimal> polyY, bool isLogX = false, bool isLogY = false)
        {
            if (list_id.Length == 0)
            {
                return new long[0];
            }
            // Vertex lists of different lengths give an empty result rather than an exception, so
            // a polygon with unmatched vertex lists selects nothing.
            if (polyX.Count != polyY.Count)
            {
                return new long[0];
            }

            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);
            // Vertices are scaled with GetLogScaleValueForPolygonData, a different helper from the
            // one used for the points, but with the same per-axis flags.
            double[] logX = this.gatePro.GetLogScaleValueForPolygonData(polyX, isLogX);
            double[] logY = this.gatePro.GetLogScaleValueForPolygonData(polyY, isLogY);

            // When the helper rejects the scaled vertex arrays, the gate selects nothing. The
            // point loop only runs for polygons it accepts.
            if (!this.gatePro.CheckPolygonData(logX, logY))
            {
                return new long[0];
            }
            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = vx[idx];
                double y = vy[idx];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);
                // The NaN tests come first, and && stops at the first false test, so InPolygon is
                // only called for points with both scaled coordinates defined.
                if (!x_isNan && !y_isNan && this.gatePro.InPolygon(x, y, logX, logY))
                {
                    dst_id[cnt] = idx;
                    cnt++;
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Rectangleゲートの処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="startX">ゲーティング開始x座標</param>
        /// <param name="startY">ゲーティング開始y座標</param>
        /// <param name="endX">ゲーティング終了x座標</param>
        /// <param name="endY">ゲーティング終了y座標</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <param name="isLogY">y軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns> 
        public long[] GateRectangle(long[] list_id, double[] list_x, double[] list_y, decimal startX, decimal startY, decimal endX, decimal endY, bool isLogX = false, bool isLogY = false)
        {
            if (list_id.Length == 0)
            {
                return new long[0];
            }

            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);
            // Each corner value is scaled on its own axis. minX and minY come from the start
            // corner and maxX and maxY from the end corner, with no swapping. If startX scales
            // above endX, or startY above endY, no point can satisfy both bounds and the result is
            // empty.
            double minX = this.gatePro.GetLogScaleValue(startX, isLogX);
            double minY = this.gatePro.GetLogScaleValue(startY, isLogY);
            double maxX = this.gatePro.GetLogScaleValue(endX, isLogX);
            double maxY = this.gatePro.GetLogScaleValue(endY, isLogY);

            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = vx[idx];
                double y = vy[idx];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);
                // All four edges are inclusive. With start (0,0) and end (10,5) on linear axes,
                // the points (0,0), (10,5) and (10,0) are kept and (10.1,2) is not. A rectangle of
                // zero width still keeps points lying exactly on that line.
                if (!x_isNan && !y_isNan && (minX <= x) && (x <= maxX) && (minY <= y) && (y <= maxY))
                {
                    dst_id[cnt] = idx;
                    cnt++;
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }
        /// <summary>
        /// Ellipseゲートの処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="coefX">x軸半径</param>
        /// <param name="coefY">y軸半径</param>
        /// <param name="angle">回転角度</param>
        /// <param name="centerX">楕円中心x座標</param>
        /// <param name="centerY">楕円中心y座標</param>
        /// <param name="isLogX">x軸対数スケールフラグ</param>
        /// <param name="isLogY">y軸対数スケールフラグ</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateEllipse(long[] list_id, double[] list_x, double[] list_y, decimal coefX, decimal coefY, decimal angle, decimal centerX, decimal centerY, bool isLogX = false, bool isLogY = false)
        {

            // Mismatched lengths throw ArgumentException naming list_id. This check runs before
            // the empty check, so three empty arrays return empty, while an empty list_id with a
            // non-empty list_x throws.
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length)
            {
                throw new System.ArgumentException("Invalid Parameter", "list_id");
            }

            if (list_id.Length == 0)
            {
                return new long[0];
            }

            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            // The centre and both radii are scaled with the same call and flag as the coordinates
            // on their axis, so every quantity in the test below lives in the scaled space.
            double cx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double cy = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double cfx = this.gatePro.GetLogScaleValue(coefX, isLogX);
            double cfy = this.gatePro.GetLogScaleValue(coefY, isLogY);

            // The ellipse is tested by its focal definition: a point is inside when its distances
            // to the two foci add up to at most dist, the length of the major axis.
            double sf1, sf2, st1, st2, fx1, fx2, dist;

            // The longer radius picks the major axis before rotation. When cfx exceeds cfy, the
            // foci lie on the x axis at plus and minus sqrt(cfx² − cfy²); otherwise they lie on
            // the y axis. For example, cfx = 5 and cfy = 3 give delta = 16, foci at (4,0) and
            // (-4,0), and dist = 10.
            if (cfx > cfy)
            {
                double delta = cfx * cfx - cfy * cfy;
                // Clamping keeps the Math.Sqrt argument from going negative, which would give NaN
                // foci.
                if (delta < 0)
                {
                    delta = 0;
                }
                sf1 = Math.Sqrt(delta);
                sf2 = -Math.Sqrt(delta);
                st1 = 0;
                st2 = 0;
                dist = 2 * cfx;
            }
            else
            {
                // Equal radii land here with delta 0, so both foci sit at the centre. The test
                // then becomes twice the distance to the centre being at most 2·cfy, which is a
                // circle of radius cfy.
                double delta = cfy * cfy - cfx * cfx;
                if (delta < 0)
                {
                    delta = 0;
                }
                sf1 = 0;
                sf2 = 0;
                st1 = Math.Sqrt(delta);
                st2 = -Math.Sqrt(delta);
                dist = 2 * cfy;
            }
            // angle is converted from decimal to double and taken in radians, since Math.Cos and
            // Math.Sin work in radians. The focus offsets (sf1, st1) and (sf2, st2) are then
            // turned by the standard 2-D rotation.
            double cosAngle = Math.Cos((double)angle);
            double sinAngle = Math.Sin((double)angle);
            // fx1 and fx2 are the x and y of the first focus, and fx3 and fx4 those of the second.
            // With angle π/2, the offset (4,0) from the example above becomes (0,4) in exact
            // arithmetic, which gives a vertical ellipse.
            fx1 = sf1 * cosAngle - st1 * sinAngle;
            fx2 = sf1 * sinAngle + st1 * cosAngle;
            double fx3 = sf2 * cosAngle - st2 * sinAngle;
            double fx4 = sf2 * sinAngle + st2 * cosAngle;
            // The foci are moved from the origin to the scaled centre (cx, cy), so the rotation
            // happens about the ellipse centre.
            fx1 += cx;
            fx2 += cy;
            fx3 += cx;
            fx4 += cy;

            long[] dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int idx = 0; idx < list_id.Length; idx++)
            {
                double x = vx[idx];
                double y = vy[idx];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);
                if (!x_isNan && !y_isNan)
                {
                    // sum1 and sum2 are the squared distances from the point to each focus. Their
                    // square roots are compared with dist below.
                    double sum1 = (double)((fx1 - x) * (fx1 - x) + (fx2 - y) * (fx2 - y));
                    double sum2 = (double)((fx3 - x) * (fx3 - x) + (fx4 - y) * (fx4 - y));
                    if (sum1 < 0)
                    {
                        sum1 = 0;
                    }
                    if (sum2 < 0)
                    {
                        sum2 = 0;
                    }
                    // The boundary is inclusive. Take centre (0,0), radii 5 and 3 and angle 0. The
                    // point (5,0) gives distances 1 and 9, summing to exactly 10, so it is kept.
                    // (0,3) gives 5 and 5 and is also kept. (0,3.1) gives about 5.06 twice,
                    // summing above 10, so it is dropped.
                    if ((Math.Sqrt(sum1) + Math.Sqrt(sum2)) <= dist)
                    {
                        dst_id[cnt] = idx;
                        cnt++;
                    }
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }


        /// <summary>
        /// Quadtree with HingeゲートのS1：TopRightの処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeWithHingeS1TopRight(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            // Lengths are validated first, so mismatched arrays throw even when list_id is empty.
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length)
            {
                throw new System.ArgumentException("Invalid Parameter", "list_id");
            }

            if (list_id.Length == 0)
            {
                dst_id = new long[0];
                return dst_id;
            }
            // This test and every case choice below compare the raw decimal parameters, before any
            // scaling. A degenerate gate returns empty here before the centre is validated, so a
            // centre on the edge does not throw in that case.
            if (CrossXAxisTop == XAxisMax || YAxisMax == CrossYAxisRight)
            {//CrossXAxisTopとXAxisMaxが一緒、OR CrossYAxisRightとYAxisMaxが一緒、ゲーティングに効かないゲートになる
                dst_id = new long[0];
                return dst_id;
            }


            // centerX equal to XAxisMax would make uside = xmax − ctrx zero in every sub-case,
            // leaving m1 and b1 undefined. The throw stops that before any line is built.
            if (centerX == XAxisMax || centerY == YAxisMax)
            { //ヒンジ点が右端または上にある場合、エラー扱い
                throw new System.ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            }
            // The three branches split on whether the hinge x is below, equal to, or above
            // CrossXAxisTop. Equality gets its own method because rside = crsXt − ctrx would be
            // zero there, so the Right and Left methods never divide by it.
            if (centerX < CrossXAxisTop)
            { //CASE.1 ヒンジ点のX座標が横の線分交点より左にある
                dst_id = GateQuadtreeWithHingeS1TopRightRight(list_id, list_x, list_y, centerX, centerY, CrossYAxisRight, CrossXAxisTop, XAxisMax, YAxisMax, isLogX, isLogY);
            }
            else if (centerX == CrossXAxisTop)
            {
                // CASE.2: the top boundary through the hinge is vertical, so only the line to the
                // right edge bounds the region.
                dst_id = GateQuadtreeWithHingeS1TopRightCenter(list_id, list_x, list_y, centerX, centerY, CrossYAxisRight, CrossXAxisTop, XAxisMax, YAxisMax, isLogX, isLogY);
            }
            else
            { //CASE.3 ヒンジ点のX座標が横の線分交点より右にある
                dst_id = GateQuadtreeWithHingeS1TopRightLeft(list_id, list_x, list_y, centerX, centerY, CrossYAxisRight, CrossXAxisTop, XAxisMax, YAxisMax, isLogX, isLogY);
            }

            //ヒンジ点と一致するデータがあるとき、そのIDを先頭において結果を返す
            for (int ite = 0; ite < list_id.Length; ite++)
            {
                // This compares the raw coordinates with the raw centre as double, before any log
                // scaling. A NaN or infinite coordinate never matches, so such a point is
                // skipped. Only the first matching point is put first.
                if (list_x[ite] == (double)centerX && list_y[ite] == (double)centerY)
                {
                    // The copy keeps the sub-gate's order after the hinge position, so the result
                    // is one entry longer than dst_id. The sub-gates keep only points with ctrx <
                    // x or, in CASE.3 at x ≤ ctrx, points strictly above the line through the
                    // hinge. So, in exact arithmetic, the hinge point is not already in dst_id and
                    // is not listed twice.
                    int dlen = dst_id.Length + 1;
                    long[] ret_id = new long[dlen];
                    // The first slot holds the position of the matching point. The slots after it
                    // hold positions taken from the sub-gate.
                    ret_id[0] = ite;
                    for (int c = 1; c < dlen; c++)
                    {
                        ret_id[c] = dst_id[c - 1];
                    }
                    return ret_id;
                }
            }
            // When no point matches the hinge, the sub-gate result is returned unchanged.
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS1：TopRightのCASE.1（ヒンジ点のX座標が横の線分交点より左にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS1TopRightRight(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            // The private sub-gates rescale every input themselves and rely on the public method
            // for the length, empty and degenerate checks.
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYr = this.gatePro.GetLogScaleValue(CrossYAxisRight, isLogY);
            double crsXt = this.gatePro.GetLogScaleValue(CrossXAxisTop, isLogX);
            double xmax = this.gatePro.GetLogScaleValue(XAxisMax, isLogX);
            double ymax = this.gatePro.GetLogScaleValue(YAxisMax, isLogY);

            //ゲートを構成する直線を求める
            double uside = xmax - ctrx;
            double m1 = (crsYr - ctry) / uside;
            double b1 = (xmax * ctry - ctrx * crsYr) / uside;

            double rside = crsXt - ctrx;
            double m2 = (ymax - ctry) / rside;
            double b2 = (crsXt * ctry - ctrx * ymax) / rside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //x>ctrxのとき、y=m1*x+b1とy=m2*x+b2の間で、結果を返す
                double nexty1 = m1 * x + b1;
                // Both boundaries are evaluated for every point, NaN or not. A NaN x gives NaN
                // here, and the IsNaN tests below reject that point.
                double nexty2 = m2 * x + b2;

                if (!x_isNan && !y_isNan && ((ctrx < x) && (nexty1 <= y) && (y < nexty2)))
                {
                    dst_id[cnt] = ite;
                    cnt++;
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS1：TopRightのCASE.2（ヒンジ点のX座標が横の線分交点との位置が同じ）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS1TopRightCenter(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYr = this.gatePro.GetLogScaleValue(CrossYAxisRight, isLogY);
            double crsXt = this.gatePro.GetLogScaleValue(CrossXAxisTop, isLogX);
            double xmax = this.gatePro.GetLogScaleValue(XAxisMax, isLogX);
            double ymax = this.gatePro.GetLogScaleValue(YAxisMax, isLogY);

            //ゲートを構成する直線を求める
            double uside = xmax - ctrx;
            double m1 = (crsYr - ctry) / uside;
            double b1 = (xmax * ctry - ctrx * crsYr) / uside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //x>ctrxのとき、y=m1*x+b1で、結果を返す
                double nexty1 = m1 * x + b1;

                if (!x_isNan && !y_isNan && ((ctrx < x) && (nexty1 <= y)))
                {
                    dst_id[cnt] = ite;
                    cnt++;
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS1：TopRightのCASE.3（ヒンジ点のX座標が横の線分交点より右にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS1TopRightLeft(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYr = this.gatePro.GetLogScaleValue(CrossYAxisRight, isLogY);
            double crsXt = this.gatePro.GetLogScaleValue(CrossXAxisTop, isLogX);
            double xmax = this.gatePro.GetLogScaleValue(XAxisMax, isLogX);
            double ymax = this.gatePro.GetLogScaleValue(YAxisMax, isLogY);

            //ゲートを構成する直線を求める
            double uside = xmax - ctrx;
            double m1 = (crsYr - ctry) / uside;
            double b1 = (xmax * ctry - ctrx * crsYr) / uside;

            double rside = crsXt - ctrx;
            double m2 = (ymax - ctry) / rside;
            double b2 = (crsXt * ctry - ctrx * ymax) / rside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {

                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //x>ctrxのとき、y=m1*x+b1,x<ctrのとき、y=m2*x+b2で、結果を返す
                double nexty1 = m1 * x + b1;
                double nexty2 = m2 * x + b2;

                if (!x_isNan && !y_isNan)
                {
                    if ((ctrx < x) && (nexty1 <= y))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                    else if ((x <= ctrx) && (nexty2 < y))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                }
            }

            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }
        /// <summary>
        /// Quadtree with HingeゲートのS2：TopLeftの処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeWithHingeS2TopLeft(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            // Validation runs in the same order as the S1 hinged gate: a length mismatch throws,
            // empty input returns empty, a degenerate gate returns empty, and a hinge on the left
            // or top edge throws.
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length)
            {
                throw new System.ArgumentException("Invalid Parameter", "list_id");
            }

            if (list_id.Length == 0)
            {
                dst_id = new long[0];
                return dst_id;
            }
            if (CrossXAxisTop == XAxisMin || YAxisMax == CrossYAxisLeft)
            {//CrossXAxisTopとXAxisMinが一緒、OR CrossYAxisLeftとYAxisMaxが一緒、ゲーティングに効かないゲートになる
                dst_id = new long[0];
                return dst_id;
            }


            if (centerX == XAxisMin || centerY == YAxisMax)
            { //ヒンジ点が左端または上にある場合、エラー扱い
                throw new System.ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            }
            // The cases split on the hinge y against CrossYAxisLeft, compared as raw decimals. The
            // equal case keeps lside = crsYl − ctry from being zero in the other two methods.
            if (centerY < CrossYAxisLeft)
            { //CASE.1 ヒンジ点のY座標が縦の線分交点より下にある
                dst_id = GateQuadtreeWithHingeS2TopLeftHigh(list_id, list_x, list_y, centerX, centerY, CrossYAxisLeft, CrossXAxisTop, XAxisMin, YAxisMax, isLogX, isLogY);
            }
            else if (centerY == CrossYAxisLeft)
            { //CASE.2 ヒンジ点のY座標が縦の線分交点との位置が同じ
                dst_id = GateQuadtreeWithHingeS2TopLeftCenter(list_id, list_x, list_y, centerX, centerY, CrossYAxisLeft, CrossXAxisTop, XAxisMin, YAxisMax, isLogX, isLogY);
            }
            else
            { //CASE.3 ヒンジ点のY座標が縦の線分交点より上にある
                dst_id = GateQuadtreeWithHingeS2TopLeftLow(list_id, list_x, list_y, centerX, centerY, CrossYAxisLeft, CrossXAxisTop, XAxisMin, YAxisMax, isLogX, isLogY);
            }

            // The sub-gate result is returned as is. No hinge-matching position is put in front,
            // unlike the S1 hinged gate.
            return dst_id;
        }


        /// <summary>
        /// Quadtree with HingeゲートのS2：TopLeftのCASE.1（ヒンジ点のY座標が縦の線分交点より下にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS2TopLeftHigh(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            // The boundary lines here are written as x in terms of y, because they run from the
            // hinge towards the top edge and the left edge.
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYl = this.gatePro.GetLogScaleValue(CrossYAxisLeft, isLogY);
            double crsXt = this.gatePro.GetLogScaleValue(CrossXAxisTop, isLogX);
            double xmin = this.gatePro.GetLogScaleValue(XAxisMin, isLogX);
            double ymax = this.gatePro.GetLogScaleValue(YAxisMax, isLogY);

            //ゲートを構成する直線を求める
            double uside = ymax - ctry;
            double m1 = (crsXt - ctrx) / uside;
            double b1 = (ymax * ctrx - ctry * crsXt) / uside;

            double lside = crsYl - ctry;
            double m2 = (xmin - ctrx) / lside;
            double b2 = (crsYl * ctrx - ctry * xmin) / lside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //y>ctryのとき、x=m2*y+b2とx=m1*y+b1の間で、結果を返す
                double nextx1 = m1 * y + b1;
                double nextx2 = m2 * y + b2;

                if (!x_isNan && !y_isNan && ((ctry < y) && (x <= nextx1) && (nextx2 < x)))
                {
                    dst_id[cnt] = ite;
                    cnt++;
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS2：TopLeftのCASE.2（ヒンジ点のY座標が縦の線分交点との位置が同じ）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS2TopLeftCenter(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYl = this.gatePro.GetLogScaleValue(CrossYAxisLeft, isLogY);
            double crsXt = this.gatePro.GetLogScaleValue(CrossXAxisTop, isLogX);
            double xmin = this.gatePro.GetLogScaleValue(XAxisMin, isLogX);
            double ymax = this.gatePro.GetLogScaleValue(YAxisMax, isLogY);

            //ゲートを構成する直線を求める
            double uside = ymax - ctry;
            double m1 = (crsXt - ctrx) / uside;
            double b1 = (ymax * ctrx - ctry * crsXt) / uside;


            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //y>ctryのとき、x=m1*y+b1で、結果を返す
                double nextx1 = m1 * y + b1;

                if (!x_isNan && !y_isNan && ((ctry < y) && (x <= nextx1)))
                {
                    dst_id[cnt] = ite;
                    cnt++;
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS2：TopLeftのCASE.3（ヒンジ点のY座標が縦の線分交点より上にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisTop">ゲーティング基準点:CrossXAxisTop</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMax">ゲーティング基準点:YAxisMax</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS2TopLeftLow(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYl = this.gatePro.GetLogScaleValue(CrossYAxisLeft, isLogY);
            double crsXt = this.gatePro.GetLogScaleValue(CrossXAxisTop, isLogX);
            double xmin = this.gatePro.GetLogScaleValue(XAxisMin, isLogX);
            double ymax = this.gatePro.GetLogScaleValue(YAxisMax, isLogY);

            //ゲートを構成する直線を求める
            double uside = ymax - ctry;
            double m1 = (crsXt - ctrx) / uside;
            double b1 = (ymax * ctrx - ctry * crsXt) / uside;

            double lside = crsYl - ctry;
            double m2 = (xmin - ctrx) / lside;
            double b2 = (crsYl * ctrx - ctry * xmin) / lside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //y>ctryのとき、x=m1*y+b1,y<=ctryのとき、x=m2*y+b2で、結果を返す
                double nextx1 = m1 * y + b1;
                double nextx2 = m2 * y + b2;

                if (!x_isNan && !y_isNan)
                {
                    if ((ctry < y) && (x <= nextx1))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                    else if ((y <= ctry) && (x < nextx2))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS3：BottomLeftの処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeWithHingeS3BottomLeft(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            // Validation follows the same order as the other hinged gates: lengths, empty input,
            // degenerate gate, then a hinge on the left or bottom edge.
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length)
            {
                throw new System.ArgumentException("Invalid Parameter", "list_id");
            }

            if (list_id.Length == 0)
            {
                dst_id = new long[0];
                return dst_id;
            }
            if (CrossXAxisBottom == XAxisMin || YAxisMin == CrossYAxisLeft)
            {//CrossXAxisBottomとXAxisMinが一緒、OR CrossYAxisLeftとYAxisMinが一緒、ゲーティングに効かないゲートになる
                dst_id = new long[0];
                return dst_id;
            }


            if (centerX == XAxisMin || centerY == YAxisMin)
            { //ヒンジ点が左端または下にある場合、エラー扱い
                throw new System.ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            }
            // The choice uses the hinge x against CrossXAxisBottom, compared as raw decimals. The
            // equal case keeps dside = crsXb − ctrx from being zero in the other two methods.
            if (centerX < CrossXAxisBottom)
            { //CASE.1 ヒンジ点のX座標が横の線分交点より左にある
                dst_id = GateQuadtreeWithHingeS3BottomLeftRight(list_id, list_x, list_y, centerX, centerY, CrossYAxisLeft, CrossXAxisBottom, XAxisMin, YAxisMin, isLogX, isLogY);
            }
            else if (centerX == CrossXAxisBottom)
            { //CASE.2 ヒンジ点のX座標が横の線分交点との位置が同じ
                dst_id = GateQuadtreeWithHingeS3BottomLefttCenter(list_id, list_x, list_y, centerX, centerY, CrossYAxisLeft, CrossXAxisBottom, XAxisMin, YAxisMin, isLogX, isLogY);
            }
            else
            { //CASE.3 ヒンジ点のX座標が横の線分交点より右にある
                dst_id = GateQuadtreeWithHingeS3BottomLeftLeft(list_id, list_x, list_y, centerX, centerY, CrossYAxisLeft, CrossXAxisBottom, XAxisMin, YAxisMin, isLogX, isLogY);
            }

            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS3：BottomLeftのCASE.1（ヒンジ点のX座標が横の線分交点より左にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS3BottomLeftRight(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYl = this.gatePro.GetLogScaleValue(CrossYAxisLeft, isLogY);
            double crsXb = this.gatePro.GetLogScaleValue(CrossXAxisBottom, isLogX);
            double xmin = this.gatePro.GetLogScaleValue(XAxisMin, isLogX);
            double ymin = this.gatePro.GetLogScaleValue(YAxisMin, isLogY);

            //ゲートを構成する直線を求める
            double dside = crsXb - ctrx;
            double m1 = (ymin - ctry) / dside;
            double b1 = (crsXb * ctry - ctrx * ymin) / dside;

            double lside = xmin - ctrx;
            double m2 = (crsYl - ctry) / lside;
            double b2 = (xmin * ctry - ctrx * crsYl) / lside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //x<ctrxのとき、y=m2*x+b2,x>=ctrxのとき、y=m1*x+b1で、結果を返す
                double nexty1 = m1 * x + b1;
                double nexty2 = m2 * x + b2;

                if (!x_isNan && !y_isNan)
                {
                    if ((x < ctrx) && (y <= nexty2))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                    else if ((ctrx <= x) && (y < nexty1))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS3：BottomLeftのCASE.2（ヒンジ点のX座標が横の線分交点との位置が同じ）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS3BottomLefttCenter(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYl = this.gatePro.GetLogScaleValue(CrossYAxisLeft, isLogY);
            double crsXb = this.gatePro.GetLogScaleValue(CrossXAxisBottom, isLogX);
            double xmin = this.gatePro.GetLogScaleValue(XAxisMin, isLogX);
            double ymin = this.gatePro.GetLogScaleValue(YAxisMin, isLogY);

            //ゲートを構成する直線を求める
            double lside = xmin - ctrx;
            double m2 = (crsYl - ctry) / lside;
            double b2 = (xmin * ctry - ctrx * crsYl) / lside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //x<ctrxのとき、y=m2*x+b2で、結果を返す

                double nexty2 = m2 * x + b2;

                if (!x_isNan && !y_isNan && ((x < ctrx) && (y <= nexty2)))
                {
                    dst_id[cnt] = ite;
                    cnt++;
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS3：BottomLeftのCASE.3（ヒンジ点のX座標が横の線分交点より右にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisLeft">ゲーティング基準点:CrossYAxisLeft</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMin">ゲーティング基準点:XAxisMin</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS3BottomLeftLeft(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYl = this.gatePro.GetLogScaleValue(CrossYAxisLeft, isLogY);
            double crsXb = this.gatePro.GetLogScaleValue(CrossXAxisBottom, isLogX);
            double xmin = this.gatePro.GetLogScaleValue(XAxisMin, isLogX);
            double ymin = this.gatePro.GetLogScaleValue(YAxisMin, isLogY);

            //ゲートを構成する直線を求める
            double dside = crsXb - ctrx;
            double m1 = (ymin - ctry) / dside;
            double b1 = (crsXb * ctry - ctrx * ymin) / dside;

            double lside = xmin - ctrx;
            double m2 = (crsYl - ctry) / lside;
            double b2 = (xmin * ctry - ctrx * crsYl) / lside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //x<ctrxのとき、y=m1*x+b1とy=m2*x+b2の間で、結果を返す
                double nexty1 = m1 * x + b1;
                double nexty2 = m2 * x + b2;

                if (!x_isNan && !y_isNan)
                {
                    if ((x < ctrx) && (y <= nexty2) && (nexty1 < y))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS4：BottomRightの処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        public long[] GateQuadtreeWithHingeS4BottomRight(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length)
            {
                throw new System.ArgumentException("Invalid Parameter", "list_id");
            }

            if (list_id.Length == 0)
            {
                dst_id = new long[0];
                return dst_id;
            }
            if (CrossXAxisBottom == XAxisMax || YAxisMin == CrossYAxisRight)
            {//CrossXAxisBottomとXAxisMaxが一緒、OR CrossYAxisRightとYAxisMinが一緒、ゲーティングに効かないゲートになる
                dst_id = new long[0];
                return dst_id;
            }


            if (centerX == XAxisMax || centerY == YAxisMin)
            { //ヒンジ点が右端または下にある場合、エラー扱い
                throw new System.ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            }
            // The split uses the hinge y against CrossYAxisRight, compared as raw decimals. The
            // equal case keeps rside = crsYr − ctry from being zero in the other two methods.
            if (centerY < CrossYAxisRight)
            { //CASE.1 ヒンジ点のY座標が縦の線分交点より下にある
                dst_id = GateQuadtreeWithHingeS4BottomRightHigh(list_id, list_x, list_y, centerX, centerY, CrossYAxisRight, CrossXAxisBottom, XAxisMax, YAxisMin, isLogX, isLogY);
            }
            else if (centerY == CrossYAxisRight)
            { //CASE.2 ヒンジ点のY座標が縦の線分交点との位置が同じ
                dst_id = GateQuadtreeWithHingeS4BottomRightCenter(list_id, list_x, list_y, centerX, centerY, CrossYAxisRight, CrossXAxisBottom, XAxisMax, YAxisMin, isLogX, isLogY);
            }
            else
            { //CASE.3 ヒンジ点のY座標が縦の線分交点より上にある
                dst_id = GateQuadtreeWithHingeS4BottomRightLow(list_id, list_x, list_y, centerX, centerY, CrossYAxisRight, CrossXAxisBottom, XAxisMax, YAxisMin, isLogX, isLogY);
            }

            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS4：BottomRightのCASE.1（ヒンジ点のY座標が縦の線分交点より下にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS4BottomRightHigh(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYr = this.gatePro.GetLogScaleValue(CrossYAxisRight, isLogY);
            double crsXb = this.gatePro.GetLogScaleValue(CrossXAxisBottom, isLogX);
            double xmax = this.gatePro.GetLogScaleValue(XAxisMax, isLogX);
            double ymin = this.gatePro.GetLogScaleValue(YAxisMin, isLogY);

            //ゲートを構成する直線を求める
            double dside = ymin - ctry;
            double m1 = (crsXb - ctrx) / dside;
            double b1 = (ymin * ctrx - ctry * crsXb) / dside;

            double rside = crsYr - ctry;
            double m2 = (xmax - ctrx) / rside;
            double b2 = (crsYr * ctrx - ctry * xmax) / rside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //y<ctryのとき、x=m1*y+b1,y>=ctryのとき、x=m2*y+b2で、結果を返す
                double nextx1 = m1 * y + b1;
                double nextx2 = m2 * y + b2;

                if (!x_isNan && !y_isNan)
                {
                    if ((y < ctry) && (nextx1 <= x))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                    else if ((ctry <= y) && (nextx2 < x))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS4：BottomRightのCASE.2（ヒンジ点のY座標が縦の線分交点との位置が同じ）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS4BottomRightCenter(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYr = this.gatePro.GetLogScaleValue(CrossYAxisRight, isLogY);
            double crsXb = this.gatePro.GetLogScaleValue(CrossXAxisBottom, isLogX);
            double xmax = this.gatePro.GetLogScaleValue(XAxisMax, isLogX);
            double ymin = this.gatePro.GetLogScaleValue(YAxisMin, isLogY);

            //ゲートを構成する直線を求める
            double dside = ymin - ctry;
            double m1 = (crsXb - ctrx) / dside;
            double b1 = (ymin * ctrx - ctry * crsXb) / dside;


            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //y<ctryのとき、x=m1*y+b1で、結果を返す
                double nextx1 = m1 * y + b1;

                if (!x_isNan && !y_isNan && ((y < ctry) && (nextx1 <= x)))
                {
                    dst_id[cnt] = ite;
                    cnt++;
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }

        /// <summary>
        /// Quadtree with HingeゲートのS4：BottomRightのCASE.3（ヒンジ点のY座標が縦の線分交点より上にある）の処理( Previewゲート向け )
        /// </summary>
        /// <param name="list_id">入力データID配列</param>
        /// <param name="list_x">入力座標x配列</param>
        /// <param name="list_y">入力座標y配列</param>
        /// <param name="centerX">ゲーティング基準点:Center X</param>
        /// <param name="centerY">ゲーティング基準点:Center Y</param>
        /// <param name="CrossYAxisRight">ゲーティング基準点:CrossYAxisRight</param>
        /// <param name="CrossXAxisBottom">ゲーティング基準点:CrossXAxisBottom</param>
        /// <param name="XAxisMax">ゲーティング基準点:XAxisMax</param>
        /// <param name="YAxisMin">ゲーティング基準点:YAxisMin</param>
        /// <param name="isLogX">x軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <param name="isLogY">y軸対数スケールフラグ( true:対数スケール / false:線形スケール )</param>
        /// <returns>ゲーティング結果</returns>
        private long[] GateQuadtreeWithHingeS4BottomRightLow(long[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin, bool isLogX = false, bool isLogY = false)
        {
            long[] dst_id;
            double[] vx = this.gatePro.GetLogScaleValue(list_x, isLogX);
            double[] vy = this.gatePro.GetLogScaleValue(list_y, isLogY);

            double ctrx = this.gatePro.GetLogScaleValue(centerX, isLogX);
            double ctry = this.gatePro.GetLogScaleValue(centerY, isLogY);
            double crsYr = this.gatePro.GetLogScaleValue(CrossYAxisRight, isLogY);
            double crsXb = this.gatePro.GetLogScaleValue(CrossXAxisBottom, isLogX);
            double xmax = this.gatePro.GetLogScaleValue(XAxisMax, isLogX);
            double ymin = this.gatePro.GetLogScaleValue(YAxisMin, isLogY);

            //ゲートを構成する直線を求める
            double dside = ymin - ctry;
            double m1 = (crsXb - ctrx) / dside;
            double b1 = (ymin * ctrx - ctry * crsXb) / dside;

            double rside = crsYr - ctry;
            double m2 = (xmax - ctrx) / rside;
            double b2 = (crsYr * ctrx - ctry * xmax) / rside;

            dst_id = new long[list_id.Length];
            int cnt = 0;

            for (int ite = 0; ite < list_id.Length; ite++)
            {
                double x = vx[ite];
                double y = vy[ite];

                bool x_isNan = double.IsNaN(x);
                bool y_isNan = double.IsNaN(y);

                //y<ctryのとき、x=m1*y+b1とx=m2*y+b2の間で、結果を返す
                double nextx1 = m1 * y + b1;
                double nextx2 = m2 * y + b2;

                if (!x_isNan && !y_isNan)
                {
                    if ((y < ctry) && (nextx1 <= x) && (x < nextx2))
                    {
                        dst_id[cnt] = ite;
                        cnt++;
                    }
                }
            }
            Array.Resize(ref dst_id, cnt);
            return dst_id;
        }


        /// <summary>
        /// Logicalゲートの処理( Previewゲート向け )
        /// </summary>
        /// <param name="logicalFormula">論理演算の種別</param>
        /// <param name="src1">入力データID配列1</param>
        /// <param name="src2">入力データID配列2</param>
        /// <returns>ゲーティング結果</returns>
        public long[] LogicGate(logicalFormulaEnum logicalFormula, long[] src1, long[] src2)
        {
            // The combining is done entirely by gatePro.LogicGate. This wrapper adds no checks of
            // its own, so its handling of empty or mismatched inputs is that method's.
            return this.gatePro.LogicGate(logicalFormula, src1, src2);
        }

    }
}
