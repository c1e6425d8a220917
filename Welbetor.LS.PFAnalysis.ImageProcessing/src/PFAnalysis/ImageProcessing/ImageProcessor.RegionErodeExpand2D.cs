/*
 * Region operations on labeled F32 images whose pixel bits are read as uint labels, where 0 and
 * uint.MaxValue both count as unlabeled. ErodeRegion copies each blob's bounding box into the
 * destination, then clears that blob's label near its outer and internal contours through square,
 * vertical, horizontal and diagonal sweep helpers; these read labels from the unchanged source and
 * write only the destination. SubRegion and AndRegion keep a source label pixel only where a
 * second image is unlabeled or labeled. ExpandRegion2D seeds the destination with the source
 * labels, builds a neighbor-direction map and grows point sets in parallel through ExpandPoint.
 * Each operation replaces the destination's RepLabel, ZstackLink and Feature2D and works plane by
 * plane; the two-argument overloads allocate the destination and release it when an
 * AbortedException escapes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Threading.Tasks;
using OpenCvSharp;
using OpenCvSharp.CPlusPlus;
using OpenCvSharp.Blob;
using OpenCvSharp.Extensions;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Erodes every blob of src into dst by clearing its label within size-1 pixels of its
        /// contours. dst must be a preallocated F32 image; each plane is zeroed and rewritten. With
        /// size 1 only the contour pixels and the steps between them are cleared. With size 3, a
        /// 5x5 square around each contour point is cleared, clipped to the blob's bounding box.
        /// </summary>
        public unsafe void ErodeRegion(IImageData src, int size, IImageData dst)
        {
            #region Check Parameter
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            // size 1 is the smallest value and gives a clearing radius of 0.
            if (size < 1)
            {
                throw new ArgumentException("Invalid Parameter", "size");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            #endregion
            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            int width = o_src.Width;
            int height = o_src.Height;

            // Half-width of the clearing square: a contour point (x,y) clears labels in
            // x-subEndSize..x+subEndSize by y-subEndSize..y+subEndSize, clipped to the blob's
            // bounding box.
            int subEndSize = size - 1;

            // The output metadata starts empty. ZstackLink is seeded with every source key, each
            // with an empty list.
            o_dst.RepLabel = new SortedList<Region.LabelInfo, Region.LabelInfo>();
            o_dst.ZstackLink = new SortedList<Region.LabelInfo, List<Region.LabelInfo>>();
            o_dst.Feature2D = new OcvImageDataFeature2D();
            foreach (KeyValuePair<Region.LabelInfo, List<Region.LabelInfo>> e in o_src.ZstackLink)
            {
                o_dst.ZstackLink.Add(e.Key, new List<Region.LabelInfo>());
            }

            for (int z = 0; z < o_src.NumImages; ++z)
            {
                // The stop flag is checked once per plane, so an abort happens between planes,
                // after earlier planes of dst have been written.
                if (isStoping)
                {
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
                // Zeroing first leaves every pixel outside all bounding boxes at 0 in the result.
                o_dst.OImage[z].SetZero();
                uint* srcHead = (uint*)(o_src.OImage[z].ImageDataPtr);
                uint* dstHead = (uint*)(o_dst.OImage[z].ImageDataPtr);
                // WidthStep is in bytes; shifting right by 2 gives the row stride in 4-byte
                // pixels, padding included.
                int widthStepDivedeFour = o_src.OImage[z].WidthStep >> 2;

                // First pass: copy each blob's bounding box from src to dst, including any other
                // labels that fall inside the box. It finishes for every label of the plane before
                // any erosion starts. Otherwise a later copy over an overlapping box would write
                // back pixels that were already cleared.
                foreach (Region.LabelInfo label in o_src.Feature2D.LabelInfoList)
                {
                    if (label.Z != z) { continue; }
                    // Bounding box limits are inclusive on both ends.
                    int subStartX = (int)o_src.Feature2D.BlobsMinX[label];
                    int subStartY = (int)o_src.Feature2D.BlobsMinY[label];
                    int subEndX = (int)o_src.Feature2D.BlobsMaxX[label];
                    int subEndY = (int)o_src.Feature2D.BlobsMaxY[label];
                    uint* pSrcPixel = srcHead + subStartY * widthStepDivedeFour + subStartX;
                    uint* pDstPixel = dstHead + subStartY * widthStepDivedeFour + subStartX;
                    for (int y = subStartY; y <= subEndY; ++y)
                    {
                        for (int x = subStartX; x <= subEndX; ++x)
                        {
                            uint pixel = *pSrcPixel;
                            // uint.MaxValue is written as 0, so that marker never reaches dst.
                            if (pixel == uint.MaxValue)
                            {
                                pixel = 0;
                            }
                            *pDstPixel = pixel;
                            pSrcPixel++;
                            pDstPixel++;
                        }
                        // Jumps from one past the box's right edge to its left edge on the next
                        // row. Example: stride 640 and box x 10..19. After the row the pointer
                        // sits at x 20, and adding 640-10 = 630 lands on x 10 of the next row.
                        pSrcPixel += (widthStepDivedeFour - (subEndX - subStartX + 1));
                        pDstPixel += (widthStepDivedeFour - (subEndX - subStartX + 1));
                    }
                }

                // Second pass: erode from the outer contour and then from every internal contour,
                // all clipped to the same bounding box. Clearing only turns pixels holding the
                // label into 0, and neighbor tests read src. So the set of cleared pixels does not
                // depend on the order of contours or labels.
                foreach (Region.LabelInfo labelInfo in o_src.Feature2D.LabelInfoList.Where(n => n.Z == z))
                {
                    // Erode Blobs Contour
                    int startSearchX = (int)o_src.Feature2D.BlobsMinX[labelInfo];
                    int startSearchY = (int)o_src.Feature2D.BlobsMinY[labelInfo];
                    int endSearchX = (int)o_src.Feature2D.BlobsMaxX[labelInfo];
                    int endSearchY = (int)o_src.Feature2D.BlobsMaxY[labelInfo];


                    SetErodeFromContourPoints(o_src.Feature2D.BlobsContourPolygon[labelInfo],
                        srcHead, dstHead, width, height, widthStepDivedeFour, subEndSize,
                        startSearchX, endSearchX, startSearchY, endSearchY);

                    // Erode Blobs Internal Contour
                    foreach (List<System.Windows.Media.Media3D.Point3D> internalContour in o_src.Feature2D.BlobsInternalContourPolygon[labelInfo])
                    {
                        SetErodeFromContourPoints(internalContour,
                            srcHead, dstHead, width, height, widthStepDivedeFour, subEndSize,
                            startSearchX, endSearchX, startSearchY, endSearchY);
                    }
                }
                // UpdateImageData runs once per plane after its pixels are final;
                // UpdateZStackLinkLabel runs once after the last plane.
                UpdateImageData(src, ref dst, z);
            }
            UpdateZStackLinkLabel(ref dst);
        }


        /// <summary>
        /// Walks one contour polygon and clears its label around each vertex and along each edge.
        /// The label is the src value under the first point, not the blob's Label2D. Point
        /// coordinates are truncated to int and Z is ignored. The startPointX..endPointY arguments
        /// are the blob's bounding box, and every helper uses them as clipping limits.
        /// </summary>
        private unsafe void SetErodeFromContourPoints(List<System.Windows.Media.Media3D.Point3D> contourList,
            uint* srcImagePointer, uint* dstImagePointer, int imageWidth, int imageHeight, int imageWidthStepDivededByFour,
            int size, int startPointX, int endPointX, int startPointY, int endPointY)
        {
            // An empty contour clears nothing.
            if (contourList.Count == 0)
            {
                return;
            }
            var startPoint = contourList.First();
            uint labelNo = *(srcImagePointer + imageWidthStepDivededByFour * (int)startPoint.Y + (int)startPoint.X);

            // A one-point contour clears only that pixel; size is not applied to it.
            if (contourList.Count == 1)
            {
                dstImagePointer[(int)startPoint.Y * imageWidthStepDivededByFour + (int)startPoint.X] = 0;
            }
            else
            {
                // startPoint
                ErodeRectFromStartPoint(dstImagePointer, imageWidthStepDivededByFour,
                    size, startPointX, endPointX, startPointY, endPointY,
                    startPoint, labelNo);

                // With three or more points the loop runs one extra step so that index % Count
                // returns to point 0 and closes the polygon. A two-point contour is treated as a
                // single open edge. Example: 4 points give indices 1, 2, 3, 4, which are edges
                // 0→1, 1→2, 2→3 and 3→0.
                int loop = contourList.Count > 2 ? contourList.Count + 1 : contourList.Count;
                for (var index = 1; index < loop; ++index)
                {
                    var next = contourList[index % contourList.Count];

                    // 今回始点と次の始点の差分(X方向、Y方向のそれぞれの差分を算出)
                    int xOffset = (int)(next.X - startPoint.X);
                    int yOffset = (int)(next.Y - startPoint.Y);

                    // An edge that changes only Y uses the vertical sweep, and one that changes
                    // only X uses the horizontal sweep. Every other case goes to the diagonal
                    // walk: slopes other than 45°, and a repeated point whose offsets are both 0.
                    if (xOffset == 0 && yOffset != 0)
                    {
                        ErodeMoveVertical(dstImagePointer, imageWidthStepDivededByFour,
                            size, startPointX, endPointX, startPointY, endPointY,
                            ref startPoint, labelNo, ref next, yOffset);
                    }
                    else if (xOffset != 0 && yOffset == 0)
                    {
                        ErodeMoveHorizontal(dstImagePointer, imageWidthStepDivededByFour,
                            size, startPointX, endPointX, startPointY, endPointY,
                            ref startPoint, labelNo, ref next, xOffset);
                    }
                    else
                    {
                        ErodeMoveDiagonal(srcImagePointer, dstImagePointer,
                            imageWidth, imageHeight, imageWidthStepDivededByFour,
                            size, startPointX, endPointX, startPointY, endPointY,
                            ref startPoint, labelNo, ref next, xOffset, yOffset);
                    }
                    // The helpers do not reassign their ref arguments, so the start point advances
                    // only here. The vertical and horizontal sweeps rely on the square around the
                    // current start point already being cleared by the previous step.
                    startPoint = next;
                }
            }
        }


        /// <summary>
        /// Clears the label inside a (2*size+1)-wide square centered on the point, clipped to the
        /// bounding box. Only pixels still holding labelNo are zeroed, so other labels inside the
        /// square stay. Example: size 2, point (10,10), box x 9..20 and y 0..30. x runs 9..12 (8 is
        /// clipped to 9) and y runs 8..12.
        /// </summary>
        private unsafe void ErodeRectFromStartPoint(uint* dstImagePointer, int imageWidthStepDivededByFour,
            int size, int startPointX, int endPointX, int startPointY, int endPointY,
            System.Windows.Media.Media3D.Point3D startPoint, uint labelNo)
        {
            int scanStartX = (int)(startPoint.X - size);
            int scanEndX = (int)(startPoint.X + size);
            int scanStartY = (int)(startPoint.Y - size);
            int scanEndY = (int)(startPoint.Y + size);

            #region Adjust_Scan_StartEndXY
            if (scanStartX < startPointX)
            {
                scanStartX = startPointX;
            }
            if (scanEndX > endPointX)
            {
                scanEndX = endPointX;
            }
            if (scanStartY < startPointY)
            {
                scanStartY = startPointY;
            }
            if (scanEndY > endPointY)
            {
                scanEndY = endPointY;
            }
            #endregion

            // Row index times the stride in pixels gives the row start; x is the pixel offset
            // within that row.
            for (int y = scanStartY; y <= scanEndY; ++y)
            {
                int pixelIndex = imageWidthStepDivededByFour * y;
                for (int x = scanStartX; x <= scanEndX; ++x)
                {
                    if (*(dstImagePointer + pixelIndex + x) == labelNo)
                    {
                        dstImagePointer[pixelIndex + x] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the rows the square gains as it slides from startPoint to nextPoint along a
        /// vertical edge, so rows already cleared around startPoint are not scanned again. Example:
        /// size 2, start (5,10), next (5,14). The start square covered rows 8..12, and this scan
        /// covers rows 13 (10+2+1) to 16 (14+2). Moving up from (5,14) to (5,10) gives 11 down to
        /// 8, which the swap turns into 8..11.
        /// </summary>
        private unsafe void ErodeMoveVertical(uint* dstImagePointer, int imageWidthStepDivededByFour,
            int size, int startPointX, int endPointX, int startPointY, int endPointY,
            ref System.Windows.Media.Media3D.Point3D startPoint, uint labelNo,
            ref System.Windows.Media.Media3D.Point3D nextPoint, int yOffset)
        {
            int direction = yOffset > 0 ? 1 : -1;

            int scanStartX = (int)(startPoint.X - size);
            int scanEndX = (int)(nextPoint.X + size);
            // Starts one row past the far edge of the square around startPoint.
            int scanStartY = (int)(startPoint.Y + (size * direction + direction));
            int scanEndY = (int)(nextPoint.Y + (size * direction));

            #region Adjust_Scan_StartEndXY
            // A computed limit can fall beyond either side of the box; for example,
            // startPoint.Y+size+1 can pass the box's maximum Y. So every limit is clamped on both
            // sides, and a start clamped this way scans the box's edge row once.
            if (scanStartX < startPointX)
            {
                scanStartX = startPointX;
            }
            else if (scanStartX > endPointX)
            {
                scanStartX = endPointX;
            }
            if (scanEndX < startPointX)
            {
                scanEndX = startPointX;
            }
            else if (scanEndX > endPointX)
            {
                scanEndX = endPointX;
            }
            if (scanStartY < startPointY)
            {
                scanStartY = startPointY;
            }
            else if (scanStartY > endPointY)
            {
                scanStartY = endPointY;
            }
            if (scanEndY < startPointY)
            {
                scanEndY = startPointY;
            }
            else if (scanEndY > endPointY)
            {
                scanEndY = endPointY;
            }
            #endregion

            // Min→Maxの順になるように調整
            if (scanStartY > scanEndY)
            {
                int swap = scanStartY;
                scanStartY = scanEndY;
                scanEndY = swap;
                direction = direction * -1;
            }
            for (int y = scanStartY; y <= scanEndY; ++y)
            {
                int heightIndex = imageWidthStepDivededByFour * y;
                for (int x = scanStartX; x <= scanEndX; ++x)
                {
                    if (*(dstImagePointer + heightIndex + x) == labelNo)
                    {
                        dstImagePointer[heightIndex + x] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal counterpart of ErodeMoveVertical: clears only the columns the square gains
        /// when sliding along X, over rows startPoint.Y-size..nextPoint.Y+size. Example: size 1,
        /// start (20,7), next (16,7). Columns run from 18 (20-2) to 15 (16-1), swapped to 15..18,
        /// over rows 6..8. The start square already covered 19..21.
        /// </summary>
        private unsafe void ErodeMoveHorizontal(uint* dstImagePointer, int imageWidthStepDivededByFour,
            int size, int startPointX, int endPointX, int startPointY, int endPointY,
            ref System.Windows.Media.Media3D.Point3D startPoint, uint labelNo,
            ref System.Windows.Media.Media3D.Point3D nextPoint, int xOffset)
        {
            int direction = xOffset > 0 ? 1 : -1;

            int scanStartX = (int)(startPoint.X + (size * direction + direction));
            int scanEndX = (int)(nextPoint.X + (size * direction));
            int scanStartY = (int)(startPoint.Y - size);
            int scanEndY = (int)(nextPoint.Y + size);
            #region Adjust_Scan_StartEndXY
            // The same two-sided clamping as the vertical sweep, with the same reason.
            if (scanStartX < startPointX)
            {
                scanStartX = startPointX;
            }
            else if (scanStartX > endPointX)
            {
                scanStartX = endPointX;
            }
            if (scanEndX < startPointX)
            {
                scanEndX = startPointX;
            }
            else if (scanEndX > endPointX)
            {
                scanEndX = endPointX;
            }
            if (scanStartY < startPointY)
            {
                scanStartY = startPointY;
            }
            else if (scanStartY > endPointY)
            {
                scanStartY = endPointY;
            }
            if (scanEndY < startPointY)
            {
                scanEndY = startPointY;
            }
            else if (scanEndY > endPointY)
            {
                scanEndY = endPointY;
            }
            #endregion

            // Min→Maxの順になるように調整
            if (scanStartX > scanEndX)
            {
                int swap = scanStartX;
                scanStartX = scanEndX;
                scanEndX = swap;
                direction = direction * -1;
            }
            for (int y = scanStartY; y <= scanEndY; ++y)
            {
                int heightIndex = imageWidthStepDivededByFour * y;
                for (int x = scanStartX; x <= scanEndX; ++x)
                {
                    if (*(dstImagePointer + heightIndex + x) == labelNo)
                    {
                        dstImagePointer[heightIndex + x] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Handles every edge that is not purely vertical or horizontal. It steps one pixel in X
        /// and one in Y from startPoint, clears a single widened row segment at each step, and then
        /// clears a square around nextPoint. The walk stops as soon as either coordinate passes
        /// nextPoint, so it visits min(|dx|,|dy|)+1 rows. Example: start (10,10), next (13,12) give
        /// moveEnd (14,13). The steps visit (10,10), (11,11) and (12,12), then stop when y reaches
        /// 13.
        /// </summary>
        private unsafe void ErodeMoveDiagonal(uint* srcImagePointer, uint* dstImagePointer,
            int imageWidth, int imageHeight, int imageWidthStepDivededByFour,
            int size, int startPointX, int endPointX, int startPointY, int endPointY,
            ref System.Windows.Media.Media3D.Point3D startPoint, uint labelNo,
            ref System.Windows.Media.Media3D.Point3D nextPoint, int xOffset, int yOffset)
        {
            int xDirection = xOffset > 0 ? 1 : -1;
            int yDirection = yOffset > 0 ? 1 : -1;
            int moveStartX = (int)startPoint.X;
            int moveStartY = (int)startPoint.Y;
            // Each end lies one step past nextPoint, so with |dx| equal to |dy| the walk includes
            // nextPoint itself. Every end is at least one pixel away from the start, so the loop
            // always runs at least once.
            int moveEndX = (int)nextPoint.X + xDirection;
            int moveEndY = (int)nextPoint.Y + yDirection;
            // Keeps the widening of the last walk step; the square around nextPoint reuses it
            // after the loop.
            int[] leftRightOffset = new int[2] { 0, 0 };

            // At each step the row segment runs size pixels to each side of the current pixel. It
            // reaches one more pixel on a side where CalcHorizontalOffsetFromErodeMoveDiagonal
            // reports a border neighbor.
            while (moveStartX != moveEndX && moveStartY != moveEndY)
            {
                // 水平方向の線追加判定
                leftRightOffset = CalcHorizontalOffsetFromErodeMoveDiagonal(srcImagePointer,
                    imageWidth, imageHeight, imageWidthStepDivededByFour, labelNo, moveStartX, moveStartY);

                // Erode開始X,終了X、再考慮
                int scanStartX = moveStartX - size - leftRightOffset[0];
                int scanEndX = moveStartX + size + leftRightOffset[1];
                #region Adjust_Scan_StartEndYX
                // The per-step segment is clipped to the image width, not to the bounding box. Its
                // row always lies between startPoint.Y and nextPoint.Y.
                if (scanStartX < 0)
                {
                    scanStartX = 0;
                }
                if (scanEndX > (imageWidth - 1))
                {
                    scanEndX = imageWidth - 1;
                }
                #endregion

                int pixelIndex = imageWidthStepDivededByFour * moveStartY;
                for (int x = scanStartX; x <= scanEndX; ++x)
                {
                    if (*(dstImagePointer + pixelIndex + x) == labelNo)
                    {
                        dstImagePointer[pixelIndex + x] = 0;
                    }
                }
                moveStartX += xDirection;
                moveStartY += yDirection;
            }

            // The square around nextPoint is widened horizontally by the last step's offsets and
            // clipped to the bounding box like the other helpers.
            int scanStartX2 = (int)nextPoint.X - (size + leftRightOffset[0]);
            int scanEndX2 = (int)nextPoint.X + (size + leftRightOffset[1]);
            int scanStartY2 = (int)nextPoint.Y - size;
            int scanEndY2 = (int)nextPoint.Y + size;
            #region Adjust_Scan_StartEndXY
            if (scanStartX2 < startPointX)
            {
                scanStartX2 = startPointX;
            }
            if (scanEndX2 > endPointX)
            {
                scanEndX2 = endPointX;
            }
            if (scanStartY2 < startPointY)
            {
                scanStartY2 = startPointY;
            }
            if (scanEndY2 > endPointY)
            {
                scanEndY2 = endPointY;
            }
            #endregion
            for (int y = scanStartY2; y <= scanEndY2; ++y)
            {
                int heightIndex = imageWidthStepDivededByFour * y;
                for (int x = scanStartX2; x <= scanEndX2; ++x)
                {
                    if (*(dstImagePointer + heightIndex + x) == labelNo)
                    {
                        dstImagePointer[heightIndex + x] = 0;
                    }
                }
            }

        }

        /// <summary>
        /// Decides, for the pixel left and the pixel right of (targetX,targetY), whether the
        /// diagonal row segment reaches one pixel further on that side. A side gets 1 when its
        /// neighbor in src holds labelNo and at least one of that neighbor's surrounding pixels is
        /// 0 or 0xffffffff. Otherwise the side gets 0. Returns {left, right}.
        /// </summary>
        private unsafe int[] CalcHorizontalOffsetFromErodeMoveDiagonal(uint* srcImagePointer,
                    int imageWidth, int imageHeight, int imageWidthStepDivededByFour,
                    uint labelNo, int targetX, int targetY)
        {
            int[] leftRightOffset = new int[2];
            int[,] leftRight =
                    {
                            {targetX - 1, targetY} ,
                            {targetX + 1, targetY}
                        };
            // The left neighbor is tested only when targetX > 0, and the right one only when
            // targetX < imageWidth-2. A pixel in the last column is therefore never examined as a
            // right neighbor. The && short-circuit skips the read when the bound fails.
            bool[] continueLabelNoJudgment =
                    {
                        targetX > 0 && *(srcImagePointer + imageWidthStepDivededByFour * targetY + targetX - 1) == labelNo,
                        targetX < imageWidth-2 && *(srcImagePointer + imageWidthStepDivededByFour * targetY + targetX + 1) == labelNo
                    };
            for (int i = 0; i < leftRightOffset.Length; ++i)
            {
                if (continueLabelNoJudgment[i])
                {
                    int x = leftRight[i, 0];
                    int y = leftRight[i, 1];
                    int leftX = x - 1;
                    // Positions beyond the image edge count as labeled, so the image border alone
                    // never makes a neighbor a border pixel.
                    bool isGetLeftX = leftX > -1;
                    int rightX = x + 1;
                    bool isGetRightX = rightX < imageWidth;
                    int upperY = y - 1;
                    bool isGetUpperY = upperY > -1;
                    int lowerY = y + 1;
                    bool isGetLowerY = lowerY < imageHeight;
                    // isInside requires every in-image pixel of the 3x3 block around (x,y), except
                    // the center, to be neither 0 nor 0xffffffff. Any label counts, not only
                    // labelNo, and the target pixel itself is one of the tested pixels. Example:
                    // target (10,5), left neighbor (9,5) holds labelNo and (8,4) is 0. Then
                    // isInside is false and the left offset becomes 1.
                    bool isInside =
                        (!isGetUpperY
                            || ((!isGetLeftX || (*(srcImagePointer + imageWidthStepDivededByFour * upperY + leftX) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * upperY + leftX) != 0xffffffff))
                                && (*(srcImagePointer + imageWidthStepDivededByFour * upperY + x) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * upperY + x) != 0xffffffff)
                                && (!isGetRightX || (*(srcImagePointer + imageWidthStepDivededByFour * upperY + rightX) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * upperY + rightX) != 0xffffffff))))
                        && (!isGetLeftX || (*(srcImagePointer + imageWidthStepDivededByFour * y + leftX) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * y + leftX) != 0xffffffff))
                        && (!isGetRightX || (*(srcImagePointer + imageWidthStepDivededByFour * y + rightX) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * y + rightX) != 0xffffffff))
                        && (!isGetLowerY
                            || ((!isGetLeftX || (*(srcImagePointer + imageWidthStepDivededByFour * lowerY + leftX) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * lowerY + leftX) != 0xffffffff))
                                && (*(srcImagePointer + imageWidthStepDivededByFour * lowerY + x) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * lowerY + x) != 0xffffffff)
                                && (!isGetRightX || (*(srcImagePointer + imageWidthStepDivededByFour * lowerY + rightX) != 0 && *(srcImagePointer + imageWidthStepDivededByFour * lowerY + rightX) != 0xffffffff))));
                    if (!isInside)
                    {
                        leftRightOffset[i] = 1;
                    }
                }
            }
            return leftRightOffset;
        }

        /// <summary>
        /// Allocates an F32 destination with src's size and plane count, fills it with src minus
        /// subImage and returns it. If an AbortedException escapes, the new image is released
        /// before the exception is rethrown.
        /// </summary>
        public IImageData SubRegion(IImageData src, IImageData subImage)
        {
            IImageData dst = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.SubRegion(src, subImage, dst);
            }
            catch (AbortedException e)
            {
                this.ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// Keeps each labeled src pixel only where subImage is unlabeled (0 or uint.MaxValue) at
        /// the same position; every other pixel of dst is 0. Only pixels equal to a blob's Label2D
        /// inside its bounding box are considered. Example: a src pixel 7 over subImage 0 stays 7,
        /// and over subImage 3 it becomes 0.
        /// </summary>
        public unsafe void SubRegion(IImageData src, IImageData subImage, IImageData dst)
        {
            #region Check Parameter
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (subImage == null || subImage.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "subImage");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            #endregion

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_subImage = subImage as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            o_dst.RepLabel = new SortedList<Region.LabelInfo, Region.LabelInfo>();
            o_dst.ZstackLink = new SortedList<Region.LabelInfo, List<Region.LabelInfo>>();
            o_dst.Feature2D = new OcvImageDataFeature2D();

            foreach (KeyValuePair<Region.LabelInfo, List<Region.LabelInfo>> e in o_src.ZstackLink)
            {
                o_dst.ZstackLink.Add(e.Key, new List<Region.LabelInfo>());
            }

            for (int z = 0; z < o_src.NumImages; ++z)
            {
                if (isStoping)
                {
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
                byte* srcImagePointer = o_src.OImage[z].ImageDataPtr;
                byte* initImagePointer = o_subImage.OImage[z].ImageDataPtr;
                byte* dstImagePointer = o_dst.OImage[z].ImageDataPtr;
                // The same byte offset is used in src, subImage and dst, which relies on all three
                // sharing width and row stride.
                int widthStep = o_src.OImage[z].WidthStep;

                o_dst.OImage[z].SetZero();

                foreach (Region.LabelInfo label in o_src.Feature2D.LabelInfoList)
                {
                    if (label.Z != z) { continue; }

                    uint labelNo = label.Label2D;
                    int x = (int)o_src.Feature2D.BlobsMinX[label];
                    int y = (int)o_src.Feature2D.BlobsMinY[label];
                    int endX = (int)o_src.Feature2D.BlobsMaxX[label];
                    int endY = (int)o_src.Feature2D.BlobsMaxY[label];
                    // Pixel address = row * widthStep bytes + k * 4 bytes, one 4-byte label per
                    // pixel; both limits are inclusive.
                    for (uint j = (uint)y; j <= endY; j++)
                    {
                        long rowOffset = widthStep * j;
                        for (uint k = (uint)x; k <= endX; k++)
                        {
                            if (*((uint*)(srcImagePointer + rowOffset + (k * 4))) == labelNo)
                            {
                                uint subPixel = *((uint*)(initImagePointer + rowOffset + (k * 4)));
                                if ((subPixel == 0) || (subPixel == uint.MaxValue))
                                {
                                    *((uint*)(dstImagePointer + rowOffset + (k * 4))) = labelNo;
                                }
                            }
                        }
                    }
                }
                // As in ErodeRegion, UpdateImageData follows each finished plane and
                // UpdateZStackLinkLabel follows the last one.
                this.UpdateImageData(src, ref dst, z);
            }
            this.UpdateZStackLinkLabel(ref dst);
        }

        /// <summary>
        /// The same allocation and abort cleanup as the two-argument SubRegion, for the
        /// intersection with andImage.
        /// </summary>
        public IImageData AndRegion(IImageData src, IImageData andImage)
        {
            IImageData dst = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.AndRegion(src, andImage, dst);
            }
            catch (AbortedException e)
            {
                this.ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// Keeps each labeled src pixel only where andImage holds a label (neither 0 nor
        /// uint.MaxValue). The kept pixel takes the src label, not the andImage value. Example: src
        /// 7 over andImage 3 gives 7, and over andImage 0 gives 0.
        /// </summary>
        public unsafe void AndRegion(IImageData src, IImageData andImage, IImageData dst)
        {
            #region Check Parameter
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (andImage == null || andImage.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "andImage");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            #endregion

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_andImage = andImage as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            o_dst.RepLabel = new SortedList<Region.LabelInfo, Region.LabelInfo>();
            o_dst.ZstackLink = new SortedList<Region.LabelInfo, List<Region.LabelInfo>>();
            o_dst.Feature2D = new OcvImageDataFeature2D();

            foreach (KeyValuePair<Region.LabelInfo, List<Region.LabelInfo>> e in o_src.ZstackLink)
            {
                o_dst.ZstackLink.Add(e.Key, new List<Region.LabelInfo>());
            }

            for (int z = 0; z < o_src.NumImages; ++z)
            {
                byte* srcImagePointer = o_src.OImage[z].ImageDataPtr;
                byte* andImagePointer = o_andImage.OImage[z].ImageDataPtr;
                byte* dstImagePointer = o_dst.OImage[z].ImageDataPtr;
                int widthStep = o_src.OImage[z].WidthStep;

                o_dst.OImage[z].SetZero();

                foreach (Region.LabelInfo label in o_src.Feature2D.LabelInfoList)
                {
                    if (label.Z != z) { continue; }

                    uint labelNo = label.Label2D;
                    int x = (int)o_src.Feature2D.BlobsMinX[label];
                    int y = (int)o_src.Feature2D.BlobsMinY[label];
                    // width and height here hold the bounding box's maximum X and Y, used as
                    // inclusive end coordinates.
                    int width = (int)o_src.Feature2D.BlobsMaxX[label];
                    int height = (int)o_src.Feature2D.BlobsMaxY[label];
                    for (uint j = (uint)y; j <= height; j++)
                    {
                        long rowOffset = widthStep * j;
                        for (uint k = (uint)x; k <= width; k++)
                        {
                            if (*((uint*)(srcImagePointer + rowOffset + (k * 4))) == labelNo)
                            {
                                uint andPixel = *((uint*)(andImagePointer + rowOffset + (k * 4)));
                                if ((andPixel != 0) && (andPixel != uint.MaxValue))
                                {
                                    *((uint*)(dstImagePointer + rowOffset + (k * 4))) = labelNo;
                                }
                            }
                        }
                    }
                }
                this.UpdateImageData(src, ref dst, z);
            }
            this.UpdateZStackLinkLabel(ref dst);
        }

        /// <summary>
        /// The same allocation and abort cleanup as the other two-argument overloads, for
        /// ExpandRegion2D.
        /// </summary>
        public IImageData ExpandRegion2D(IImageData src, IImageData expandArea)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ExpandRegion2D(src, expandArea, dst);
            }
            catch (AbortedException e)
            {
                ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// The ExpandRegion2D() function will generate a destination image 
        /// by expanding the region of the source image. The function spreads each pixel that has a "Label Value" 
        /// in the source image to the adjacent pixels in the X Y coordinate system. 
        /// There is no restriction on the X Y direction, but labeled pixels are not replaced.
        /// 1. The label value should be an integer of 1 or higher. 
        /// 2. The Z data component is 1.
        /// Restricts spread of pixels by "Expand Area" image
        /// </summary>
        /// <param name="src">Source image</param>
        /// <param name="expandArea">Image mask that can divide the image into regions by 1 or more multi-bit integer </param>
        /// <param name="dst">Destination image</param>
        public void ExpandRegion2D(IImageData src, IImageData expandArea, IImageData dst)
        {
            #region Check Parameter
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }
            if (expandArea == null || expandArea.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "expandArea");
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }
            #endregion

            OcvImageData o_src = src as OcvImageData;
            OcvImageData o_expandArea = expandArea as OcvImageData;
            OcvImageData o_dst = dst as OcvImageData;

            int width = o_src.Width;
            int height = o_src.Height;
            // labelCnt is the number of ZstackLink entries in src; it later fixes the keys
            // 1..labelCnt of repLabelInfoDic.
            int labelCnt = o_src.ZstackLink.Count;

            o_dst.RepLabel = new SortedList<Region.LabelInfo, Region.LabelInfo>();
            o_dst.ZstackLink = new SortedList<Region.LabelInfo, List<Region.LabelInfo>>();
            o_dst.Feature2D = new OcvImageDataFeature2D();
            foreach (KeyValuePair<Region.LabelInfo, List<Region.LabelInfo>> e in o_src.ZstackLink)
            {
                o_dst.ZstackLink.Add(e.Key, new List<Region.LabelInfo>());
            }

            // The mask passes through FilterLabels and then DivideEachRegion. The intermediate
            // image is released in finally whether or not the division throws, and only the
            // divided image is used for expansion.
            OcvImageData o_areaImage = FilterLabels(o_expandArea) as OcvImageData;
            OcvImageData o_divideEachRegionImage;
            try
            {
                o_divideEachRegionImage = DivideEachRegion(o_areaImage) as OcvImageData;
            }
            finally
            {
                ReleaseIImageData(o_areaImage);
            }

            // Planes are expanded independently, and the stop flag is checked before each one.
            for (int z = 0; z < o_src.NumImages; ++z)
            {
                if (isStoping)
                {
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
                ExpandRegion2D_Base(o_src, o_divideEachRegionImage, o_dst, width, height, z);
            }

            // The divided area image is released once every plane has been expanded.
            ReleaseIImageData(o_divideEachRegionImage);

            // Feature2D is replaced again after all planes are written and then passed with
            // repLabelInfoDic to CreateFeature2DFromIplImageWithIndex.
            o_dst.Feature2D = new OcvImageDataFeature2D();

            Dictionary<uint, List<Region.LabelInfo>> repLabelInfoDic = new Dictionary<uint, List<Region.LabelInfo>>();
            // Creates one empty list per key 1..labelCnt, so 3 source links give keys 1, 2 and 3;
            // no key 0 is created.
            for (int labelCnt2 = 0; labelCnt2 < labelCnt; labelCnt2++)
            {
                repLabelInfoDic[(uint)(labelCnt2 + 1)] = new List<Region.LabelInfo>();
            }

            CreateFeature2DFromIplImageWithIndex(ref o_dst, ref repLabelInfoDic);

            // The RepLabel and ZstackLink set up at the start, seeded keys included, are discarded
            // here. SetRepLabelAndZstackLink then rebuilds them from repLabelInfoDic.
            o_dst.RepLabel = new SortedList<Region.LabelInfo, Region.LabelInfo>();
            o_dst.ZstackLink = new SortedList<Region.LabelInfo, List<Region.LabelInfo>>();

            SetRepLabelAndZstackLink(ref o_dst, repLabelInfoDic);
        }

        /// <summary>
        /// Expands one plane in three steps. First, dst receives the source labels from each
        /// bounding box. Next, InitExpandPoint returns the point sets to expand and fills
        /// noExpandCheckDic. Finally, each set is grown by repeated ExpandPoint calls over the
        /// shared dst and map buffers. When no set is returned, only WriteNoExpandLabel runs.
        /// </summary>
        private unsafe void ExpandRegion2D_Base(OcvImageData o_src, OcvImageData o_expandArea, OcvImageData o_dst,
            int imageWidth, int imageHeight, int z)
        {
            byte* srcImagePointer = o_src.OImage[z].ImageDataPtr;
            byte* dstImagePointer = o_dst.OImage[z].ImageDataPtr;
            byte* o_expandAreaImagePointer = o_expandArea.OImage[z].ImageDataPtr;
            // src's byte stride is used for src, dst, the area image and the map's offset table.
            int imageWidthStep = o_src.OImage[z].WidthStep;

            // Zeroed first so pixels outside every bounding box start unlabeled.
            o_dst.OImage[z].SetZero();

            // Expand対象以外の領域をDstImageにWriteする
            InitializeDstImage(o_src, z, srcImagePointer, dstImagePointer, imageWidthStep);

            // Check対象ポイント抽出および、Expandしないポイント抽出
            Dictionary<uint, int> noExpandCheckDic;
            // InitExpandPoint receives the candidate points from GetCheckPoint and the
            // already-initialized dst plane.
            List<HashSet<int>> multiPointArea =
                InitExpandPoint(z, GetCheckPoint(o_src, z), dstImagePointer, o_expandArea,
                imageWidth, imageHeight, imageWidthStep, 4, out noExpandCheckDic);

            // Expand対象ポイントが存在していればExpand処理を実施
            if (multiPointArea.Count > 0)
            {
                #region Create Check Map Data
                Dictionary<int, int[,]> offsetPointerDic;
                // The map image and its offset table are built only when there is at least one
                // point set to expand.
                IplImage mapImage = InitializeCheckMapImage(imageWidth, imageHeight, imageWidthStep, out offsetPointerDic);
                #endregion
                byte* mapImagePointer = mapImage.ImageDataPtr;


                // ExpandしないポイントをDstImageにWrite
                WriteNoExpandLabelAndExpandMap(dstImagePointer, o_expandAreaImagePointer, mapImagePointer,
                    imageWidth, imageHeight, imageWidthStep, noExpandCheckDic);

                // Partitioner.Create splits the set indices into ranges, and each task processes
                // its sets one after another. A set is finished when ExpandPoint returns an empty
                // set; each call receives the set returned by the previous one.
                Parallel.ForEach(
                    Partitioner.Create(0, multiPointArea.Count),
                    (range, loopState) =>
                    {
                        for (int index = range.Item1; index < range.Item2; ++index)
                        {
                            HashSet<int> expandPoints = multiPointArea[index];
                            while (expandPoints.Count != 0)
                            {
                                expandPoints = ExpandPoint(expandPoints, dstImagePointer,
                                    imageWidth, imageHeight, imageWidthStep,
                                    mapImagePointer, offsetPointerDic);
                            }
                        }
                    }
                );
                // Parallel.ForEach returns only after every range has finished, so the map is no
                // longer in use when it is released.
                Cv.ReleaseImage(mapImage);
            }
            // Expand対象ポイントがない場合はExpandしないポイントをDstImageにWrite
            else
            {
                // Without point sets no map exists, so the non-expanding labels are written
                // without it.
                WriteNoExpandLabel(dstImagePointer, o_expandAreaImagePointer, imageWidth, imageHeight,
                    imageWidthStep, noExpandCheckDic);
            }
        }

        // 初段のMapはopenCV用のポインタではなく、Expand処理用のポインタ。
        private static unsafe IplImage InitializeCheckMapImage(int width, int height, int imageWidthStep,
                    out Dictionary<int, int[,]> offsetPointerDic)
        {
            // In map values, L (1) marks an existing left neighbor, R (2) a right one, U (4) an
            // upper one and D (8) a lower one; for example, top-left 10 = R+D. In offsetPointerDic
            // the first column holds the opposite bit, the one that points from the neighbor back
            // to this pixel.
            const int R = 2;
            const int L = 1;
            const int D = 8;
            const int U = 4;

            // Every pixel starts at 15 (all four neighbors exist). Edges and corners are then
            // overwritten with only the bits of neighbors inside the image. Example: the top row
            // gets 11 = L+R+D and the right column 13 = L+U+D.
            IplImage mapImage = new IplImage(width, height, BitDepth.S32, 1);
            int mapWidthStep = mapImage.WidthStep;
            mapImage.Set(CvScalar.ScalarAll(15));

            #region 左上隅
            *(int*)mapImage.ImageDataPtr = 10;
            #endregion

            #region 右上
            *(int*)(mapImage.ImageDataPtr + (width - 1) * 4) = 9;
            #endregion

            #region 左下
            *(int*)(mapImage.ImageDataPtr + mapWidthStep * (height - 1)) = 6;
            #endregion

            #region 右下
            *(int*)(mapImage.ImageDataPtr + mapWidthStep * (height - 1) + (width - 1) * 4) = 5;
            #endregion

            #region 上部
            // Top and bottom rows share one loop. x runs from 1 to width-2, so the corner values
            // written above are kept.
            int* mapHeadUpPointer = (int*)(mapImage.ImageDataPtr + 4);
            int* mapHeadLowerPointer = (int*)(mapImage.ImageDataPtr + mapWidthStep * (height - 1) + 4);
            for (int x = 1; x < width - 1; x++)
            {
                *mapHeadUpPointer = 11;
                *mapHeadLowerPointer = 7;
                mapHeadUpPointer++;
                mapHeadLowerPointer++;
            }
            #endregion

            #region 左右
            // Left and right columns use byte pointers stepped by the map's own stride and written
            // as ints.
            byte* mapHeadLeftPointer = mapImage.ImageDataPtr + mapWidthStep;
            byte* mapHeadRightPointer = mapImage.ImageDataPtr + mapWidthStep + (width - 1) * 4;
            for (int y = 1; y < height - 1; y++)
            {
                *(int*)mapHeadLeftPointer = 14;
                *(int*)mapHeadRightPointer = 13;
                mapHeadLeftPointer += mapWidthStep;
                mapHeadRightPointer += mapWidthStep;
            }
            #endregion

            // Horizontal neighbors are 4 bytes away; vertical offsets use imageWidthStep, the
            // source stride, not mapWidthStep.
            int offsetPixel = 4;
            #region Offset Pointer Dictionary
            // Every value 0..15 maps to one row per set bit, in bit order: {bit pointing back from
            // the neighbor, byte offset to that neighbor}. Example: 10 (top-left) gives {L, +4}
            // for the right neighbor and {U, +imageWidthStep} for the lower one, and 0 gives no
            // rows.
            offsetPointerDic = new Dictionary<int, int[,]>();
            offsetPointerDic.Add(0, new int[0, 0]);
            offsetPointerDic.Add(1, new int[1, 2] { { R, -1 * offsetPixel } });
            offsetPointerDic.Add(2, new int[1, 2] { { L, 1 * offsetPixel } });
            offsetPointerDic.Add(4, new int[1, 2] { { D, -1 * imageWidthStep } });
            offsetPointerDic.Add(8, new int[1, 2] { { U, 1 * imageWidthStep } });
            offsetPointerDic.Add(3, new int[2, 2] { { R, -1 * offsetPixel }, { L, 1 * offsetPixel } });
            offsetPointerDic.Add(5, new int[2, 2] { { R, -1 * offsetPixel }, { D, -1 * imageWidthStep } });
            offsetPointerDic.Add(9, new int[2, 2] { { R, -1 * offsetPixel }, { U, 1 * imageWidthStep } });
            offsetPointerDic.Add(6, new int[2, 2] { { L, 1 * offsetPixel }, { D, -1 * imageWidthStep } });
            offsetPointerDic.Add(10, new int[2, 2] { { L, 1 * offsetPixel }, { U, 1 * imageWidthStep } });
            offsetPointerDic.Add(12, new int[2, 2] { { D, -1 * imageWidthStep }, { U, 1 * imageWidthStep } });
            offsetPointerDic.Add(7, new int[3, 2] { { R, -1 * offsetPixel }, { L, 1 * offsetPixel }, { D, -1 * imageWidthStep } });
            offsetPointerDic.Add(11, new int[3, 2] { { R, -1 * offsetPixel }, { L, 1 * offsetPixel }, { U, 1 * imageWidthStep } });
            offsetPointerDic.Add(13, new int[3, 2] { { R, -1 * offsetPixel }, { D, -1 * imageWidthStep }, { U, 1 * imageWidthStep } });
            offsetPointerDic.Add(14, new int[3, 2] { { L, 1 * offsetPixel }, { D, -1 * imageWidthStep }, { U, 1 * imageWidthStep } });
            offsetPointerDic.Add(15, new int[4, 2] { { R, -1 * offsetPixel }, { L, 1 * offsetPixel }, { D, -1 * imageWidthStep }, { U, 1 * imageWidthStep } });
            #endregion

            return mapImage;
        }

        /// <summary>
        /// Copies each blob's bounding box on plane z from src into dst with uint.MaxValue written
        /// as 0. This is the same copy ErodeRegion does with row pointers. Every pixel in a box is
        /// copied, including other labels inside it. Pixels outside all boxes keep the value dst
        /// already had.
        /// </summary>
        private static unsafe void InitializeDstImage(OcvImageData o_src, int z, byte* srcImagePointer, byte* dstImagePointer, int imageWidthStep)
        {
            foreach (Region.LabelInfo label in o_src.Feature2D.LabelInfoList)
            {
                if (label.Z != z) { continue; }

                int x = (int)o_src.Feature2D.BlobsMinX[label];
                // x and wy are the box's minimum X and Y; width and height are its maximum X and
                // Y, all inclusive.
                int wy = (int)o_src.Feature2D.BlobsMinY[label];
                int width = (int)o_src.Feature2D.BlobsMaxX[label];
                int height = (int)o_src.Feature2D.BlobsMaxY[label];
                for (uint y = (uint)wy; y <= height; y++)
                {
                    long widthStepOffset = imageWidthStep * y;
                    for (uint wx = (uint)x; wx <= width; wx++)
                    {
                        uint labelNo = *((uint*)(srcImagePointer + widthStepOffset + (wx * 4)));
                        if (labelNo == uint.MaxValue)
                        {
                            labelNo = 0;
                        }
                        *((uint*)(dstImagePointer + widthStepOffset + (wx * 4))) = labelNo;
                    }
                }
            }
        }
    }
}
