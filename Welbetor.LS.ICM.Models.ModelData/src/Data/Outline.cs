/*
 * Holds a pixel region as closed outline contours with hole contours inside a width×height box,
 * and turns it into WPF geometry, thick contour pixel lists or a filled binary mask. Contours are
 * vertex lists whose consecutive points are joined by horizontal, vertical or 45° steps, including
 * the step from the last point back to the first. GetInstanceFromBinary enforces this and the box
 * bounds, and the raster walkers rely on it to land exactly on each vertex. The lazy properties
 * build ObjectOutline, MinRect, ContourPoints and RegionImage on first read and then keep them.
 * Rasterising draws into a zeroed unmanaged byte buffer padded on every side and copies the
 * unpadded window out. SetStream writes the layout GetInstanceFromBinary reads, and Sizeof counts
 * it using PointInt.Sizeof() per point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Models.ModelData.Data
{
    /// <summary>
    /// Point coordinates are relative to the region box; LocationBaseX and LocationBaseY are stored
    /// and serialized, but no member here applies them to geometry or images.
    /// </summary>
    public class Outline
    {
        /// <summary>
        /// Added to every vertex coordinate in ToLineFigures, so a path through integer pixel
        /// indices runs through pixel centres. Because it is static and public, changing it shifts
        /// all geometry built afterwards, while an ObjectOutline already cached keeps the old
        /// offset.
        /// </summary>
        public static double PathPixelToPointOffset = 0.5;

        /// <summary>
        /// 画像処理用定数
        /// </summary>
        const byte TRUE = 1;
        /// <summary>
        /// Byte states in the raster work buffers: FALSE is untouched background, TRUE is a contour
        /// or filled pixel, and OUTER marks a neighbour on the barrier side of a contour, where the
        /// row fill in GetOutlineImage stops.
        /// </summary>
        const byte FALSE = 0;
        const byte OUTER = 255;
        /// <summary>
        /// Chooses which side of the travel direction SetContour marks with OUTER; the values 1 and
        /// -1 are used directly as a sign multiplier on the neighbour offsets of straight and
        /// diagonal runs.
        /// </summary>
        enum SetContourMode
        {
            OUTER = 1,
            INNTER = -1
        }

        #region 内部変数
        private int locationBaseX;
        private int locationBaseY;
        private int width;
        private int height;
        /// <summary>
        /// Stored as read or set; nothing here recomputes it from the contours.
        /// </summary>
        private int area;
        /// <summary>
        /// objectOutline, minRect, contourPoints and regionImage are filled on the first read of
        /// their properties; assigning Width, Height, OutlinePoints or HolesPoints later does not
        /// clear them.
        /// </summary>
        private GeometryGroup objectOutline;
        private RectangleGeometry minRect;
        private List<PointInt[]> outlinePoints = new List<PointInt[]>();
        /// <summary>
        /// holesPoints[i] holds the hole contours of outline i. The rasterisers index it by outline
        /// position, so it needs at least as many entries as outlinePoints.
        /// </summary>
        private List<List<PointInt[]>> holesPoints = new List<List<PointInt[]>>();
        private List<PointInt> contourPoints;
        private BitArray regionImage;
        #endregion

        #region プロパティ定義
        /// <summary>
        /// 位置オフセットX[pixel]
        /// </summary>
        public int LocationBaseX { get => locationBaseX; set => locationBaseX = value; }
        /// <summary>
        /// 位置オフセットY[pixel]
        /// </summary>
        public int LocationBaseY { get => locationBaseY; set => locationBaseY = value; }
        /// <summary>
        /// 幅[pixel]
        /// </summary>
        public int Width { get => width; set => width = value; }
        /// <summary>
        /// レンジ[pixel]
        /// </summary>
        public int Height { get => height; set => height = value; }
        /// <summary>
        /// 面積[pixel^2]
        /// </summary>
        public int Area { get => area; set => area = value; }
        /// <summary>
        /// 最小包含矩形の面積[pixel^2]
        /// </summary>
        public int MinRectangleArea { get => width * height; }
        /// <summary>
        /// オブジェクト外形
        /// </summary>
        public GeometryGroup ObjectOutline
        {
            get
            {
                if (objectOutline == null)
                {
                    objectOutline = MakeGeometryGroup(outlinePoints, holesPoints);
                }
                return objectOutline;
            }
        }
        /// <summary>
        /// 欠陥の輪郭点群
        /// </summary>
        public List<PointInt[]> OutlinePoints { get => outlinePoints; set => outlinePoints = value; }
        /// <summary>
        /// 欠陥部の空洞の輪郭点群
        /// </summary>
        public List<List<PointInt[]>> HolesPoints { get => holesPoints; set => holesPoints = value; }
        /// <summary>
        /// オブジェクトの最小包含矩形
        /// </summary>
        public RectangleGeometry MinRect
        {
            get
            {
                if (minRect == null)
                {
                    // The rectangle sits at the origin in region-local coordinates, not at
                    // LocationBaseX/Y.
                    minRect = MakeMinRectangle(width, height);
                }
                return minRect;
            }
        }
        /// <summary>
        /// 輪郭点座標
        /// </summary>
        public List<PointInt> ContourPoints
        {
            get
            {
                if (contourPoints == null)
                {
                    // Thickness 1 gives exactly the pixels on the contour segments and vertices,
                    // with no widening.
                    contourPoints = GetContourPoints_Base(1);
                }
                return contourPoints;
            }
        }
        /// <summary>
        /// 欠陥領域を2値表示する画像（Xサイズ×Yサイズ）
        /// </summary>
        public BitArray RegionImage
        {
            get
            {
                if (regionImage == null)
                {
                    // GetOutlineImage returns null when width or height is 0, so in that case this
                    // stays null and is recomputed on every read.
                    regionImage = GetOutlineImage();
                }
                return regionImage;
            }
        }
        #endregion

        #region オブジェクト生成
        /// <summary>
        /// Each contour becomes its own PathGeometry. Under the EvenOdd rule, a hole lying inside
        /// an outline is covered twice and so is left unfilled. Freezing makes the group read-only,
        /// so the cached ObjectOutline cannot be altered by callers.
        /// </summary>
        public GeometryGroup MakeGeometryGroup(List<PointInt[]> outerFrames, List<List<PointInt[]>> innerFrames)
        {
            var converter = new PathFigureCollectionConverter();
            var geometryGroup = new GeometryGroup { FillRule = FillRule.EvenOdd };

            foreach (var outer in outerFrames)
            {
                geometryGroup.Children.Add(new PathGeometry { Figures = (PathFigureCollection)converter.ConvertFromString(ToLineFigures(outer)) });
            }
            foreach (var innners in innerFrames)
            {
                foreach (var inner in innners)
                {
                    geometryGroup.Children.Add(new PathGeometry { Figures = (PathFigureCollection)converter.ConvertFromString(ToLineFigures(inner)) });
                }
            }

            geometryGroup.Freeze();
            return geometryGroup;
        }

        /// <summary>
        /// Same assembly as the point overload, but each string must already be WPF path markup; it
        /// is parsed as is, without the pixel-centre offset.
        /// </summary>
        public GeometryGroup MakeGeometryGroup(List<string> outerFrames, List<List<string>> innerFrames)
        {
            var converter = new PathFigureCollectionConverter();
            var geometryGroup = new GeometryGroup { FillRule = FillRule.EvenOdd };

            foreach (var outer in outerFrames)
            {
                geometryGroup.Children.Add(new PathGeometry { Figures = (PathFigureCollection)converter.ConvertFromString(outer) });
            }
            foreach (var innners in innerFrames)
            {
                foreach (var inner in innners)
                {
                    geometryGroup.Children.Add(new PathGeometry { Figures = (PathFigureCollection)converter.ConvertFromString(inner) });
                }
            }

            geometryGroup.Freeze();
            return geometryGroup;
        }

        /// <summary>
        /// Formats a closed polyline as path markup. With the default offset, points
        /// (2,3),(5,3),(5,6) give "M2.5,3.5 L 5.5,3.5 5.5,6.5 Z"; the Z closes the figure back to
        /// the first vertex.
        /// </summary>
        private static string ToLineFigures(PointInt[] points)
        {
            if (points == null || (points.Length==0))
            {
                return "";
            }
            StringBuilder builder = new StringBuilder();

            /* ポイント数が１の場合 */
            PointInt[] points1 = points;
            // A single-point contour is replaced by the four corners (0,0),(1,0),(1,1),(0,1),
            // whatever that point's own coordinates are.
            if (points.Length == 1)
            {
                points1 = new PointInt[]{ new PointInt() { X = 0, Y = 0 }, 
                    new PointInt() { X = 1, Y = 0 },
                    new PointInt() { X = 1, Y = 1 },
                    new PointInt() { X = 0, Y = 1 } };
            }
            builder.Append("M" + (points1[0].X + PathPixelToPointOffset).ToString() + "," + (points1[0].Y + PathPixelToPointOffset).ToString());
            builder.Append(" L");
            for (int i = 1; i < points1.Length; i++)
            {
                builder.Append(" " + (points1[i].X + PathPixelToPointOffset).ToString() + "," + (points1[i].Y + PathPixelToPointOffset).ToString());
            }
            builder.Append(" Z");

            return builder.ToString();
        }

        /// <summary>
        /// 最小包含矩形を作るメソッド
        /// </summary>
        public RectangleGeometry MakeMinRectangle(int width, int height)
        {
            var minRect = new RectangleGeometry { Rect = new Rect(0, 0, width, height) };
            minRect.Freeze();
            return minRect;
        }
        #endregion

        #region オブジェクト外形に対する画像操作
        /// <summary>
        /// 欠陥情報が持つ輪郭点座標を返す．
        /// </summary>
        /// <returns>輪郭点座標</returns>
        public List<PointInt> GetContourPoints(int thickness)
        {
            List<PointInt> result;
            // Thickness 1 is served by the ContourPoints property cache. Any other thickness uses
            // a one-entry cache, so alternating between two thicknesses other than 1 rebuilds the
            // list on every call.
            if (thickness == cacheThichness && contourPointsCache != null)
            {
                result = contourPointsCache;
            }
            else if (thickness == 1)
            {
                result = ContourPoints;
            }
            else
            {
                result = GetContourPoints_Base(thickness);
                cacheThichness = thickness;
                contourPointsCache = result;
            }
            return result;
        }

        /// <summary>
        /// Thickness and list of the one-entry cache used by GetContourPoints; -1 means nothing is
        /// cached yet.
        /// </summary>
        private int cacheThichness = -1;
        private List<PointInt> contourPointsCache;

        /// <summary>
        /// 指定した太さの欠陥輪郭点座標リストを取得
        /// </summary>
        /// <param name="thickness">輪郭線の太さ</param>
        unsafe private List<PointInt> GetContourPoints_Base(int thickness)
        {
            // The buffer is padded by thickness-1 on each side, the farthest a stamp reaches from
            // a contour pixel. For example, thickness 3 on a 10×5 region gives halfOffset 2 and a
            // 14×9 buffer of 126 bytes.
            var selfOffset = (thickness - 1) * 2;
            var halfOffset = selfOffset / 2;
            // checked makes oversized dimensions throw OverflowException instead of wrapping to a
            // too-small allocation.
            var resizedWidth = checked(width + selfOffset);
            var resizedHeight = checked(height + selfOffset);

            var imageSize = checked(resizedWidth * resizedHeight);
            // AllocHGlobal does not zero the memory, hence the explicit FALSE fill that follows.
            var ptr = Marshal.AllocHGlobal(imageSize);
            var imagePointer = (byte*)ptr.ToPointer();
            for (int i = 0; i < imageSize; i++)
                imagePointer[i] = FALSE;
            // Outlines and holes are drawn the same way here, both as widened lines; nothing is
            // filled.
            for (int i = 0; i < outlinePoints.Count; i++)
            {
                // 外周部欠陥フラグ画像の作成
                GetCheckPointFromContour(outlinePoints[i], imagePointer, resizedWidth, resizedHeight, thickness, halfOffset, halfOffset);
                foreach (var holeContour in holesPoints[i])        // 穴の処理
                {
                    GetCheckPointFromContour(holeContour, imagePointer, resizedWidth, resizedHeight, thickness, halfOffset, halfOffset);
                }
            }

            var result = new List<PointInt>();
            // Only the unpadded window is read back, so widening that spills past the region
            // border is dropped and the returned coordinates are region-local, in row-major order.
            for (int y = 0; y < height; y++)
            {
                var tmpPtr = imagePointer + ((y + halfOffset) * resizedWidth) + halfOffset;
                for (int x = 0; x < width; x++)
                {
                    if (*tmpPtr == TRUE)
                    {
                        result.Add(new PointInt() { X = x, Y = y });
                    }
                    tmpPtr++;
                }
            }
            Marshal.FreeHGlobal(ptr);

            return result;
        }

        /// <summary>
        /// Draws one closed contour widened by dilateSize into the buffer; width here is the padded
        /// row stride, not the field. Each vertex gets a diamond stamp, and each step along a
        /// segment gets a strip of frameSize pixels laid across the direction of travel.
        /// </summary>
        private unsafe void GetCheckPointFromContour(PointInt[] contourList, byte* imagePointer, int width, int height, int dilateSize, int offsetWidth, int offsetHeight)
        {
            if (contourList.Length == 0)
            {
                return;
            }
            // For dilateSize 2: frameSize is 3 and halfOffset is 1. yofs becomes {-1,0,1}, a
            // horizontal strip as pointer offsets, and yofs2 becomes {-w,0,w}, a vertical strip.
            // wide becomes {-w,-1,0,1,w}, the diamond of radius 1. With dilateSize 1, all three
            // shrink to the single offset 0.
            var frameSize = (dilateSize - 1) * 2 + 1;
            var halfOffset = frameSize / 2;
            int[] yofs = new int[frameSize];
            int[] yofs2 = new int[frameSize];
            List<int> wide = new List<int>();
            // Row r of the diamond has half-width halfOffset-|r-halfOffset|, so wide collects
            // every offset within city-block distance halfOffset of the centre.
            for (int r = 0; r < frameSize; r++)         // 単一点から生成する矩形領域の高さ方向配列
            {
                yofs[r] = r - halfOffset;
                yofs2[r] = yofs[r] * width;
                int offset = halfOffset - Math.Abs(r - halfOffset);
                for (int n = 0; n < offset * 2 + 1; n++)
                {
                    wide.Add((r - halfOffset) * width + n - offset);
                }
            }

            PointInt Point1 = contourList.First();
            // offsetWidth and offsetHeight shift region coordinates into the padded buffer.
            byte* checkPointer = imagePointer + ((Point1.Y + offsetHeight) * width) + Point1.X + offsetWidth;
            if (contourList.Length == 1)
            {
                foreach (var item in wide)
                {
                    checkPointer[item] = TRUE;
                }

                return;
            }

            // Looping up to Length inclusive reads index Length % Length = 0 last, which draws the
            // closing segment back to the first point.
            var beginIndex = (contourList.Length > 1) ? contourList.Length + 1 : contourList.Length;
            for (int i = 1; i < beginIndex; i++)
            {
                PointInt Point2 = contourList[i % contourList.Length];       // 主走査
                var xdiff = Point2.X - Point1.X;
                var ydiff = Point2.Y - Point1.Y;
                // Only the sign of each difference is used. A repeated vertex gives a zero pair,
                // so ofs is 0 and every walk loop is skipped, leaving just the diamond.
                int horizontal = (xdiff == 0) ? 0 : ((xdiff > 0) ? 1 : -1);
                int vertical = (ydiff == 0) ? 0 : ((ydiff > 0) ? 1 : -1);

                var ofs = (vertical * width) + horizontal;
                // Addr1 and Addr2 track the current X and Y coordinates and serve only to detect
                // arrival at Point2.
                int Addr1 = Point1.X, Addr2 = Point1.Y;
                foreach (var item in wide)
                {
                    checkPointer[item] = TRUE;
                }
                Addr1 += horizontal;
                Addr2 += vertical;
                checkPointer += ofs;
                // Vertical moves stamp the horizontal strip yofs and horizontal moves stamp the
                // vertical strip yofs2, so the line gets its thickness across the travel
                // direction. The walk stops on reaching Point2, which is then stamped as the next
                // segment's starting vertex.
                if (horizontal == 0)
                {
                    while (Addr2 != Point2.Y)
                    {
                        foreach (var item in yofs)
                        {
                            checkPointer[item] = TRUE;
                        }
                        Addr2 += vertical;
                        checkPointer += ofs;
                    }
                }
                else if (vertical == 0)
                {
                    while (Addr1 != Point2.X)
                    {
                        foreach (var item in yofs2)
                        {
                            checkPointer[item] = TRUE;
                        }
                        Addr1 += horizontal;
                        checkPointer += ofs;
                    }
                }
                else if (horizontal * vertical == 1)
                {
                    // Down-right and up-left moves use the horizontal strip, and the other
                    // diagonals use the vertical one. CheckContour's equal |dx| and |dy| make both
                    // coordinates reach Point2 on the same step.
                    while ((Addr1 != Point2.X) && (Addr2 != Point2.Y))
                    {
                        foreach (var item in yofs)
                        {
                            checkPointer[item] = TRUE;
                        }
                        Addr1 += horizontal;
                        Addr2 += vertical;
                        checkPointer += ofs;
                    }
                }
                else
                {
                    while ((Addr1 != Point2.X) && (Addr2 != Point2.Y))
                    {
                        foreach (var item in yofs2)
                        {
                            checkPointer[item] = TRUE;
                        }
                        Addr1 += horizontal;
                        Addr2 += vertical;
                        checkPointer += ofs;
                    }
                }

                Point1 = Point2;
            }
        }

        #region 領域画像生成
        /// <summary>
        /// 欠陥位置、形状情報から2値画像を生成して返す
        /// </summary>
        /// <returns>欠陥領域を示す2値画像</returns>
        unsafe public BitArray GetOutlineImage()
        {
            if (width * height == 0)         // widthやheightが0になることが稀にある。実際ＳＤＢを見るとheader行のみのファイルが存在。
            {
                return null;
            }
            // Only the RegionImage property stores the result, so direct calls made before that
            // property is read rebuild the image each time.
            if (regionImage != null)
            {
                return regionImage;
            }
            // One pixel of padding is enough because SetContour writes at most one pixel beyond a
            // contour point, including the ±1 and ±width neighbours.
            var selfOffset = 2;
            var HalfOffset = selfOffset / 2;
            var resizedWidth = checked(width + selfOffset);
            var resizedHeight = checked(height + selfOffset);

            var imageSize = checked(resizedWidth * resizedHeight);
            var ptr = Marshal.AllocHGlobal(imageSize);
            var imagePointer = (byte*)ptr.ToPointer();
            for (int i = 0; i < imageSize; i++)
                imagePointer[i] = FALSE;
            // Outlines are traced in OUTER mode and holes in the mirrored INNTER mode, so relative
            // to travel direction, the barrier marks of holes fall on the opposite side from those
            // of outlines.
            for (int i = 0; i < outlinePoints.Count; i++)
            {
                // 外周部欠陥フラグ画像の作成
                SetContour(outlinePoints[i], imagePointer, resizedWidth, resizedHeight, HalfOffset, HalfOffset, SetContourMode.OUTER);
                foreach (var holeContour in holesPoints[i])        // 穴の処理
                {
                    SetContour(holeContour, imagePointer, resizedWidth, resizedHeight, HalfOffset, HalfOffset, SetContourMode.INNTER);
                }
            }

            // Bits are row-major, at index y*width+x.
            var result = new BitArray(width * height, false);
            for (int y = 0; y < height; y++)
            {
                var xComp = y * width;
                var tmpPtr = imagePointer + ((y + HalfOffset) * resizedWidth) + HalfOffset;
                for (int x = 0; x < width; x++)
                {
                    // The fill runs left to right: a FALSE pixel right of a TRUE one becomes TRUE
                    // and carries the run on, while an OUTER pixel, being neither TRUE nor FALSE,
                    // ends it. For example, with contour pixels at x=2 and x=6 and OUTER at x=7,
                    // pixels 3 to 5 are filled and the run stops at 7, giving bits 2 through 6.
                    if (*(tmpPtr - 1) == TRUE && *(tmpPtr) == FALSE)
                    {
                        *tmpPtr = TRUE;
                        result.Set(xComp + x, true);
                    }
                    else if (*tmpPtr == TRUE)
                    {
                        result.Set(xComp + x, true);
                    }
                    tmpPtr++;
                }
            }
            Marshal.FreeHGlobal(ptr);
            return result;
        }

        /// <summary>
        /// Sets the contour pixels TRUE and marks neighbours on one side of the travel direction
        /// with OUTER. Screen coordinates are used, with y growing downward. OUTER mode marks the
        /// left-hand side: above a rightward run, right of a downward run. INNTER mode marks the
        /// right-hand side.
        /// </summary>
        unsafe private void SetContour(PointInt[] contourList, byte* imagePointer, int width, int height, int offsetWidth, int offsetHeight, SetContourMode contourMode)
        {
            /*
             * 静的キャッシュ構造とこの関数（＋α）の処理方法を変えれば超高速化処理ができますが、
             * 動的生成される8方向の移動矩形の一部を欠陥２値画像に対して落としていくので、
             * 移動矩形自体を事前に固定のテンプレートして定義しておくことができないのが難点です。
             * 移動矩形を限定すれば可能ですけど、そこまでして超高速化してもこの関数以外の処理が
             * ボトルネックになるため、この関数に含まれる形態学処理を高速化したことによるメリットが
             * あまり見当たりません。
             */
            if (contourList.Length == 0)
            {
                return;
            }
            var Point1 = contourList.First();
            unsafe // using unsafe method
            {
                var checkPointer = imagePointer + ((Point1.Y + offsetHeight) * width) + Point1.X + offsetWidth;
                // A lone point becomes TRUE; in OUTER mode its four edge neighbours also become
                // barriers, while INNTER mode marks nothing else.
                if (contourList.Length == 1)
                {
                    *checkPointer = TRUE;
                    if (contourMode == SetContourMode.OUTER)
                    {
                        *(checkPointer - 1) = OUTER;
                        *(checkPointer + 1) = OUTER;
                        *(checkPointer - width) = OUTER;
                        *(checkPointer + width) = OUTER;
                    }
                    return;
                }

                int[] aroundIndex;
                byte[,] indexArray;
                // indexArray[h+1,v+1] turns a step into an 8-direction code. In OUTER mode the
                // codes are 0 right, 1 up-right, 2 up, 3 up-left, 4 left, 5 down-left, 6 down and
                // 7 down-right, with up meaning y-1. aroundIndex is ordered so that position
                // (11-code)%8 holds the neighbour in that direction. The INNTER tables are the
                // same with up and down swapped, which mirrors every turn.
                if (contourMode == SetContourMode.OUTER)
                {
                    aroundIndex = new int[] { -width - 1, -width, -width + 1, 1, width + 1, width, width - 1, -1 };
                    indexArray = new byte[,] { { 3, 4, 5 }, { 2, OUTER, 6 }, { 1, 0, 7 } };
                    *(checkPointer - 1) = OUTER;
                    *(checkPointer - width) = OUTER;
                }
                else
                {
                    aroundIndex = new int[] { width - 1, width, width + 1, 1, -width + 1, -width, -width - 1, -1 };
                    indexArray = new byte[,] { { 5, 4, 3 }, { 6, OUTER, 2 }, { 7, 0, 1 } };
                    *(checkPointer + width) = OUTER;
                }

                // The trace starts as if it had arrived moving right (code 0), matching the
                // first-point marks set above: left and above in OUTER mode, below in INNTER mode.
                int horizontal = 1, vertical = 0;
                byte iBefore = indexArray[horizontal + 1, vertical + 1];
                // As in GetCheckPointFromContour, the last pass wraps to index 0 to close the
                // contour.
                int loopEnd = (contourList.Length > 1) ? (contourList.Length + 1) : contourList.Length;
                for (int i = 1; i < loopEnd; i++)
                {
                    PointInt Point2 = contourList[i % contourList.Length];       // 主走査
                    var xdiff = Point2.X - Point1.X;
                    var ydiff = Point2.Y - Point1.Y;
                    horizontal = (xdiff == 0) ? 0 : ((xdiff > 0) ? 1 : -1);
                    vertical = (ydiff == 0) ? 0 : ((ydiff > 0) ? 1 : -1);

                    var ofs = (vertical * width) + horizontal;
                    var iEnd = indexArray[horizontal + 1, vertical + 1];
                    int Addr1 = Point1.X, Addr2 = Point1.Y;
                    *checkPointer = TRUE;
                    // AfterIndex is the code pointing back along the incoming step; 4 maps to 8,
                    // which is the same direction as 0. EndIndex counts codes from AfterIndex down
                    // to the outgoing code iEnd, and the loop visits AfterIndex-1 down to iEnd.
                    // For example, in OUTER mode arriving right (0) and leaving up (2) gives
                    // AfterIndex 4 and EndIndex 2, marking the up-left and up neighbours. A
                    // straight run marks three side neighbours plus the forward one, and a
                    // reversal marks all eight.
                    int AfterIndex = (iBefore > 4) ? iBefore - 4 : iBefore + 4;
                    int EndIndex = (iEnd < AfterIndex) ? AfterIndex - iEnd : AfterIndex + 8 - iEnd;
                    int iters = (EndIndex == 0) && (contourMode == SetContourMode.OUTER) ? aroundIndex.Length - 1 : EndIndex - 1;
                    for (int j = 0; j <= iters; j++)
                    {
                        // (12 - AfterIndex + j) % 8 is the position of code AfterIndex-1-j,
                        // because position (11 - code) % 8 holds the neighbour in that direction.
                        // The forward neighbour marked here is set TRUE again once the walk
                        // reaches it.
                        var target = checkPointer + aroundIndex[(12 - AfterIndex + j) % aroundIndex.Length];
                        // This vertex sweep leaves TRUE and already-marked pixels as they are.
                        if (*target == FALSE)
                            *target = OUTER;
                    }
                    Addr1 += horizontal;
                    Addr2 += vertical;
                    checkPointer += ofs;

                    /* オブジェクト外径を示す画像と同じ大きさのポインタを用意することで，
                     *  形態学処理を1つのループで処理できる*/
                    if (horizontal == 0)
                    {
                        // outerPointer runs one pixel beside the walk. In OUTER mode it is the
                        // right neighbour when moving down and the left when moving up; the mode
                        // sign flips this in INNTER mode. Unlike the vertex sweep, it overwrites
                        // whatever is already there.
                        var outerPointer = checkPointer + (vertical * (int)contourMode);
                        while (Addr2 != Point2.Y)
                        {
                            *checkPointer = TRUE;
                            *outerPointer = OUTER;
                            Addr2 += vertical;
                            checkPointer += ofs;
                            outerPointer += ofs;
                        }
                    }
                    else if (vertical == 0)
                    {
                        // In OUTER mode a rightward run marks the row above (checkPointer - width)
                        // and a leftward run marks the row below.
                        var outerPointer = checkPointer - (horizontal * width * (int)contourMode);
                        while (Addr1 != Point2.X)
                        {
                            *checkPointer = TRUE;
                            *outerPointer = OUTER;
                            Addr1 += horizontal;
                            checkPointer += ofs;
                            outerPointer += ofs;
                        }
                    }
                    else
                    {
                        // Down-right and up-left steps mark a horizontal neighbour, and the other
                        // diagonals a vertical one. For example, OUTER down-right marks the pixel
                        // to the right of each step, and OUTER up-right marks the one above.
                        var moveOuter = horizontal * vertical;
                        var outerPointer = (moveOuter == 1) ? checkPointer + (vertical * (int)contourMode) : checkPointer - (horizontal * width * (int)contourMode);
                        while ((Addr1 != Point2.X) && (Addr2 != Point2.Y))
                        {
                            *checkPointer = TRUE;
                            *outerPointer = OUTER;
                            Addr1 += horizontal;
                            Addr2 += vertical;
                            checkPointer += ofs;
                            outerPointer += ofs;
                        }
                    }

                    Point1 = Point2;
                    // The outgoing code becomes the incoming one for the next vertex's sweep.
                    iBefore = iEnd;
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// 特定のストリームからインスタンスを生成
        /// </summary>
        /// <param name="stream">入力ストリーム</param>
        /// <returns>インスタンス生成結果 / null:失敗</returns>
        public static Outline GetInstanceFromBinary(Stream stream)
        {
            // Every field is an Int32, in this order: LocationBaseX, LocationBaseY, Width, Height
            // and Area. Then comes the outline count, followed by each outline's point count and
            // its X,Y pairs. Last comes the hole-group count; each group has a contour count, and
            // each contour a point count and its X,Y pairs. Bad sizes, counts or contours throw
            // InvalidDataException, and a stream that ends early makes BinaryReader throw
            // EndOfStreamException.
            Outline result = new Outline();
            var encoding = UTF8Encoding.UTF8;
            // leaveOpen true leaves the stream with the caller; the Dispose below releases only
            // the reader.
            var binaryReader = new BinaryReader(stream, encoding, true);
            result.LocationBaseX = binaryReader.ReadInt32();
            result.LocationBaseY = binaryReader.ReadInt32();
            result.Width = binaryReader.ReadInt32();
            result.Height = binaryReader.ReadInt32();
            result.Area = binaryReader.ReadInt32();
            // Checked before any contour is read, since CheckContour bounds every point by these
            // sizes. A zero width or height therefore lets only empty contours through.
            if (result.Width < 0 || result.Height < 0)
            {
                throw new InvalidDataException();
            }
            
            {
                var count = ReadCount(binaryReader, 4);
                for (int i = 0; i < count; i++)
                {
                    var pointCount = ReadCount(binaryReader, 8);
                    var contour = new PointInt[pointCount];
                    for (int j = 0; j < pointCount; j++)
                    {
                        contour[j] = new PointInt { X = binaryReader.ReadInt32(), Y = binaryReader.ReadInt32() };
                    }
                    CheckContour(contour, result.Width, result.Height);
                    result.outlinePoints.Add(contour);
                }
            }
            {
                var count = ReadCount(binaryReader, 4);
                for (int i = 0; i < count; i++)
                {
                    var contourListCount = ReadCount(binaryReader, 4);
                    var contours = new List<PointInt[]>();
                    for (int j = 0; j < contourListCount; j++)
                    {
                        var pointCount = ReadCount(binaryReader, 8);
                        var contour = new PointInt[pointCount];
                        for (int k = 0; k < pointCount; k++)
                        {
                            contour[k] = new PointInt { X = binaryReader.ReadInt32(), Y = binaryReader.ReadInt32() };
                        }
                        CheckContour(contour, result.Width, result.Height);
                        contours.Add(contour);
                    }
                    result.holesPoints.Add(contours);
                }
            }
            binaryReader.Dispose();
            return result;
        }

        /// <summary>
        /// itemSize is the fewest bytes each counted item can occupy: 8 for a point (two Int32
        /// values) and 4 for a contour or group (its own count). On a seekable stream, a count
        /// needing more bytes than remain is rejected before any array is allocated; 1000 points
        /// need 8000 bytes, so with 100 bytes left it throws. The long product cannot overflow.
        /// Non-seekable streams get only the negative check.
        /// </summary>
        private static int ReadCount(BinaryReader reader, int itemSize)
        {
            var count = reader.ReadInt32();
            var stream = reader.BaseStream;
            if (count < 0 || (stream.CanSeek && (long)count * itemSize > stream.Length - stream.Position))
            {
                throw new InvalidDataException();
            }
            return count;
        }

        /// <summary>
        /// Every point must lie inside the width×height box. Each step to the next point, including
        /// from last back to first, must be horizontal, vertical or exactly diagonal:
        /// (0,0)-&gt;(3,3) passes and (0,0)-&gt;(3,2) throws. A repeated point passes with dx = dy
        /// = 0. These rules keep the raster walks inside their padded buffers and let diagonal
        /// walks stop exactly on each vertex.
        /// </summary>
        private static void CheckContour(PointInt[] contour, int width, int height)
        {
            for (int i = 0; i < contour.Length; i++)
            {
                var p = contour[i];
                if (p.X < 0 || p.X >= width || p.Y < 0 || p.Y >= height)
                {
                    throw new InvalidDataException();
                }
                var next = contour[(i + 1) % contour.Length];
                // The differences are taken as long so that extreme coordinates in the next point
                // cannot overflow.
                var dx = Math.Abs((long)next.X - p.X);
                var dy = Math.Abs((long)next.Y - p.Y);
                if (dx != 0 && dy != 0 && dx != dy)
                {
                    throw new InvalidDataException();
                }
            }
        }

        /// <summary>
        /// 特定のストリームにインスタンスを長続化
        /// </summary>
        /// <param name="stream">出力先ストリーム</param>
        public void SetStream(Stream stream)
        {
            // Each value is written as four bytes, in the order GetInstanceFromBinary reads them.
            var encoding = UTF8Encoding.UTF8;
            // leaveOpen true, so disposing the writer below leaves the stream open for the caller.
            var binaryWriter = new BinaryWriter(stream, encoding, true);
            binaryWriter.Write(BitConverter.GetBytes(LocationBaseX));
            binaryWriter.Write(BitConverter.GetBytes(LocationBaseY));
            binaryWriter.Write(BitConverter.GetBytes(Width));
            binaryWriter.Write(BitConverter.GetBytes(Height));
            binaryWriter.Write(BitConverter.GetBytes(Area));

            var pointIntSize = PointInt.Sizeof();
            binaryWriter.Write(outlinePoints.Count);
            foreach (var contour in outlinePoints)
            {
                //角ごと(配列ごと）にポイント数を記録し、読み込み時に参照してListのサイズを準備する。
                binaryWriter.Write(contour.Length);
                foreach (var point in contour)
                {
                    binaryWriter.Write(BitConverter.GetBytes(point.X));
                    binaryWriter.Write(BitConverter.GetBytes(point.Y));
                }
            }
            binaryWriter.Write(holesPoints.Count);
            foreach (var contours in holesPoints)
            {
                binaryWriter.Write(contours.Count);
                foreach (var contour in contours)
                {
                    binaryWriter.Write(contour.Length);
                    foreach (var point in contour)
                    {
                        binaryWriter.Write(BitConverter.GetBytes(point.X));
                        binaryWriter.Write(BitConverter.GetBytes(point.Y));
                    }
                }
            }

            // Flush pushes any buffered bytes into the stream before the writer is released.
            binaryWriter.Flush();
            binaryWriter.Dispose();
        }

        /// <summary>
        /// 構造体のバイト数を返す
        /// </summary>
        /// <returns>構造体のバイト数</returns>
        public int Sizeof()
        {
            // Mirrors SetStream's layout: 20 bytes for the five header Int32 values, 4 for each
            // count and PointInt.Sizeof() for each point. One 4-point outline with no hole groups
            // gives 20 + 4 + (4 + 4×size) + 4, which is 64 bytes when PointInt.Sizeof() is 8.
            var length = 20;
            var pointIntSize = PointInt.Sizeof();

            length += 4;    //border数
            foreach (var contour in outlinePoints)
            {
                length += 4 + pointIntSize * contour.Length;
            }
            //元輪郭点配列にはholes外周の書き込みはないので省略。
            length += 4;    //holesのborder数
            foreach (var contours in holesPoints)
            {
                length += 4;
                foreach (var contour in contours)
                {
                    length += 4 + pointIntSize * contour.Length;
                }
            }
            return length;
        }
    }
}
