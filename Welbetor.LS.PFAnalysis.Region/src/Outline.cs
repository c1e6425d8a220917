/*
 * Holds one object's outer contours and their holes as integer vertex lists inside a 0,0-based box
 * of Width by Height, and builds three views from them on demand: a frozen WPF GeometryGroup made
 * from path strings, a list of contour pixels that can be thickened, and a filled region bitmap.
 * The two pixel views draw the contours into a zeroed unmanaged byte buffer padded around the box,
 * scan only the unpadded interior, then free the buffer. outlinePoints and holesPoints are
 * parallel lists, and the holes of outline i sit at holesPoints[i]. The derived views are kept in
 * fields after first use. GetInstanceFromBinary reads, SetStream writes and Sizeof measures the
 * same binary layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Interop;

namespace Welbetor.LS.PFAnalysis.Region
{
    /// <summary>
    /// 測定対象物1個の外形情報を保持するクラス。
    /// </summary>
    public class Outline
    {
        // 真
        private const Byte TRUE = 1;
        // 偽
        private const Byte FALSE = 0;
        // 外輪郭
        private const Byte OUTER = 255;

        // 輪郭座標のリスト。外周座標と内部空洞座標。
        private List<PointInt[]> outlinePoints = new List<PointInt[]>();
        /// <summary>
        /// Parallel to outlinePoints by index: holesPoints[i] holds the hole contours of outline i,
        /// and both bitmap builders read holesPoints[i] for every outline i, so this list needs at
        /// least as many entries as there are outlines.
        /// </summary>
        private List<List<PointInt[]>> holesPoints = new List<List<PointInt[]>>();
        /// <summary>
        /// Position of the box in a larger image. None of the drawing here reads it; YRegion adds
        /// it to box-relative pixels to get absolute ones.
        /// </summary>
        private int locationBaseX;
        private int locationBaseY;
        // 外接矩形
        private int width;
        private int height;
        /// <summary>
        /// Read from and written to the stream as given; nothing here derives it from the contours.
        /// </summary>
        private int area;
        /// <summary>
        /// Cache for ObjectOutline, built on first read; assigning OutlinePoints or HolesPoints
        /// later does not rebuild it.
        /// </summary>
        private GeometryGroup objectOutline;
        /// <summary>
        /// Cache for MinRect, built from width and height on first read and not rebuilt when Width
        /// or Height change afterwards.
        /// </summary>
        private RectangleGeometry minRect;

        // Bitmapの座標に関して。0,0基点の閉領域
        private List<PointInt> contourPoints;
        // 外輪郭ビットマップ
        private BitArray regionImage;
        /// <summary>
        /// Thickness whose pixel list is held in contourPointsCache, with -1 meaning nothing is
        /// held; only one thickness other than 1 is kept at a time.
        /// </summary>
        private int cacheThichness = -1;
        private List<PointInt> contourPointsCache;

        public int LocationBaseX { get => locationBaseX; set => locationBaseX = value; }
        public int LocationBaseY { get => locationBaseY; set => locationBaseY = value; }
        public int Width { get => width; set => width = value; }
        public int Height { get => height; set => height = value; }
        public int Area { get => area; set => area = value; }
        // 外接矩形の面積
        public int MinRectangleArea { get => width * height; }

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
        public List<PointInt[]> OutlinePoints
        {
            get
            {
                return outlinePoints;
            }
            set
            {
                outlinePoints = value;
            }
        }
        public List<List<PointInt[]>> HolesPoints
        {
            get
            {
                return holesPoints;
            }
            set
            {
                holesPoints = value;
            }
        }
        // 外接矩形のパス表現
        public RectangleGeometry MinRect
        {
            get
            {
                if (minRect == null)
                {
                    minRect = MakeMinRectangle(width, height);
                }
                return minRect;
            }
        }

        /// <summary>
        /// Bitmapの座標に関して。0,0基点の閉領域
        /// </summary>
        public List<PointInt> ContourPoints
        {
            get
            {
                if (contourPoints == null)
                {
                    // Thickness 1 gives a brush of a single pixel and no padding, so the list
                    // holds exactly the contour pixels.
                    contourPoints = GetContourPoints_Base(1);
                }
                return contourPoints;
            }
        }
        public BitArray RegionImage
        {
            get
            {
                if (regionImage == null)
                {
                    // GetOutlineImage returns null for a zero-area box, so the field stays null
                    // and the build is tried again on every read.
                    regionImage = GetOutlineImage();
                }
                return regionImage;
            }
        }

        /// <summary>
        /// パス表記に変換したオブジェクトのoutlineを返す。
        /// </summary>
        /// <param name="outerFrames">変換対象</param>
        /// <param name="innerFrames">変換対象</param>
        /// <returns></returns>
        public GeometryGroup MakeGeometryGroup(List<PointInt[]> outerFrames, List<List<PointInt[]>> innerFrames)
        {
            PathFigureCollectionConverter fromString = new PathFigureCollectionConverter();
            // EvenOdd fill makes a hole figure cut out of the outer figure around it, because a
            // point inside both is crossed twice.
            GeometryGroup gg = new GeometryGroup()
            {
                FillRule = FillRule.EvenOdd
            };
            foreach (PointInt[] points in outerFrames)
            {
                PathGeometry pg0x = new PathGeometry();
                // Each contour becomes a closed path string in box coordinates shifted by
                // PathPixelToPointOffset, which the converter parses into one figure.
                pg0x.Figures = (PathFigureCollection)fromString.ConvertFromString(ToLineFigures(points));
                gg.Children.Add(pg0x);
            }
            foreach (List<PointInt[]> holes in innerFrames)
            {
                foreach (PointInt[] points in holes)
                {
                    PathGeometry pg0x = new PathGeometry();
                    pg0x.Figures = (PathFigureCollection)fromString.ConvertFromString(ToLineFigures(points));
                    gg.Children.Add(pg0x);
                }
            }
            // Freezing makes the group read-only, which lets WPF share it across threads.
            gg.Freeze();
            return gg;
        }
        /// <summary>
        /// パス表記に変換したオブジェクトのoutlineを返す。
        /// </summary>
        /// <param name="outerFrames">変換対象</param>
        /// <param name="innerFrames">変換対象</param>
        /// <returns></returns>
        public GeometryGroup MakeGeometryGroup(List<string> outerFrames, List<List<string>> innerFrames)
        {
            // Same build as the PointInt overload, but the caller supplies ready-made path
            // strings, which are parsed as given with no pixel offset added.
            PathFigureCollectionConverter fromString = new PathFigureCollectionConverter();
            GeometryGroup gg = new GeometryGroup()
            {
                FillRule = FillRule.EvenOdd
            };
            foreach (string outerFrame in outerFrames)
            {
                PathGeometry pg0x = new PathGeometry();
                pg0x.Figures = (PathFigureCollection)fromString.ConvertFromString(outerFrame); ;
                gg.Children.Add(pg0x);
            }
            foreach (List<string> holes in innerFrames)
            {
                foreach (string points in holes)
                {
                    PathGeometry pg0x = new PathGeometry();
                    pg0x.Figures = (PathFigureCollection)fromString.ConvertFromString(points);
                    gg.Children.Add(pg0x);
                }
            }
            gg.Freeze();
            return gg;
        }

        /// <summary>
        /// 線表記のパス座標に変換する。
        /// polylineを閉じるのではなく、四角処理する。
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        private static string ToLineFigures(PointInt[] points)
        {
            // Null or empty input gives an empty path string.
            if (points == null || points.Length == 0)
            {
                return "";
            }
            StringBuilder path = new StringBuilder();
            //1点だけの図形は1x1の四角を作ってあげる。
            PointInt[] polygonPoints = points;
            // A single point is replaced by the fixed four corners below, so the figure is a
            // closed 1x1 square instead of a path with no area.
            if (points.Length == 1)
            {
                polygonPoints = new PointInt[] {
                    new PointInt() { X = 0, Y = 0 },
                    new PointInt() { X = 1, Y = 0 },
                    new PointInt() { X = 1, Y = 1 },
                    new PointInt() { X = 0, Y = 1 }};
            }

            // Example with offset 0.5 and vertices (0,0),(4,0),(4,2): the result is "M0.5,0.5 L
            // 4.5,0.5 4.5,2.5 Z"; Z closes back to the first vertex, so the first point is not
            // repeated at the end.
            path.Append("M" + (polygonPoints[0].X + PathPixelToPointOffset)
                + "," + (polygonPoints[0].Y + PathPixelToPointOffset));
            path.Append(" L");
            for (int i = 1; i < polygonPoints.Length; i++)
            {
                path.Append(" " + (polygonPoints[i].X + PathPixelToPointOffset)
                    + "," + (polygonPoints[i].Y + PathPixelToPointOffset));
            }
            path.Append(" Z");
            return path.ToString();
        }
        /// <summary>
        /// 外接矩形のパス表現を作成する
        /// </summary>
        /// <param name="width">矩形領域(width,height)</param>
        /// <param name="height">矩形領域(width,height)</param>
        /// <returns></returns>
        public RectangleGeometry MakeMinRectangle(int width, int height)
        {
            // The rectangle sits at 0,0 in the outline's own box, the same frame the contour
            // coordinates use.
            RectangleGeometry rg = new RectangleGeometry
            {
                Rect = new Rect(0, 0, width, height)
            };
            rg.Freeze();
            return rg;
        }
        public Outline()
        {
        }


        /// <summary>
        /// 外輪郭をビットマップに描く際にずらす距離。
        /// 表示する際に図形が中央に位置してしまうのを防ぐ。
        /// </summary>
        public static Double PathPixelToPointOffset = 0.5;


        /// <summary>
        /// ビットマップ座標系のOutlineを作る。
        /// </summary>
        /// <param name="thickness">太さを何px分を保存するか</param>
        /// <returns></returns>
        public List<PointInt> GetContourPoints(int thickness)
        {
            List<PointInt> retval;
            // The cached list is reused only for the same thickness, and a hit returns that same
            // list object, so changes a caller makes to it show up in later calls.
            if (thickness == cacheThichness && contourPointsCache != null)
            {
                retval = contourPointsCache;
            }
            else if (thickness == 1)
            {
                // Thickness 1 goes through ContourPoints, which has its own cache, so asking for
                // another thickness does not replace it.
                retval = ContourPoints;
            }
            else
            {
                retval = GetContourPoints_Base(thickness);
                cacheThichness = thickness;
                contourPointsCache = retval;
            }
            return retval;
        }
        private unsafe List<PointInt> GetContourPoints_Base(int thickness)
        {
            // Padding of thickness - 1 on each side keeps the brush inside the buffer for contour
            // points on the box edge; thickness 3 gives checkSize 4, offset 2 and a (Width+4) x
            // (Height+4) buffer.
            int checkSize = (thickness - 1) * 2;
            int offset = checkSize / 2;

            int width = this.width + checkSize;
            int height = this.height + checkSize;
            int size = width * height;
            // One byte per pixel of unmanaged memory. AllocHGlobal does not clear it, so the loop
            // below zeroes it; it is freed before returning.
            IntPtr ip = Marshal.AllocHGlobal(size);
            Byte* imagePointer = (Byte*)ip.ToPointer();
            for (int i = 0; i < size; i++)
            {
                imagePointer[i] = FALSE;
            }

            // Outer contours and holes are drawn the same way here, because only the stroke is
            // wanted, not the filled area.
            for (int i = 0; i < outlinePoints.Count; i++)
            {
                GetCheckPointFromContour(outlinePoints[i], imagePointer, width, height, thickness, offset, offset);
                foreach (PointInt[] contour in holesPoints[i])
                {
                    GetCheckPointFromContour(contour, imagePointer, width, height, thickness, offset, offset);
                }
            }

            List<PointInt> points = new List<PointInt>();

            int heightIndex;
            // Only the unpadded Width x Height interior is scanned, so brush pixels that spill
            // into the padding are dropped and the points come out box-relative, row by row from
            // the top.
            for (heightIndex = 0; heightIndex < this.height; heightIndex++)
            {
                for (Byte* ptr = imagePointer + ((heightIndex + offset) * width + offset) , 
                    ptrStopAt = ptr + this.width; (ptr < ptrStopAt); ptr++)
                {
                    if (*ptr == TRUE)
                    {
                        // X is the distance from the first interior byte of the row.
                        points.Add(new PointInt()
                        {
                            X = (int)(ptr - (imagePointer + ((heightIndex + offset) * width + offset))),
                            Y = heightIndex
                        });
                    }
                }
            }
            Marshal.FreeHGlobal(ip);
            return points;
        }

        /// <summary>
        /// Draws one closed contour into the buffer with a brush that reaches dilateSize - 1 pixels
        /// out. Each vertex gets a diamond stamp, and each pixel along a segment gets a line of
        /// boxSize pixels across the segment. offsetWidth and offsetHeight turn box coordinates
        /// into buffer coordinates.
        /// </summary>
        private unsafe void GetCheckPointFromContour(
            PointInt[] contourList, Byte* imagePointer, int width, int height, int dilateSize, int offsetWidth, int offsetHeight)
        {
            if (contourList.Length == 0)
            {
                return;
            }
            // For dilateSize 3, boxSize is 5 and boxOffset 2, so offsetHeightList holds the
            // horizontal byte offsets -2..2 and offsetWidthList the vertical ones,
            // -2*width..2*width.
            int boxSize = (dilateSize - 1) * 2 + 1;
            int boxOffset = boxSize / 2;
            int[] offsetHeightList = new int[boxSize];
            int[] offsetWidthList = new int[boxSize];
            //ボックスの内部に居るかどうかを判定するためのoffset
            List<int> innerBoxOrderList = new List<int>();
            for (int offset = 0; offset < boxSize; offset++)
            {
                //offset
                offsetHeightList[offset] = offset - boxOffset;
                offsetWidthList[offset] = offsetHeightList[offset] * width;

                // Each row gets 2*xOffset+1 pixels centred on the column, and xOffset shrinks by
                // one per row away from the centre; for boxSize 5 that is 1,3,5,3,1 pixels, a
                // 13-pixel diamond of radius 2.
                for (int xOffset = boxOffset - System.Math.Abs(offset - boxOffset), i = 0; i < xOffset * 2 + 1; i++)
                {
                    innerBoxOrderList.Add((offset - boxOffset) * width + i - xOffset);
                }
            }


            PointInt startPoint = contourList.First();
            Byte* linePtr = imagePointer + ((startPoint.Y + offsetHeight) * width + startPoint.X + offsetWidth);
            // A one-point contour is just the diamond around that point.
            if (contourList.Length == 1)
            {
                foreach (int offset in innerBoxOrderList)
                {
                    linePtr[offset] = TRUE;
                }
            }
            else
            {
                //最後だけ1回多く繰り返して閉じてる。
                int loopCount = contourList.Length > 1 ? contourList.Length + 1 : contourList.Length;
                // Running l up to Length and reading index l % Length makes the last pass the
                // segment from the final vertex back to the first, which closes the contour.
                for (int l = 1; l < loopCount; l++)
                {
                    PointInt nextPoint = contourList[l % contourList.Length];
                    int dx = nextPoint.X - startPoint.X;
                    int dy = nextPoint.Y - startPoint.Y;
                    int xs = dx == 0 ? 0 : ((dx > 0) ? 1 : -1);
                    int ys = dy == 0 ? 0 : ((dy > 0) ? 1 : -1);
                    // Adding step moves the buffer pointer one pixel along the segment; for
                    // example ys 1 and xs -1 give width - 1.
                    int step = ys * width + xs;
                    int eX = startPoint.X;
                    int eY = startPoint.Y;
                    // Each vertex gets the full diamond so that corners are covered in every
                    // direction. The runs below stop before the next vertex, which is stamped as
                    // the start of the next pass.
                    foreach (int offset in innerBoxOrderList)
                    {
                        linePtr[offset] = TRUE;
                    }
                    eX += xs;
                    eY += ys;
                    linePtr += step;
                    // Vertical segments spread the brush horizontally and horizontal segments
                    // spread it vertically, so it always lies across the direction of travel.
                    if (xs == 0)
                    {
                        while (eY != nextPoint.Y)
                        {
                            foreach (int offset in offsetHeightList)
                            {
                                linePtr[offset] = TRUE;
                            }
                            eY += ys;
                            linePtr += step;
                        }
                    }
                    else if (ys == 0)
                    {
                        while (eX != nextPoint.X)
                        {
                            foreach (int offset in offsetWidthList)
                            {
                                linePtr[offset] = TRUE;
                            }
                            eX += xs;
                            linePtr += step;
                        }
                    }
                    else
                    {
                        // Diagonals going down-right or up-left use the horizontal brush, the
                        // other two the vertical one. The loop ends when either coordinate reaches
                        // the target; for the 45-degree segments that IsContourInside accepts,
                        // both reach it together.
                        if ((xs * ys) == 1)
                        {
                            while (eX != nextPoint.X && eY != nextPoint.Y)
                            {
                                foreach (int offset in offsetHeightList)
                                {
                                    linePtr[offset] = TRUE;
                                }
                                eX += xs;
                                eY += ys;
                                linePtr += step;
                            }
                        }
                        else
                        {
                            while (eX != nextPoint.X && eY != nextPoint.Y)
                            {
                                foreach (int offset in offsetWidthList)
                                {
                                    linePtr[offset] = TRUE;
                                }
                                eX += xs;
                                eY += ys;
                                linePtr += step;
                            }
                        }
                    }
                    startPoint = nextPoint;
                }
            }
        }



        /// <summary>
        /// ビットマップ座標系でのOutlineimageを作ってあげる
        /// </summary>
        /// <returns></returns>
        public unsafe BitArray GetOutlineImage()
        {
            // A zero-area box has no pixels and gives null, not an empty BitArray.
            if ((this.width * this.height) == 0)
            {
                return null;
            }
            // Reuses the image once RegionImage has built it.
            if (regionImage != null)
            {
                return regionImage;
            }
            // One pixel of padding on each side leaves room for OUTER markers beside contour
            // pixels on the box edge; GetInstanceFromBinary checks that (Width+2)*(Height+2) fits
            // in an int for this buffer.
            int checkSize = 2;
            int offset = checkSize / 2;

            int width = this.width + checkSize;
            int height = this.height + checkSize;
            int size = width * height;
            IntPtr ip = Marshal.AllocHGlobal(size);
            Byte* imagePointer = (Byte*)ip.ToPointer();
            for (int i = 0; i < size; i++)
            {
                imagePointer[i] = FALSE;
            }

            // First pass: each contour is drawn as 1s with OUTER markers on one side of it. Outer
            // contours and holes use mirrored direction tables, so their markers fall on opposite
            // sides of the direction of travel.
            for (int i = 0; i < outlinePoints.Count; i++)
            {
                SetContour(outlinePoints[i], imagePointer, width, height, offset, offset, SetContourMode.OUTER);
                foreach (PointInt[] contour in holesPoints[i])
                {
                    SetContour(contour, imagePointer, width, height, offset, offset, SetContourMode.INNTER);
                }
            }

            // Bits are row-major: pixel (x, y) is bit y * Width + x.
            BitArray imageArrays = new BitArray(this.width * this.height, false);

            // Second pass, a left-to-right scanline fill. A 0 pixel whose left neighbour is 1
            // becomes 1, so each run that starts at a contour pixel spreads right until it reaches
            // an OUTER marker; for example the row 0 1 0 0 255 0 becomes 0 1 1 1 255 0.
            for (int heightIndex = 0; heightIndex < this.height; heightIndex++)
            {
                int bitOffset = heightIndex * this.width;
                for (Byte* ptr = imagePointer + ((heightIndex + offset) * width + offset),
                    ptrStopAt = ptr + this.width;
                    (ptr < ptrStopAt); ptr++)
                {
                    // At the first interior column, ptr - 1 reads the left padding column; for
                    // contour points inside the box drawing only ever puts OUTER there, so a row's
                    // fill never starts from the padding.
                    if (*(ptr - 1) == TRUE && *ptr == FALSE)
                    {
                        *ptr = TRUE;
                        // ptr - ptrStopAt + Width is the column index, the distance from the first
                        // interior byte of the row.
                        imageArrays.Set(bitOffset + (int)(ptr - ptrStopAt + this.width), true);
                    }
                    else if (*ptr == TRUE)
                    {
                        imageArrays.Set(bitOffset + (int)(ptr - ptrStopAt + this.width), true);
                    }
                }
            }
            Marshal.FreeHGlobal(ip);
            return imageArrays;
        }

        /// <summary>
        /// The values are used as sign multipliers for the straight-run markers: a hole (-1) puts
        /// them on the opposite side to an outer contour (1).
        /// </summary>
        private enum SetContourMode : int
        {
            OUTER = 1,
            INNTER = -1
        }
        /// <summary>
        /// Draws one closed contour as 1s and puts OUTER markers on the side the fill must not
        /// cross: left of travel (with y pointing down) for an outer contour, right of travel for a
        /// hole. At each vertex it also marks the untouched neighbours swept between the incoming
        /// and outgoing directions, so the fill cannot leak out at corners.
        /// </summary>
        private unsafe void SetContour(
            PointInt[] contourList, Byte* imagePointer, int width, int height, int offsetWidth, int offsetHeight, SetContourMode contourMode)
        {
            int[] offsetHeightList;
            byte[,] outLineValueMatrix;

            if (contourList.Length == 0)
            {
                return;
            }
            PointInt startPoint = contourList.First();
            Byte* linePtr = imagePointer + ((startPoint.Y + offsetHeight) * width + startPoint.X + offsetWidth);
            // A single-point outer contour gets OUTER on all four side neighbours, so the fill
            // stays in that pixel; a single-point hole only sets its own pixel.
            if (contourList.Length == 1)
            {
                linePtr[0] = TRUE;
                if (contourMode == SetContourMode.OUTER)
                {
                    linePtr[-1] = OUTER;
                    linePtr[1] = OUTER;
                    linePtr[-width] = OUTER;
                    linePtr[width] = OUTER;
                }
                return;
            }
            // outLineValueMatrix[dx+1, dy+1] (first index is x) numbers the eight moves in turning
            // order; for an outer contour, right is 0, up-right 1, up 2, left 4 and down 6. The
            // neighbour for code c is offsetHeightList[(11 - c) % 8]. The hole tables are the
            // same, mirrored top to bottom.
            if (contourMode == SetContourMode.OUTER)
            {
                offsetHeightList = new int[] {
                    -width - 1, -width, -width + 1,
                    1, width + 1, width,
                    width - 1, -1 };
                outLineValueMatrix = new Byte[,] {
                    { 3, 4, 5 },
                    { 2, OUTER, 6 },
                    { 1, 0, 7 }
                };
                linePtr[-1] = OUTER;
                linePtr[-width] = OUTER;
            }
            else
            {
                offsetHeightList = new int[] {
                    width - 1, width, width + 1,
                    1, -width + 1, -width,
                    -width - 1, -1 };
                outLineValueMatrix = new Byte[,] {
                    { 5, 4, 3 },
                    { 6, OUTER, 2 },
                    { 7, 0, 1 },
                };
                linePtr[width] = OUTER;
            }
            // Treats the contour as having reached its first vertex moving right (code 0), so the
            // first corner sweep has a previous direction to start from.
            int xLastOffset = 1;
            int yLastOffset = 0;
            Byte lastPosValue = outLineValueMatrix[xLastOffset + 1, yLastOffset + 1];
            //最後だけ1回多く繰り返して閉じてる。
            int loopCount = contourList.Length > 1 ? contourList.Length + 1 : contourList.Length;
            for (int l = 1; l < loopCount; l++)
            {
                PointInt nextPoint = contourList[l % contourList.Length];
                int dx = nextPoint.X - startPoint.X;
                int dy = nextPoint.Y - startPoint.Y;
                xLastOffset = dx == 0 ? 0 : ((dx > 0) ? 1 : -1);
                yLastOffset = dy == 0 ? 0 : ((dy > 0) ? 1 : -1);
                int step = yLastOffset * width + xLastOffset;
                Byte posValue = outLineValueMatrix[xLastOffset + 1, yLastOffset + 1];
                int eX = startPoint.X;
                int eY = startPoint.Y;
                linePtr[0] = 1;
                // before is the code pointing back along the incoming segment, and roundNum counts
                // the codes from before down to posValue, wrapping round. Example for an outer
                // contour that arrives moving right and leaves moving down: lastPosValue 0 gives
                // before 4, posValue 6 gives roundNum 4+8-6 = 6, so six neighbours are swept:
                // up-left, up, up-right, right, down-right, down.
                int before = (lastPosValue > 4) ? lastPosValue - 4 : lastPosValue + 4;
                int roundNum = (posValue < before) ? (before - posValue) : (before + 8 - posValue);
                int loopMax = (roundNum == 0 && contourMode == SetContourMode.OUTER) ? 7 : roundNum - 1;
                for (int i = 0; i <= loopMax; i++)
                {
                    // Index (12 - before + i) % 8 is the neighbour for code before - 1 - i, so the
                    // sweep starts next to the incoming direction and ends on the outgoing one.
                    // Only 0 pixels become OUTER, so contour pixels already drawn keep their 1.
                    Byte* setPtr = linePtr + offsetHeightList[(12 - before + i) % offsetHeightList.Length];
                    setPtr[0] = setPtr[0] == FALSE ? OUTER : setPtr[0];
                }

                eX += xLastOffset;
                eY += yLastOffset;
                linePtr += step;
                if (xLastOffset == 0)
                {
                    // Vertical run: the marker goes one column to the side, +1 when an outer
                    // contour moves down and -1 when it moves up; a hole reverses the sign.
                    int outWidth = yLastOffset * (int)contourMode;
                    while (eY != nextPoint.Y)
                    {
                        linePtr[0] = 1;
                        (linePtr + outWidth)[0] = OUTER;
                        eY += yLastOffset;
                        linePtr += step;
                    }
                }
                else if (yLastOffset == 0)
                {
                    // Horizontal run: the marker goes one row away, the row above when an outer
                    // contour moves right and the row below when it moves left; a hole reverses
                    // this.
                    int outWidth = -xLastOffset * width * (int)contourMode;
                    while (eX != nextPoint.X)
                    {
                        linePtr[0] = 1;
                        (linePtr + outWidth)[0] = OUTER;
                        eX += xLastOffset;
                        linePtr += step;
                    }
                }
                else
                {
                    // Diagonal runs going down-right or up-left put the marker in the next column,
                    // the others in the next row, with the same sign rules as the straight runs.
                    int outWidth = ((xLastOffset * yLastOffset == 1) ? yLastOffset * (int)contourMode : -xLastOffset * width * (int)contourMode);
                    while (eX != nextPoint.X && eY != nextPoint.Y)
                    {
                        linePtr[0] = 1;
                        (linePtr + outWidth)[0] = OUTER;
                        eX += xLastOffset;
                        eY += yLastOffset;
                        linePtr += step;
                    }
                }
                // The outgoing direction becomes the incoming one for the corner sweep at the next
                // vertex.
                lastPosValue = posValue;
                startPoint = nextPoint;
            }
        }


        #region StaticMethod
        /// <summary>
        /// Reads the layout SetStream writes: five Int32 fields, the outline count with each
        /// outline's point count and X,Y pairs, then the hole group count with each group's contour
        /// count and contours. The box size is checked before any points are read, and every
        /// contour must pass IsContourInside; both failures throw InvalidDataException, and data
        /// that ends early makes the reader throw.
        /// </summary>
        public static Outline GetInstanceFromBinary(Stream stream)
        {
            Outline outline = new Outline();
            Encoding encord = Encoding.UTF8;
            // leaveOpen is true, so disposing the reader leaves the stream open and positioned
            // after this outline, where YRegion reads the next one.
            BinaryReader reader = new BinaryReader(stream, encord, true);
            outline.LocationBaseX = reader.ReadInt32();
            outline.LocationBaseY = reader.ReadInt32();
            outline.Width = reader.ReadInt32();
            outline.Height = reader.ReadInt32();
            outline.Area = reader.ReadInt32();
            // The +2 matches GetOutlineImage's one-pixel padding on each side; Width and Height of
            // 46340 fail, because 46342 squared is larger than int.MaxValue.
            if (outline.Width < 0 || outline.Height < 0
                || ((long)outline.Width + 2) * ((long)outline.Height + 2) > int.MaxValue)
            {
                throw new InvalidDataException("Invalid outline size.");
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int pointsCount = reader.ReadInt32();
                PointInt[] points = new PointInt[pointsCount];
                for (int j = 0; j < pointsCount; j++)
                {
                    points[j] = new PointInt()
                    {
                        X = reader.ReadInt32(),
                        Y = reader.ReadInt32()
                    };
                }
                if (!IsContourInside(points, outline.Width, outline.Height))
                {
                    throw new InvalidDataException("Invalid outline points.");
                }
                outline.outlinePoints.Add(points);
            }
            count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int contourCount = reader.ReadInt32();
                List<PointInt[]> contours = new List<PointInt[]>();
                for (int j = 0; j < contourCount; j++)
                {
                    int pointsCount = reader.ReadInt32();
                    PointInt[] points = new PointInt[pointsCount];
                    for (int k = 0; k < pointsCount; k++)
                    {
                        points[k] = new PointInt()
                        {
                            X = reader.ReadInt32(),
                            Y = reader.ReadInt32()
                        };
                    }
                    if (!IsContourInside(points, outline.Width, outline.Height))
                    {
                        throw new InvalidDataException("Invalid outline points.");
                    }
                    contours.Add(points);
                }
                outline.holesPoints.Add(contours);
            }
            reader.Dispose();

            return outline;
        }

        /// <summary>
        /// Requires every vertex to lie in [0,Width) x [0,Height), and every segment, including the
        /// closing one from the last vertex back to the first, to be horizontal, vertical or at
        /// exactly 45 degrees, which the drawing runs need to reach each next vertex.
        /// (0,0)-&gt;(3,3) passes and (0,0)-&gt;(3,2) fails; an empty array or a single point
        /// passes.
        /// </summary>
        private static bool IsContourInside(PointInt[] points, int width, int height)
        {
            for (int i = 0; i < points.Length; i++)
            {
                PointInt p = points[i];
                if (p.X < 0 || p.X >= width || p.Y < 0 || p.Y >= height)
                {
                    return false;
                }
                PointInt next = points[(i + 1) % points.Length];
                int dx = Math.Abs(next.X - p.X);
                int dy = Math.Abs(next.Y - p.Y);
                if (dx != 0 && dy != 0 && dx != dy)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the fields and contours in the order GetInstanceFromBinary reads them, each int
        /// as the four bytes from BitConverter.GetBytes. The writer is flushed and disposed with
        /// leaveOpen true, so the caller's stream stays open.
        /// </summary>
        public void SetStream(Stream stream)
        {
            Encoding encord = Encoding.UTF8;
            BinaryWriter writer = new BinaryWriter(stream, encord, true);
            writer.Write(BitConverter.GetBytes(LocationBaseX));
            writer.Write(BitConverter.GetBytes(LocationBaseY));
            writer.Write(BitConverter.GetBytes(Width));
            writer.Write(BitConverter.GetBytes(Height));
            writer.Write(BitConverter.GetBytes(Area));
            int pointsize = PointInt.Sizeof();

            writer.Write(BitConverter.GetBytes(outlinePoints.Count));
            foreach (PointInt[] outlinepoints in outlinePoints)
            {
                writer.Write(BitConverter.GetBytes(outlinepoints.Length));
                foreach (PointInt point in outlinepoints)
                {
                    writer.Write(BitConverter.GetBytes(point.X));
                    writer.Write(BitConverter.GetBytes(point.Y));
                }
            }
            writer.Write(BitConverter.GetBytes(holesPoints.Count));
            foreach (List<PointInt[]> holes in holesPoints)
            {
                writer.Write(BitConverter.GetBytes(holes.Count));
                foreach (PointInt[] outlinepoints in holes)
                {
                    writer.Write(BitConverter.GetBytes(outlinepoints.Length));
                    foreach (PointInt point in outlinepoints)
                    {
                        writer.Write(BitConverter.GetBytes(point.X));
                        writer.Write(BitConverter.GetBytes(point.Y));
                    }
                }
            }
            writer.Flush();
            writer.Dispose();
        }
        /// <summary>
        /// Byte count of what SetStream writes, counting each point as PointInt.Sizeof() bytes.
        /// With point size p, one outline of 4 points and one hole group holding a 3-point hole: 20
        /// + 4 + (4 + 4p) + 4 + 4 + (4 + 3p) = 40 + 7p.
        /// </summary>
        public int Sizeof()
        {
            int size = 20;//基本的に4*(LocationBaseX,LocationBaseY,Width,Height_Area) = 4*5
            int pointsize = PointInt.Sizeof();
            size += 4;
            foreach (PointInt[] outlinepoints in outlinePoints)
            {
                size += 4 + pointsize * outlinepoints.Length;
            }
            size += 4;
            foreach (List<PointInt[]> holes in holesPoints)
            {
                size += 4;
                foreach (PointInt[] outlinepoints in holes)
                {
                    size += 4 + pointsize * outlinepoints.Length;
                }
            }
            return size;
        }
        #endregion StaticMethod
    }
}
