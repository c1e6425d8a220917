/*
 * Provides int[]-ID overloads of the gates with no log scaling. Each double coordinate is cast to
 * decimal and compared with decimal gate parameters, and the ellipse foci and hinge lines are also
 * built in decimal. The simple gates map parents through this file's nested-scan GetIndex, while
 * the ellipse and hinged quadrants use the forward-scan GetIndex3. The hinge entry points choose
 * one of three private helpers by comparing the centre with an axis crossing. Results list the
 * matching IDs in list_id order, trimmed to the hit count.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Welbetor.LS.PFAnalysis.GateProcessor;

namespace Welbetor.LS.PFAnalysis.GateProcessor {
    public partial class GateProcessor {
        /// <summary>
        /// Uses the ordered-subsequence GetIndex in this file, so src_id may come in any order and
        /// IDs not in list_id are dropped, so fewer positions than src_id may come back.
        /// </summary>
        public int[] GateLinear(int[] src_id, int[] list_id, double[] list_x, decimal startX, decimal endX) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new int[0];
            // Both shortcuts give the same empty result the nested GetIndex would lead to, but
            // without running the scan.
            if (list_id.Length == 0) return new int[0];

            // index holds positions in list_id; they must stay aligned with list_x and list_y.
            int[] index = GetIndex(src_id, list_id);
            // index may be shorter than src_id when parents are missing from list_id, and result
            // is sized to match it.
            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                // Casting a double to decimal throws OverflowException for NaN, infinity or a
                // magnitude beyond the decimal range, so every coordinate read here must be
                // finite. Both bounds are inclusive: startX 1 and endX 3 accept 1 and 3.
                if (startX <= (decimal)list_x[index[i]] && (decimal)list_x[index[i]] <= endX) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Decimal form of the top-right quadrant: x strictly right of centerX with y at or above
        /// centerY, plus the point exactly at the centre.
        /// </summary>
        public int[] GateQuadtreeS1TopRight(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new int[0];
            if (list_id.Length == 0) return new int[0];

            int[] index = GetIndex(src_id, list_id);
            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                // Example: centre (5, 5) accepts (6, 5) and (5, 5), but (5, 6) belongs to S2.
                if ((centerX < (decimal)list_x[index[i]] && centerY <= (decimal)list_y[index[i]]) ||
                    (centerX == (decimal)list_x[index[i]] && centerY == (decimal)list_y[index[i]])) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //不要な要素を削除
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Top-left quadrant in decimal. A point on the vertical centre line counts when it is
        /// above the centre.
        /// </summary>
        public int[] GateQuadtreeS2TopLeft(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new int[0];
            if (list_id.Length == 0) return new int[0];

            int[] index = GetIndex(src_id, list_id);
            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                // With centre (5, 5), (5, 6) passes, while (4, 5) goes to S3.
                if ((decimal)list_x[index[i]] <= centerX && centerY < (decimal)list_y[index[i]]) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Bottom-left quadrant in decimal. With centre (5, 5), (4, 5) passes, while (5, 4) goes to
        /// S4.
        /// </summary>
        public int[] GateQuadtreeS3BottomLeft(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new int[0];
            if (list_id.Length == 0) return new int[0];

            int[] index = GetIndex(src_id, list_id);
            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                if ((decimal)list_x[index[i]] < centerX && (decimal)list_y[index[i]] <= centerY) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Bottom-right quadrant in decimal. With centre (5, 5), (5, 4) passes, while (6, 5) is
        /// left to S1.
        /// </summary>
        public int[] GateQuadtreeS4BottomRight(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new int[0];
            if (list_id.Length == 0) return new int[0];

            int[] index = GetIndex(src_id, list_id);
            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                if (centerX <= (decimal)list_x[index[i]] && (decimal)list_y[index[i]] < centerY) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Nonzero winding test in decimal. For each edge from vertex j to j + 1, it counts
        /// crossings of a ray running right from the point: upward edges add one and downward edges
        /// subtract one. The point is kept when the sum is not zero.
        /// </summary>
        public int[] GatePolygon(int[] src_id, int[] list_id, double[] list_x, double[] list_y, List<decimal> polyX, List<decimal> polyY) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new int[0];
            if (list_id.Length == 0) return new int[0];
            // 矛盾データ
            if (polyX.Count != polyY.Count) return new int[0];

            // Vertices are read straight from the decimal lists with no transform, and d and the
            // crossing x stay in decimal.
            int[] index = GetIndex(src_id, list_id);
            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                // flag is the winding count for this point only, and it restarts at zero for each
                // parent.
                int flag = 0;

                // This does not close the polygon itself, unlike the long overload; the last
                // vertex must repeat the first for the closing edge to count.
                for (int j = 0; j < polyY.Count - 1; j++) {
                    // An upward edge counts when the point's y is in [start y, end y); the
                    // half-open range makes a vertex shared by two edges count once. d is how far
                    // along the edge that height lies, and the crossing x found from it is
                    // compared with the point's x.
                    if (polyY[j] <= (decimal)list_y[index[i]] && (decimal)list_y[index[i]] < polyY[j + 1]) {
                        decimal d = ((decimal)list_y[index[i]] - polyY[j]) / (polyY[j + 1] - polyY[j]);
                        if ((decimal)list_x[index[i]] < (polyX[j]) + d * (polyX[j + 1] - polyX[j]))
                            ++flag;
                    } else if (polyY[j] > (decimal)list_y[index[i]] && (decimal)list_y[index[i]] >= polyY[j + 1]) {
                        // Downward edges use the mirrored range [end y, start y). A horizontal
                        // edge fits neither range, so polyY[j + 1] - polyY[j] is never zero when
                        // it is used as a divisor.
                        decimal d = ((decimal)list_y[index[i]] - polyY[j]) / (polyY[j + 1] - polyY[j]);
                        if ((decimal)list_x[index[i]] < (polyX[j]) + d * (polyX[j + 1] - polyX[j]))
                            --flag;
                    }
                }

                // Example: the square (0,0), (10,0), (10,10), (0,10), (0,0) with point (5, 5). The
                // right edge is upward and crosses at x 10, right of the point, adding 1. The left
                // edge is downward but crosses at x 0, left of the point, so flag stays 1 and the
                // point is kept.
                if (flag != 0) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// Inclusive rectangle in decimal. A start value above its end value leaves the result
        /// empty.
        /// </summary>
        public int[] GateRectangle(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal startX, decimal startY, decimal endX, decimal endY) {
            // 0 Values Shortcut
            if (src_id.Length == 0) return new int[0];
            if (list_id.Length == 0) return new int[0];

            int[] index = GetIndex(src_id, list_id);
            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                if ((startX <= (decimal)list_x[index[i]] && (decimal)list_x[index[i]] <= endX) && (startY <= (decimal)list_y[index[i]] && (decimal)list_y[index[i]] <= endY)) {
                    result[n] = list_id[index[i]];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// The same focal-sum ellipse as the long overload, but the foci, rotation and squared
        /// distances are in decimal; only the final square roots and the comparison with x run in
        /// double. Coordinates are cast without any NaN filtering, so they must be finite.
        /// </summary>
        public int[] GateEllipse(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal coefX, decimal coefY, decimal angle, decimal centerX, decimal centerY) {
            // Lengths are checked before the empty shortcuts, so mismatched arrays throw even for
            // an empty parent set.
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            // 0 Values Shortcut
            if (list_id.Length == 0) return new int[0];
            if (src_id.Length == 0) return new int[0];

            decimal m, j, l, k;
            double x;
            // Example: coefX 5 and coefY 3 give tmp 16, foci at (4, 0) and (-4, 0) before
            // rotation, and an allowed distance sum x of 10.
            if (coefY <= coefX) {
                double tmp = (double)((coefX * coefX) - (coefY * coefY));
                if (tmp < 0) tmp = 0;
                m = (decimal)Math.Sqrt(tmp);
                l = -(decimal)Math.Sqrt(tmp);
                j = 0;
                k = 0;
                x = (double)(2.0M * coefX);
            } else {
                double tmp = (double)((coefY * coefY) - (coefX * coefX));
                if (tmp < 0) tmp = 0;
                m = 0;
                l = 0;
                j = (decimal)Math.Sqrt(tmp);
                k = -(decimal)Math.Sqrt(tmp);
                x = (double)(2.0M * coefY);
            }

            // Math.Cos and Math.Sin work in double radians. Their results are cast to decimal, so
            // the foci below carry the double rounding into the decimal arithmetic.
            decimal cosangle = (decimal)Math.Cos((double)angle);
            decimal sinangle = (decimal)Math.Sin((double)angle);

            decimal p = (m * cosangle) - (j * sinangle);
            decimal q = (m * sinangle) + (j * cosangle);
            decimal r = (l * cosangle) - (k * sinangle);
            decimal s = (l * sinangle) + (k * cosangle);

            p = p + centerX;
            q = q + centerY;
            r = r + centerX;
            s = s + centerY;

            // GetIndex3 in this file is the single forward scan, so src_id must follow list_id
            // order and be drawn from it, or the scan runs past the end and throws.
            int[] index = GetIndex3(src_id, list_id);
            int[] result = new int[index.Length];
            int n = 0;
            for (int i = 0; i < index.Length; i++) {
                int d = index[i];
                // The squared distances are computed in decimal and only then cast to double for
                // Math.Sqrt.
                double distance1 = (double)((p - (decimal)list_x[d]) * (p - (decimal)list_x[d]) + (q - (decimal)list_y[d]) * (q - (decimal)list_y[d]));
                double distance2 = (double)((r - (decimal)list_x[d]) * (r - (decimal)list_x[d]) + (s - (decimal)list_y[d]) * (s - (decimal)list_y[d]));
                if (distance1 < 0) distance1 = 0;
                if (distance2 < 0) distance2 = 0;


                // With foci (4, 0) and (-4, 0) and x 10, the point (0, 3) is kept because its
                // distances are 5 and 5. The point (0, 4) is rejected because its sum is about
                // 11.3.
                if ((Math.Sqrt(distance1) + Math.Sqrt(distance2)) <= x) {
                    result[n] = list_id[d];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }

        /// <summary>
        /// Decimal version of the top-right hinge, with the same ray geometry, guards and branch as
        /// the long overload and no log scaling.
        /// </summary>
        public int[] GateQuadtreeWithHingeS1TopRight(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new int[0];
            if (src_id.Length == 0) return new int[0];
            // XAxisMax - centerX is the right ray's divisor in every helper, and decimal division
            // by zero throws DivideByZeroException. This check reports a centre on that edge as an
            // ArgumentException before any helper runs.
            if (centerX == XAxisMax || centerY == YAxisMax) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            // If either ray would end in the top-right corner, the result is empty and no lines
            // are built.
            if (CrossXAxisTop == XAxisMax || YAxisMax == CrossYAxisRight) return new int[0];

            // Uses the forward-scan lookup, so src_id must be an ordered subsequence of list_id.
            int[] index = GetIndex3(src_id, list_id);
            int[] result;
            // centerX == CrossXAxisTop would make CrossXAxisTop - centerX zero, so that case goes
            // to the helper that never divides by it.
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
                    YAxisMax);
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
                    YAxisMax);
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
                    YAxisMax);

            // A point exactly at the centre is added in list order, so the result can be a parent
            // for GetIndex3; only the first match is added.
            for (int n = 0; n < index.Length; n++) {
                int i = index[n];
                // Equality is tested on the decimal cast of each coordinate, so only values that
                // convert exactly to centerX and centerY match.
                if ((decimal)list_x[i] == centerX && (decimal)list_y[i] == centerY) {
                    int[] ResultWithCenter = new int[result.Length + 1];
                    int pos = 0;
                    // Walking the positions before n and matching result entries in turn finds the
                    // insertion point. This needs the helper result to be in index order, which
                    // every helper keeps by appending as it scans.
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
        /// Decimal top-left hinge. centerY == YAxisMax is refused because YAxisMax - centerY
        /// divides the top ray in all three helpers.
        /// </summary>
        public int[] GateQuadtreeWithHingeS2TopLeft(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new int[0];
            if (src_id.Length == 0) return new int[0];
            if (centerX == XAxisMin || centerY == YAxisMax) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            if (CrossXAxisTop == XAxisMin || YAxisMax == CrossYAxisLeft) return new int[0];

            int[] index = GetIndex3(src_id, list_id);
            int[] result;
            // High, Center and Low match the long overload; the Center branch is taken when
            // CrossYAxisLeft - centerY would be zero.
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
                    YAxisMax);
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
                    YAxisMax);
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
                    YAxisMax);

            return result;
        }

        /// <summary>
        /// Decimal bottom-left hinge. The centre check keeps XAxisMin - centerX, the left ray's
        /// divisor, from being zero.
        /// </summary>
        public int[] GateQuadtreeWithHingeS3BottomLeft(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new int[0];
            if (src_id.Length == 0) return new int[0];
            if (centerX == XAxisMin || centerY == YAxisMin) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            if (CrossXAxisBottom == XAxisMin || YAxisMin == CrossYAxisLeft) return new int[0];

            int[] index = GetIndex3(src_id, list_id);
            int[] result;
            // The Center helper is taken when CrossXAxisBottom - centerX would be zero, since it
            // builds only the left ray.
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
                    YAxisMin);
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
                    YAxisMin);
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
                    YAxisMin);

            return result;
        }
        /// <summary>
        /// Decimal bottom-right hinge. The centre check keeps YAxisMin - centerY, the bottom ray's
        /// divisor, from being zero.
        /// </summary>
        public int[] GateQuadtreeWithHingeS4BottomRight(int[] src_id, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin) {
            if (list_id.Length != list_x.Length || list_id.Length != list_y.Length) throw new ArgumentException("Invalid Parameter", "list_id");
            if (list_id.Length == 0) return new int[0];
            if (src_id.Length == 0) return new int[0];
            if (centerX == XAxisMax || centerY == YAxisMin) throw new ArgumentException("Invalid Parameter", "Center on the GraphParameter");
            if (CrossXAxisBottom == XAxisMax || YAxisMin == CrossYAxisRight) return new int[0];

            int[] index = GetIndex3(src_id, list_id);
            int[] result;
            // centerY == CrossYAxisRight goes to the Center helper, which skips the right ray
            // because its divisor would be zero.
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
                    YAxisMin);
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
                    YAxisMin);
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
                    YAxisMin);

            return result;
        }
        /// <summary>
        /// Each list_id entry found in src_id is recorded in list_id order. If src_id has IDs
        /// missing from list_id, they are left out and the result is shorter.
        /// </summary>
        private int[] GetIndex(int[] src_id, int[] list_id) {
            int n = 0;

            // index has one slot per parent, and each list_id entry that matches a parent takes a
            // slot. list_id must therefore hold no more matching entries than src_id has elements;
            // otherwise the write throws IndexOutOfRangeException.
            int[] index = new int[src_id.Length];

            // Example: list_id {10, 20, 30, 40} with src_id {40, 20, 99} gives {1, 3}; the order
            // follows list_id and 99 is dropped. The cost is the length of list_id times the
            // length of src_id.
            for (int i = 0; i < list_id.Length; i++) {
                for (int j = 0; j < src_id.Length; j++) {
                    if (list_id[i] == src_id[j]) {
                        index[n] = i;
                        n++;
                        break;
                    }
                }
            }

            // Trimming to n lets callers size their result arrays to the number of parents
            // actually found.
            Array.Resize(ref index, n);
            return index;
        }

        /// <summary>
        /// Finds each position through a dictionary, giving positions in src_id order in time
        /// linear in both lengths.
        /// </summary>
        private int[] GetIndex2(int[] src_id, int[] list_id) {
            // convert to dictionary beforehand
            Dictionary<int, int> map = new Dictionary<int, int>();
            for (int i = 0; i < list_id.Length; ++i) {
                // A duplicate ID keeps the last position; a parent ID that is missing throws
                // KeyNotFoundException.
                map[list_id[i]] = i;
            }

            int[] index = new int[src_id.Length];

            for (int i = 0; i < src_id.Length; ++i) {
                index[i] = map[src_id[i]];
            }

            return index;
        }


        /// <summary>
        /// Example: list_id {10, 20, 30, 40} with src_id {20, 40} gives {1, 3}, and the scan stops
        /// at position 3.
        /// </summary>
        private int[] GetIndex3(int[] src_id, int[] list_id) {
            int[] index = new int[src_id.Length];
            int n = 0;

            // The loop ends when every parent ID is matched, not when list_id runs out, so an
            // unmatched or out-of-order ID throws IndexOutOfRangeException.
            for (int i = 0; n < src_id.Length; i++) {
                // Each list entry is compared only with the next unmatched parent, so the cost is
                // linear in the positions scanned.
                if (src_id[n] == list_id[i]) {
                    index[n] = i;
                    n++;
                }
            }

            return index;
        }

        /// <summary>
        /// Decimal form of the case where the top ray leans right. Example: centre (0, 0), right
        /// ray to (10, 2) and top ray to (5, 10) give b 0.2, c 0, d 2 and e 0. The point (4, 3)
        /// passes, while (4, 9) lies above the top ray.
        /// </summary>
        private int[] GateQuadtreeWithHingeS1TopRightRight(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax) {
            decimal a = (XAxisMax - centerX);
            decimal b = (CrossYAxisRight - centerY) / a;
            decimal c = (XAxisMax * centerY - centerX * CrossYAxisRight) / a;
            decimal d = (YAxisMax - centerY) / (CrossXAxisTop - centerX);
            decimal e = (CrossXAxisTop * centerY - centerX * YAxisMax) / (CrossXAxisTop - centerX);

            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                // r and l are the y values of the right and top rays at the point's x. Both are
                // computed for every point before the region test.
                decimal r = b * (decimal)list_x[ac] + c;
                decimal l = d * (decimal)list_x[ac] + e;
                if (centerX < (decimal)list_x[ac] && (r <= (decimal)list_y[ac]) && ((decimal)list_y[ac] < l)) {
                    result[n] = list_id[ac];
                    n++;
                }
            }
            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }

        /// <summary>
        /// The case where the top ray is vertical: only the right ray's slope k and intercept l are
        /// built, and x must be strictly right of the centre.
        /// </summary>
        private int[] GateQuadtreeWithHingeS1TopRightCenter(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax) {
            decimal div = XAxisMax - centerX;
            decimal k = (CrossYAxisRight - centerY) / (XAxisMax - centerX);
            decimal l = (XAxisMax * centerY - centerX * CrossYAxisRight) / (XAxisMax - centerX);

            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                decimal t = k * (decimal)list_x[ac] + l;

                if (centerX < (decimal)list_x[ac] && (t <= (decimal)list_y[ac])) {
                    result[n] = list_id[ac];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }
        /// <summary>
        /// The case where the top ray leans left. Right of the centre, a point must be on or above
        /// the right ray; at or left of the centre, strictly above the top ray.
        /// </summary>
        private int[] GateQuadtreeWithHingeS1TopRightLeft(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisTop, decimal XAxisMax, decimal YAxisMax) {
            decimal a = (XAxisMax - centerX);
            decimal b = (CrossYAxisRight - centerY) / a;
            decimal c = (XAxisMax * centerY - centerX * CrossYAxisRight) / a;
            decimal d = (YAxisMax - centerY) / (CrossXAxisTop - centerX);
            decimal e = (CrossXAxisTop * centerY - centerX * YAxisMax) / (CrossXAxisTop - centerX);

            int[] result = new int[index.Length];
            int n = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];

                decimal r = b * (decimal)list_x[ac] + c;
                decimal l = d * (decimal)list_x[ac] + e;
                if (centerX < (decimal)list_x[ac] && (r <= (decimal)list_y[ac])) {
                    result[n] = list_id[ac];
                    n++;
                } else if ((decimal)list_x[ac] <= centerX && (l < (decimal)list_y[ac])) {
                    result[n] = list_id[ac];
                    n++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, n);

            return result;
        }

        /// <summary>
        /// The case where the left ray climbs to the left. Both rays are x in terms of y, and a
        /// point above the centre passes when it lies between them. With centre (5, 5), the top ray
        /// to (3, 10) and the left ray to (0, 8), the limits at y 6 are 3.33 and 4.6.
        /// </summary>
        private int[] GateQuadtreeWithHingeS2TopLeftHigh(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax) {
            decimal div = YAxisMax - centerY;
            decimal k = (CrossXAxisTop - centerX) / div;
            decimal l = (YAxisMax * centerX - centerY * CrossXAxisTop) / div;
            decimal m = (XAxisMin - centerX) / (CrossYAxisLeft - centerY);
            decimal n = (CrossYAxisLeft * centerX - centerY * XAxisMin) / (CrossYAxisLeft - centerY);

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];

                decimal t = k * (decimal)list_y[ac] + l;
                decimal o = m * (decimal)list_y[ac] + n;

                if (centerY < (decimal)list_y[ac] && ((decimal)list_x[ac] <= t) && (o < (decimal)list_x[ac])) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //不要な要素を削除
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the left ray is horizontal. Only the top ray is built, and points above
        /// the centre pass when they are on or left of it.
        /// </summary>
        private int[] GateQuadtreeWithHingeS2TopLeftCenter(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax) {
            decimal div = YAxisMax - centerY;
            decimal k = (CrossXAxisTop - centerX) / div;
            decimal l = (YAxisMax * centerX - centerY * CrossXAxisTop) / div;
            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                decimal t = k * (decimal)list_y[ac] + l;

                if (centerY < (decimal)list_y[ac] && ((decimal)list_x[ac] <= t)) {
                    result[r] = list_id[ac];
                    r++;
                }

            }

            //不要な要素を削除
            Array.Resize(ref result, r);

            return result;
        }



        /// <summary>
        /// The case where the left ray falls to the left. Above the centre, the top ray bounds x
        /// from the right; at or below the centre, the left ray does, strictly. div is reassigned
        /// to the left ray's divisor after k and l.
        /// </summary>
        private int[] GateQuadtreeWithHingeS2TopLeftLow(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisTop, decimal XAxisMin, decimal YAxisMax) {
            decimal div = YAxisMax - centerY;
            decimal k = (CrossXAxisTop - centerX) / div;
            decimal l = (YAxisMax * centerX - centerY * CrossXAxisTop) / div;
            div = CrossYAxisLeft - centerY;
            decimal m = (XAxisMin - centerX) / div;
            decimal n = (CrossYAxisLeft * centerX - centerY * XAxisMin) / div;

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];

                decimal t = k * (decimal)list_y[ac] + l;

                decimal o = m * (decimal)list_y[ac] + n;
                //t = k * y + l => x = t
                if (centerY < (decimal)list_y[ac] && ((decimal)list_x[ac] <= t)) {
                    result[r] = list_id[ac];
                    r++;
                }
                //o = m * y + n => x = o
                else if ((decimal)list_y[ac] <= centerY && ((decimal)list_x[ac] < o)) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }





        /// <summary>
        /// The case where the bottom ray runs down and to the right. Left of the centre, a point
        /// must be on or below the left ray; from the centre rightwards, strictly below the bottom
        /// ray. With centre (5, 5), the left ray to (0, 2) and the bottom ray to (8, 0), both (2,
        /// 3) and (6, 3) pass.
        /// </summary>
        private int[] GateQuadtreeWithHingeS3BottomLeftRight(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin) {
            decimal k = (CrossYAxisLeft - centerY) / (XAxisMin - centerX);
            decimal l = (XAxisMin * centerY - centerX * CrossYAxisLeft) / (XAxisMin - centerX);
            decimal m = (YAxisMin - centerY) / (CrossXAxisBottom - centerX);
            decimal n = (CrossXAxisBottom * centerY - centerX * YAxisMin) / (CrossXAxisBottom - centerX);

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                decimal t = k * (decimal)list_x[ac] + l;
                decimal o = m * (decimal)list_x[ac] + n;
                if ((decimal)list_x[ac] < centerX && ((decimal)list_y[ac] <= t)) {
                    result[r] = list_id[ac];
                    r++;
                } else if (centerX <= (decimal)list_x[ac] && ((decimal)list_y[ac] < o)) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the bottom ray is vertical. Only the left ray is built, and x must be
        /// strictly left of the centre.
        /// </summary>
        private int[] GateQuadtreeWithHingeS3BottomLefttCenter(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin) {
            decimal k = (CrossYAxisLeft - centerY) / (XAxisMin - centerX);
            decimal l = (XAxisMin * centerY - centerX * CrossYAxisLeft) / (XAxisMin - centerX);

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                decimal t = k * (decimal)list_x[ac] + l;

                if ((decimal)list_x[ac] < centerX && ((decimal)list_y[ac] <= t)) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the bottom ray runs down and to the left. Only points left of the centre
        /// pass: on or below the left ray and strictly above the bottom ray.
        /// </summary>
        private int[] GateQuadtreeWithHingeS3BottomLeftLeft(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisLeft, decimal CrossXAxisBottom, decimal XAxisMin, decimal YAxisMin) {
            decimal k = (CrossYAxisLeft - centerY) / (XAxisMin - centerX);
            decimal l = (XAxisMin * centerY - centerX * CrossYAxisLeft) / (XAxisMin - centerX);
            decimal m = (YAxisMin - centerY) / (CrossXAxisBottom - centerX);
            decimal n = (CrossXAxisBottom * centerY - centerX * YAxisMin) / (CrossXAxisBottom - centerX);

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                decimal t = k * (decimal)list_x[ac] + l;
                decimal o = m * (decimal)list_x[ac] + n;

                if ((decimal)list_x[ac] < centerX && ((decimal)list_y[ac] <= t) && (o < (decimal)list_y[ac])) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the right ray climbs to the right. Below the centre, a point must be on
        /// or right of the bottom ray; at or above the centre, strictly right of the right ray.
        /// With the bottom ray from (5, 5) to (7, 0), the ray sits at x 6.2 at y 2.
        /// </summary>
        private int[] GateQuadtreeWithHingeS4BottomRightHigh(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin) {
            decimal k = (CrossXAxisBottom - centerX) / (YAxisMin - centerY);
            decimal l = (YAxisMin * centerX - centerY * CrossXAxisBottom) / (YAxisMin - centerY);
            decimal m = (XAxisMax - centerX) / (CrossYAxisRight - centerY);
            decimal n = (CrossYAxisRight * centerX - centerY * XAxisMax) / (CrossYAxisRight - centerY);

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                decimal t = k * (decimal)list_y[ac] + l;
                decimal o = m * (decimal)list_y[ac] + n;
                if ((decimal)list_y[ac] < centerY && (t <= (decimal)list_x[ac])) {
                    result[r] = list_id[ac];
                    r++;
                } else if (centerY <= (decimal)list_y[ac] && (o < (decimal)list_x[ac])) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }

        /// <summary>
        /// The case where the right ray is horizontal. Only the bottom ray is built, and y must be
        /// strictly below the centre.
        /// </summary>
        private int[] GateQuadtreeWithHingeS4BottomRightCenter(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin) {
            decimal k = (CrossXAxisBottom - centerX) / (YAxisMin - centerY);
            decimal l = (YAxisMin * centerX - centerY * CrossXAxisBottom) / (YAxisMin - centerY);

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];
                decimal t = k * (decimal)list_y[ac] + l;
                if ((decimal)list_y[ac] < centerY && (t <= (decimal)list_x[ac])) {
                    result[r] = list_id[ac];
                    r++;
                }
            }

            //Truncate surplus elements
            Array.Resize(ref result, r);

            return result;
        }


        /// <summary>
        /// The case where the right ray falls to the right. Only points below the centre pass,
        /// between the bottom ray (inclusive) and the right ray (exclusive). With centre (5, 5),
        /// the bottom ray to (7, 0) and the right ray to (10, 2), x must lie in [5.8, 8.33) at y 3.
        /// </summary>
        private int[] GateQuadtreeWithHingeS4BottomRightLow(int[] index, int[] list_id, double[] list_x, double[] list_y, decimal centerX, decimal centerY, decimal CrossYAxisRight, decimal CrossXAxisBottom, decimal XAxisMax, decimal YAxisMin) {
            decimal k = (CrossXAxisBottom - centerX) / (YAxisMin - centerY);
            decimal l = (YAxisMin * centerX - centerY * CrossXAxisBottom) / (YAxisMin - centerY);
            decimal m = (XAxisMax - centerX) / (CrossYAxisRight - centerY);
            decimal n = (CrossYAxisRight * centerX - centerY * XAxisMax) / (CrossYAxisRight - centerY);

            int[] result = new int[index.Length];
            int r = 0;

            for (int i = 0; i < index.Length; i++) {
                int ac = index[i];

                decimal t = k * (decimal)list_y[ac] + l;
                decimal o = m * (decimal)list_y[ac] + n;
                if ((decimal)list_y[ac] < centerY && (t <= (decimal)list_x[ac]) && ((decimal)list_x[ac] < o)) {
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
