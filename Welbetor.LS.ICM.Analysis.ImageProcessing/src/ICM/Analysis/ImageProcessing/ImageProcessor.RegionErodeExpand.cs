/*
 * Edits labeled 32-bit images slice by slice, where each pixel holds a region label read as uint,
 * 0 is background, and the region tests treat uint.MaxValue like 0. The Erode helpers clear the
 * pixels of one label inside clamped rectangles or row segments around a start point and along the
 * path to a next point. For diagonal rows, CalcHorizontalOffsetFromErodeMoveDiagonal widens a row
 * by one pixel on a side where a same-label boundary pixel sits. SubRegion and AndRegion keep a
 * label's pixels only where a second image is empty or set, ExpandRegion grows labels into an
 * allowed area by repeated ExpandPoint passes, and the 3D variants go through ExpandRegionBase3D.
 * SubRegion, AndRegion and ExpandRegion first reset the output's label metadata, then write
 * pixels, then call UpdateImageData per slice and UpdateZStackLinkLabel at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
#pragma warning disable 1570

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Clears to 0 every pixel equal to labelNo in the square of half-width size centred on
        /// startPoint, clipped to the inclusive window startPointX..endPointX by
        /// startPointY..endPointY; pixels of other labels are left untouched. Each pixel is 4 bytes
        /// wide, so its address is row * imageWidthStep + 4 * x. Example: startPoint (10, 3), size
        /// 2 and window 0..99 give x 8..12 and y 1..5; with startPointY 2 the rows become 2..5.
        /// </summary>
        private unsafe void ErodeRectFromStartPoint(byte* dstImagePointer, int imageWidthStep, int size,
            int startPointX, int endPointX, int startPointY, int endPointY,
            Point3D startPoint, uint labelNo)
        {
            // The int cast truncates fractional coordinates toward zero before any clamping.
            var leftMaxRange = (int) (startPoint.X - size);
            var rightMaxRange = (int) (startPoint.X + size);
            var topMaxRange = (int) (startPoint.Y - size);
            var bottomMaxRange = (int) (startPoint.Y + size);

            // Only the lower bounds are raised and only the upper bounds lowered, so a square
            // lying wholly outside the window gives an empty loop rather than a clipped edge.
            if (leftMaxRange < startPointX)
            {
                leftMaxRange = startPointX;
            }
            if (rightMaxRange > endPointX)
            {
                rightMaxRange = endPointX;
            }
            if (topMaxRange < startPointY)
            {
                topMaxRange = startPointY;
            }
            if (bottomMaxRange > endPointY)
            {
                bottomMaxRange = endPointY;
            }

            
            for (int tempY = topMaxRange; tempY <= bottomMaxRange; tempY++)
            {
                int dstTopOffset = imageWidthStep * tempY;

                for (int tempX = leftMaxRange; tempX <= rightMaxRange; tempX++)
                {
                    // The same 4 bytes are read as uint and written as int; writing 0 turns the
                    // pixel into background for every other test in this class.
                    if (*(uint*)(dstImagePointer + dstTopOffset + 4 * tempX) == labelNo)
                    {
                        *(int*)(dstImagePointer + dstTopOffset + 4 * tempX) = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Clears labelNo pixels in the band newly covered when the erosion square moves vertically
        /// from startPoint to nextPoint, on the basis that the square around startPoint was already
        /// cleared. Rows run from just past that square's edge in the direction of yOffset to the
        /// far edge of the square around nextPoint. Columns span startPoint.X - size to nextPoint.X
        /// + size. Only the sign of yOffset is used.
        /// </summary>
        private unsafe void ErodeMoveVertical(byte* dstImagePointer, int imageWidthStep, int size,
            int startPointX, int endPointX, int startPointY, int endPointY,
            ref Point3D startPoint, uint labelNo, ref Point3D nextPoint, int yOffset)
        {
            int yOffsetSign = (yOffset > 0 ? 1 : -1);

            var xMinRange = (int)(startPoint.X - size);
            var xMaxRange = (int)(nextPoint.X + size);
            // Example: startPoint.Y 10, size 2, yOffset +1 and nextPoint.Y 11 give yMin 13 and
            // yMax 13, the single new row; moving up to 9 instead gives 7 and 7.
            var yMinRange = (int)(startPoint.Y + size * yOffsetSign + yOffsetSign);
            var yMaxRange = (int)(nextPoint.Y + size * yOffsetSign);

            // Each bound is clamped at both ends of the window, so a band that leaves the window
            // collapses onto the window's edge row or column instead of becoming empty.
            if (xMinRange < startPointX)
            {
                xMinRange = startPointX;
            }
            else if (xMinRange > endPointX)
            {
                xMinRange = endPointX;
            }

            if (xMaxRange < startPointX)
            {
                xMaxRange = startPointX;
            }
            else if (xMaxRange > endPointX)
            {
                xMaxRange = endPointX;
            }

            if (yMinRange < startPointY)
            {
                yMinRange = startPointY;
            }
            else if (yMinRange > endPointY)
            {
                yMinRange = endPointY;
            }

            if (yMaxRange < startPointY)
            {
                yMaxRange = startPointY;
            }
            else if (yMaxRange > endPointY)
            {
                yMaxRange = endPointY;
            }

            // Upward moves give yMin above yMax; for example startPoint.Y 10, nextPoint.Y 5 and
            // size 2 give 7 and 3. The pair is swapped so the loop runs ascending over 3..7.
            if (yMinRange > yMaxRange)
            {
                int temp = yMinRange;
                yMinRange = yMaxRange;
                yMaxRange = temp;
                yOffsetSign *= -1;
            }

            for (int tempY = yMinRange; tempY <= yMaxRange; tempY++)
            {
                int dstTopOffset = imageWidthStep * tempY;

                for (int tempX = xMinRange; tempX <= xMaxRange; tempX++)
                {
                    if (*(uint*)(dstImagePointer + dstTopOffset + 4 * tempX) == labelNo)
                    {
                        *(int*)(dstImagePointer + dstTopOffset + 4 * tempX) = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal counterpart of ErodeMoveVertical. Columns run from one past the edge of the
        /// square around startPoint in the direction of xOffset to the far edge of the square
        /// around nextPoint. Rows span startPoint.Y - size to nextPoint.Y + size, with the same
        /// two-sided clamping and swap.
        /// </summary>
        private unsafe void ErodeMoveHorizontal(byte* dstImagePointer, int imageWidthStep, int size,
            int startPointX, int endPointX, int startPointY, int endPointY,
            ref Point3D startPoint, uint labelNo, ref Point3D nextPoint, int xOffset)
        {
            int xOffsetSign = (xOffset > 0 ? 1 : -1);

            // Example: startPoint.X 20, size 3, xOffset -1 and nextPoint.X 18 give xMin 16 and
            // xMax 15, which are swapped below to 15..16. Those are the two columns the new square
            // covers beyond the old 17..23.
            var xMinRange = (int) (startPoint.X + size * xOffsetSign + xOffsetSign);
            var xMaxRange = (int) (nextPoint.X + size * xOffsetSign);
            var yMinRange = (int) (startPoint.Y - size);
            var yMaxRange = (int) (nextPoint.Y + size);

            if (xMinRange < startPointX)
            {
                xMinRange = startPointX;
            }
            else if (xMinRange > endPointX)
            {
                xMinRange = endPointX;
            }

            if (xMaxRange < startPointX)
            {
                xMaxRange = startPointX;
            }
            else if (xMaxRange > endPointX)
            {
                xMaxRange = endPointX;
            }

            if (yMinRange < startPointY)
            {
                yMinRange = startPointY;
            }
            else if (yMinRange > endPointY)
            {
                yMinRange = endPointY;
            }

            if (yMaxRange < startPointY)
            {
                yMaxRange = startPointY;
            }
            else if (yMaxRange > endPointY)
            {
                yMaxRange = endPointY;
            }

            // Leftward moves reach this point with xMin above xMax.
            if (xMinRange > xMaxRange)
            {
                int temp = xMinRange;
                xMinRange = xMaxRange;
                xMaxRange = temp;
                xOffsetSign *= -1;
            }

            for (int tempY = yMinRange; tempY <= yMaxRange; tempY++)
            {
                int dstTopOffset = imageWidthStep * tempY;

                for (int tempX = xMinRange; tempX <= xMaxRange; tempX++)
                {
                    if (*(uint*)(dstImagePointer + dstTopOffset + 4 * tempX) == labelNo)
                    {
                        *(int*)(dstImagePointer + dstTopOffset + 4 * tempX) = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Clears labelNo pixels along a diagonal path from startPoint toward nextPoint, one row
        /// segment per step, then clears a rectangle around nextPoint. A row segment is widened by
        /// one pixel on a side when CalcHorizontalOffsetFromErodeMoveDiagonal reports a same-label
        /// boundary pixel there. Those offsets are read from srcImagePointer, while clearing writes
        /// to dstImagePointer.
        /// </summary>
        private unsafe void ErodeMoveDiagonal(byte* srcImagePointer, byte* dstImagePointer, int imageWidth,
            int imageHeight, int imageWidthStep, int size,
            int startPointX, int endPointX, int startPointY, int endPointY,
            ref Point3D startPoint, uint labelNo, ref Point3D nextPoint, int xOffset, int yOffset)
        {
            int xOffsetSign = (xOffset > 0 ? 1 : -1);
            int yOffsetSign = (yOffset > 0 ? 1 : -1);
            int[] horizontalOffsets = new int[2];

            int searchFa = (int) startPoint.X;
            int searchB = (int) startPoint.Y;
            int searchC = (int) nextPoint.X + xOffsetSign;
            // searchC and searchD are one step past nextPoint, so nextPoint is the last point
            // visited. Example: startPoint (5, 5), nextPoint (7, 7) and positive offsets visit
            // (5,5), (6,6) and (7,7), then stop at 8.
            int searchD = (int) nextPoint.Y + yOffsetSign;

            // first diagonal line.
            while (searchFa != searchC && searchB != searchD)
            {
                // The walk stops as soon as either coordinate reaches its end value, so with
                // unequal x and y distances it covers only the shorter one. The offsets are
                // recomputed at every point.
                horizontalOffsets = CalcHorizontalOffsetFromErodeMoveDiagonal(srcImagePointer, imageWidth, imageHeight,
                    imageWidthStep, labelNo, searchFa, searchB);

                // The segment is clamped to 0..imageWidth - 1, not to the startPointX..endPointX
                // window passed in.
                var minRange = searchFa - size - horizontalOffsets[0];
                var maxRange = searchFa + size + horizontalOffsets[1];
                if (minRange < 0)
                {
                    minRange = 0;
                }

                if (maxRange > imageWidth - 1)
                {
                    maxRange = imageWidth - 1;
                }

                int topOffset = imageWidthStep * searchB;
                for (int tempX = minRange; tempX <= maxRange; tempX++)
                {
                    if (*(uint*)(dstImagePointer + topOffset + 4 * tempX) == labelNo)
                    {
                        *(int*)(dstImagePointer + topOffset + 4 * tempX) = 0;
                    }
                }

                searchFa += xOffsetSign;
                searchB += yOffsetSign;
            }

            // horizontalOffsets here hold the values from the last diagonal point visited, or both
            // 0 if the loop never ran, since the array starts zeroed.
            var remainingXMinRange = (int) nextPoint.X - size - horizontalOffsets[0];
            var remainingXMaxRange = (int) nextPoint.X + size + horizontalOffsets[1];
            var remainingYMinRange = (int) nextPoint.Y - size;
            var remainingYMaxRange = (int) nextPoint.Y + size;
            #region // parameter check part
            // Only one side of each bound is clamped, as in ErodeRectFromStartPoint.
            if (remainingXMinRange < startPointX)
            {
                remainingXMinRange = startPointX;
            }

            if (remainingXMaxRange > endPointX)
            {
                remainingXMaxRange = endPointX;
            }

            if (remainingYMinRange < startPointY)
            {
                remainingYMinRange = startPointY;
            }

            if (remainingYMaxRange > endPointY)
            {
                remainingYMaxRange = endPointY;
            }
            #endregion
            for (int tempY = remainingYMinRange; tempY <= remainingYMaxRange; tempY++)
            {
                int topOffset = imageWidthStep * tempY;

                for (int tempX = remainingXMinRange; tempX <= remainingXMaxRange; tempX++)
                {
                    if (*(uint*)(dstImagePointer + topOffset + 4 * tempX) == labelNo)
                    {
                        *(int*)(dstImagePointer + topOffset + 4 * tempX) = 0;
                    }
                }
            }
        }

        
        /// <summary>
        /// Returns two flags: index 0 for the left neighbour and 1 for the right neighbour of
        /// (targetX, targetY) in srcImagePointer. A flag is 1 when that neighbour holds labelNo and
        /// is a boundary pixel, else 0. A neighbour counts as interior, giving 0, when its top row,
        /// its own left and right pixels and its bottom row all hold a value other than 0 and
        /// uint.MaxValue. Columns outside the image count as satisfied, and any such value
        /// qualifies, not only labelNo.
        /// </summary>
        private unsafe int[] CalcHorizontalOffsetFromErodeMoveDiagonal(byte* srcImagePointer, int imageWidth,
            int imageHeight, int imageWidthStep, uint labelNo,
            int targetX, int targetY)
        {
            int[] horizontalOffsets = new int[2];

            int[,] searchOffsets = new int[,]
            {
                {targetX - 1, targetY},
                {targetX + 1, targetY}
            };

            // A neighbour is examined only if it lies in the image and holds labelNo; the right
            // one also needs targetX < imageWidth - 2. Both reads use row targetY of
            // srcImagePointer, so targetY has to be a valid row.
            bool[] searchConditions = new bool[]
            {
                targetX > 0 && *(uint*)(srcImagePointer + imageWidthStep * targetY + 4 * (targetX - 1)) == labelNo,
                targetX < imageWidth - 2 &&
                *(uint*)(srcImagePointer + imageWidthStep * targetY + 4 * (targetX + 1)) == labelNo
            };

            for (int i = 0; i < horizontalOffsets.Length; i++)
            {
                if (!searchConditions[i])
                {
                    continue;
                }

                int tempX = searchOffsets[i, 0];
                int tempY = searchOffsets[i, 1];
                // These are the 3x3 window around the chosen neighbour and flags for which of its
                // sides lie inside the image.
                int leftTempX = tempX - 1;
                var isLeftMaxRange = leftTempX > -1;
                int rightTempX = tempX + 1;
                var isRightMaxRange = rightTempX < imageWidth;
                int topTempY = tempY - 1;
                var isTopMaxRange = topTempY > -1;
                int bottomTempY = tempY + 1;
                var isBottomMaxRange = bottomTempY < imageHeight;
                #region // edge connection detection
                // The nested tests reach continue, leaving the flag 0, only when the window is
                // filled. A missing top row fails this first test and gives 1. A missing bottom
                // row with the upper rows filled takes the else branch and gives 0. Example: a
                // neighbour surrounded by label pixels gives 0; if any one of its tested pixels is
                // 0, it gives 1.
                if (isTopMaxRange &&
                    (!isLeftMaxRange ||
                     *(uint*)(srcImagePointer + imageWidthStep * topTempY + 4 * leftTempX) != 0 &&
                     *(uint*)(srcImagePointer + imageWidthStep * topTempY + 4 * leftTempX) !=
                     uint.MaxValue) &&
                    (*(uint*)(srcImagePointer + imageWidthStep * topTempY + 4 * tempX) != 0 &&
                     *(uint*)(srcImagePointer + imageWidthStep * topTempY + 4 * tempX) !=
                     uint.MaxValue) &&
                    (!isRightMaxRange ||
                     *(uint*)(srcImagePointer + imageWidthStep * topTempY + 4 * rightTempX) != 0 &&
                     *(uint*)(srcImagePointer + imageWidthStep * topTempY + 4 * rightTempX) !=
                     uint.MaxValue))
                {
                    if (!isLeftMaxRange ||
                        *(uint*)(srcImagePointer + imageWidthStep * tempY + 4 * leftTempX) != 0 &&
                        *(uint*)(srcImagePointer + imageWidthStep * tempY + 4 * leftTempX) !=
                        uint.MaxValue)
                    {
                        if (!isRightMaxRange ||
                            *(uint*)(srcImagePointer + imageWidthStep * tempY + 4 * rightTempX) !=
                            0 &&
                            *(uint*)(srcImagePointer + imageWidthStep * tempY + 4 * rightTempX) !=
                            uint.MaxValue)
                        {
                            if (isBottomMaxRange)
                            {
                                if ((!isLeftMaxRange ||
                                     *(uint*)(srcImagePointer + imageWidthStep * bottomTempY +
                                              4 * leftTempX) != 0 &&
                                     *(uint*)(srcImagePointer + imageWidthStep * bottomTempY +
                                              4 * leftTempX) != uint.MaxValue) &&
                                    (*(uint*)(srcImagePointer + imageWidthStep * bottomTempY +
                                              4 * tempX) != 0 &&
                                     *(uint*)(srcImagePointer + imageWidthStep * bottomTempY +
                                              4 * tempX) != uint.MaxValue) &&
                                    (!isRightMaxRange ||
                                     *(uint*)(srcImagePointer + imageWidthStep * bottomTempY +
                                              4 * rightTempX) != 0 &&
                                     *(uint*)(srcImagePointer + imageWidthStep * bottomTempY +
                                              4 * rightTempX) != uint.MaxValue))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
                #endregion

                // Reached when the neighbour holds labelNo and some tested pixel of its window is
                // 0 or uint.MaxValue, or when it lies in the top image row.
                horizontalOffsets[i] = 1;
            }

            return horizontalOffsets;
        }

        /// <summary>
        /// Allocates an F32 result the size of src and fills it with the three-argument overload.
        /// On AbortedException the result is released before rethrowing.
        /// </summary>
        public IImageData SubRegion(IImageData src, IImageData subImage) { 
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try 
            { 
                SubRegion(src, subImage, dst); 
            } 
            catch (AbortedException ex) 
            { 
                ReleaseIImageData(dst); 
                throw ex; 
            } return dst; 
        }

        /**
 * @brief     asSubRegion
 * @param[in] src...元画像(segment).
 * @param[in] subImage...減算領域(subtract).
 * @param[in] dst...出力画像(segment).
 * @exception System::ArgumentException IImageData is null.
 */
        public unsafe void SubRegion(IImageData src, IImageData subImage, IImageData dst) { 
            // All three images must be F32, since pixels are read as 4-byte labels. They are then
            // cast to OcvImageData, and the width step of src is used for all three, so the images
            // are expected to share size and layout.
            if (src == null || src.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "src"); 
            } if (subImage == null || subImage.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "subImage"); 
            } if (dst == null || dst.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "dst"); 
            } OcvImageData srcData = src as OcvImageData;
            OcvImageData subData = subImage as OcvImageData;
            OcvImageData dstData = dst as OcvImageData;
            // Output metadata is replaced, not merged: ZstackLink keeps src's keys with empty link
            // lists, and RepLabel and Feature2D start empty before the per-slice updates.
            dstData.RepLabel = new System.Collections.Generic.SortedList<LabelInfo, LabelInfo>();
            dstData.ZstackLink = new System.Collections.Generic.SortedList<LabelInfo, System.Collections.Generic.List<LabelInfo>>();
            dstData.Feature2D = new OcvImageDataFeature2D();
            foreach (var keyValuePair in srcData.ZstackLink) {
                dstData.ZstackLink.Add(keyValuePair.Key, new System.Collections.Generic.List<LabelInfo>()); 
            }
            // The isStoping check before each slice turns a stop request into an AbortedException,
            // which the two-argument overload handles by releasing its result.
            for (int i = 0; i < srcData.NumImages; i++) {
                if (this.isStoping) { 
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name); 
                } 
                byte* srcPointer = srcData.OImage[i].ImageDataPtr;
                byte* subPointer = subData.OImage[i].ImageDataPtr;
                byte* dstPointer = dstData.OImage[i].ImageDataPtr;
                int imageWidthStep = srcData.OImage[i].WidthStep;
                // Zeroing first means every pixel not written below stays background.
                dstData.OImage[i].SetZero();
                // Only labels whose Z equals this slice are scanned, and only inside their
                // Feature2D bounding box, whose min and max values are used as inclusive bounds.
                foreach (var labelInfo in srcData.Feature2D.LabelInfoList) {
                    if (labelInfo.Z != i) { 
                        continue; 
                    }
                    uint label2D = labelInfo.Label2D;
                    uint minX = srcData.Feature2D.BlobsMinX[labelInfo];
                    uint minY = srcData.Feature2D.BlobsMinY[labelInfo];
                    uint maxX = srcData.Feature2D.BlobsMaxX[labelInfo];
                    uint maxY = srcData.Feature2D.BlobsMaxY[labelInfo];
                    for (uint y = minY; y <= maxY; y++) {
                        long rowOffset = imageWidthStep * y;
                        for (uint x = minX; x <= maxX; x++) {
                            // Pixels of other labels that fall inside this bounding box are
                            // skipped.
                            if (*(uint*)(srcPointer + rowOffset + x * 4L) != label2D) {
                                continue; 
                            } 
                            uint subValue = *(uint*)(subPointer + rowOffset + x * 4L);
                            // A pixel survives only where the subtract image holds 0 or
                            // uint.MaxValue. Example: src label 3 over a subImage value of 7 is
                            // dropped, while over 0 it is written as 3.
                            if (subValue != 0 && subValue != uint.MaxValue) {
                                continue; 
                            } 
                            *(int*)(dstPointer + rowOffset + x * 4L) = (int)label2D;
                        }
                    }
                }
                // Runs once per slice after that slice's pixels are final; the stack-wide
                // ZstackLink update waits until every slice is done.
                this.UpdateImageData(src, ref dst, i);
            }
            this.UpdateZStackLinkLabel(ref dst);
        }
        
        /// <summary>
        /// Same allocation and abort handling as the two-argument SubRegion.
        /// </summary>
        public IImageData AndRegion(IImageData src, IImageData andImage) { 
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try { 
                AndRegion(src, andImage, dst); 
            }
            catch (AbortedException ex) { 
                ReleaseIImageData(dst); 
                throw ex; 
            } 
            return dst; 
        }

        /**
         * @brief     andRegion
         * @param[in] src...元画像(segment).
         * @param[in] andImage...論理積領域(and).
         * @param[in] dst...出力画像(segment).
         * @exception System::ArgumentException IImageData is null.
         */
        public unsafe void AndRegion(IImageData src, IImageData andImage, IImageData dst) {
            // Same validation, metadata reset and bounding-box scan as SubRegion; only the
            // per-pixel test differs.
            if (src == null || src.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "src"); 
            } if (andImage == null || andImage.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "andImage"); 
            } if (dst == null || dst.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "dst"); 
            } OcvImageData srcImageData = src as OcvImageData;
            OcvImageData andImageData = andImage as OcvImageData;
            OcvImageData dstImageData = dst as OcvImageData;
            dstImageData.RepLabel = new System.Collections.Generic.SortedList<LabelInfo, LabelInfo>();
            dstImageData.ZstackLink = new System.Collections.Generic.SortedList<LabelInfo, System.Collections.Generic.List<LabelInfo>>();
            dstImageData.Feature2D = new OcvImageDataFeature2D();
            foreach (var keyValuePair in srcImageData.ZstackLink) {
                dstImageData.ZstackLink.Add(keyValuePair.Key, new System.Collections.Generic.List<LabelInfo>()); 
            }
            for (int i = 0; i < srcImageData.NumImages; i++) { 
                byte* srcPointer = srcImageData.OImage[i].ImageDataPtr;
                byte* andPointer = andImageData.OImage[i].ImageDataPtr;
                byte* dstPointer = dstImageData.OImage[i].ImageDataPtr;
                int imageWidthStep = srcImageData.OImage[i].WidthStep;
                dstImageData.OImage[i].SetZero();
                foreach (var labelInfo in srcImageData.Feature2D.LabelInfoList) {
                    if (labelInfo.Z != i) { 
                        continue; 
                    }
                    uint label2D = labelInfo.Label2D;
                    uint minX = srcImageData.Feature2D.BlobsMinX[labelInfo];
                    uint minY = srcImageData.Feature2D.BlobsMinY[labelInfo];
                    uint maxX = srcImageData.Feature2D.BlobsMaxX[labelInfo];
                    uint maxY = srcImageData.Feature2D.BlobsMaxY[labelInfo];
                    for (uint y = minY; y <= maxY; y++) { 
                        long rowOffset = imageWidthStep * y;
                        for (uint x = minX; x <= maxX; x++) {
                            if (*(uint*)(srcPointer + rowOffset + x * 4L) != label2D) { 
                                continue; 
                            } 
                            uint andValue = *(uint*)(andPointer + rowOffset + x * 4L);
                            // This is the opposite of SubRegion's test: a pixel survives only
                            // where andImage holds a value other than 0 and uint.MaxValue.
                            // Example: src label 3 over an andImage value of 7 is kept as 3.
                            if (andValue == 0u || andValue == uint.MaxValue) {
                                continue; 
                            } 
                            *(int*)(dstPointer + rowOffset + x * 4L) = (int)label2D;
                        }
                    }
                }
                this.UpdateImageData(src, ref dst, i);
            }
            this.UpdateZStackLinkLabel(ref dst);
        }
        
        /// <summary>
        /// Same allocation and abort handling as the two-argument SubRegion.
        /// </summary>
        public IImageData ExpandRegion(IImageData src, IImageData expandArea) { 
            IImageData dst = CreateIImageData(ImageType.F32,src.Width, src.Height, src.NumImages);
            try {
                ExpandRegion(src, expandArea, dst); 
            }
            catch (AbortedException ex) { 
                ReleaseIImageData(dst); 
                throw ex; 
            } 
            return dst; 
        }
        /// <summary>
        /// Grows every label, slice by slice, into neighbouring pixels that expandArea allows,
        /// meaning pixels holding neither 0 nor uint.MaxValue. Growth proceeds as 8-connected
        /// wavefronts starting from the points GetCheckPoint returns, and a pixel goes to the first
        /// wave that reaches it.
        /// </summary>
        public unsafe void ExpandRegion(IImageData src, IImageData expandArea, IImageData dst) {
            if (src == null || src.Type != ImageType.F32) {
                throw new System.ArgumentException("Invalid Parameter", "src"); 
            } if (expandArea == null || expandArea.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "expandArea"); 
            } if (dst == null || dst.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "dst"); 
            } OcvImageData srcImageData = src as OcvImageData;
            OcvImageData expandAreaImageData = expandArea as OcvImageData;
            OcvImageData outImageData = dst as OcvImageData;
            int width = srcImageData.Width;
            int height = srcImageData.Height;
            
            outImageData.RepLabel = new System.Collections.Generic.SortedList<LabelInfo, LabelInfo>();
            outImageData.ZstackLink = new System.Collections.Generic.SortedList<LabelInfo, System.Collections.Generic.List<LabelInfo>>();
            outImageData.Feature2D = new OcvImageDataFeature2D();
            foreach (var keyValuePair in srcImageData.ZstackLink) {
                outImageData.ZstackLink.Add(keyValuePair.Key, new System.Collections.Generic.List<LabelInfo>()); 
            }
            for (int i = 0; i < srcImageData.NumImages; i++) {
                if (this.isStoping) { 
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name); 
                } 
                outImageData.OImage[i].SetZero(); 
                byte* srcImagePointer = srcImageData.OImage[i].ImageDataPtr;
                // Here dstImagePointer is the expand-area image and expandedImagePointer is the
                // output.
                byte* dstImagePointer = expandAreaImageData.OImage[i].ImageDataPtr;
                byte* expandedImagePointer = outImageData.OImage[i].ImageDataPtr;
                int imageWidthStep = srcImageData.OImage[i].WidthStep;
                // Copies each label's bounding box from src into the output, including 0 pixels
                // and other labels in the box. uint.MaxValue is written as 0, so such pixels count
                // as empty and can be claimed by the expansion.
                foreach (var labelInfo in srcImageData.Feature2D.LabelInfoList) {
                    if (labelInfo.Z != i) { 
                        continue; 
                    }
                    uint minX = srcImageData.Feature2D.BlobsMinX[labelInfo];
                    uint minY = srcImageData.Feature2D.BlobsMinY[labelInfo];
                    uint maxX = srcImageData.Feature2D.BlobsMaxX[labelInfo];
                    uint maxY = srcImageData.Feature2D.BlobsMaxY[labelInfo];
                    for (uint y = minY; y <= maxY; y++) {
                        long rowOffset = imageWidthStep * y;
                        for (uint x = minX; x <= maxX; x++) {
                            uint label = *(uint*)(srcImagePointer + rowOffset + x * 4L);
                            if (label == uint.MaxValue) {
                                label = 0u; 
                            } 
                            *(int*)(expandedImagePointer + rowOffset + x * 4L) = (int)label;
                        }
                    }
                }
                // Each ExpandPoint pass returns only the pixels it newly labelled, so the loop
                // ends once a pass labels nothing new.
                System.Collections.Generic.HashSet<PointInt> checkPoints = this.GetCheckPoint(srcImageData, i);
                while (checkPoints.Count != 0) {
                    checkPoints = this.ExpandPoint(checkPointList: checkPoints, dstImagePointer: expandedImagePointer, expandAreaPointer: dstImagePointer, imageWidth: width, imageHeight: height, imageWidthStep: imageWidthStep); 
                }
                this.UpdateImageData(src, ref dst, i);
            }
            this.UpdateZStackLinkLabel(ref dst);
        }

        
        /// <summary>
        /// Performs one wavefront step: each check point offers its current label to its in-image 8
        /// neighbours that expandArea allows. An empty neighbour takes the label and joins the next
        /// front. A neighbour already taken earlier in this same pass can be retaken by a closer
        /// point, or by an equally close point with a smaller label. Orthogonal steps cost 1.0 and
        /// diagonal steps about 1.414. Pixels labelled in earlier passes never change, because
        /// distanceMap is rebuilt on every call.
        /// </summary>
        private unsafe System.Collections.Generic.HashSet<PointInt> ExpandPoint(System.Collections.Generic.HashSet<PointInt> checkPointList, byte* dstImagePointer, byte* expandAreaPointer, int imageWidth, int imageHeight, int imageWidthStep) {
            System.Collections.Generic.HashSet<PointInt> nextCheckPoints = new System.Collections.Generic.HashSet<PointInt>();
            System.Collections.Generic.Dictionary<PointInt, double> distanceMap = new System.Collections.Generic.Dictionary<PointInt, double>();
            // The order matches neighbors below: top-left, top, top-right, left, right,
            // bottom-left, bottom, bottom-right.
            double[] neighborDistances = new double[] { 1.41421356, 1.0, 1.41421356, 1.0, 1.0, 1.41421356, 1.0, 1.41421356 };
            foreach (PointInt checkPoint in checkPointList) {
                // A check point was labelled in an earlier pass, so its label stays fixed
                // throughout this pass.
                uint label = *(uint*)(dstImagePointer + (checkPoint.Y * imageWidthStep + checkPoint.X * 4));
                int left = checkPoint.X - 1;
                int right = checkPoint.X + 1;
                int top = checkPoint.Y - 1;
                int bottom = checkPoint.Y + 1;
                int[][] neighbors = new int[][] { new int[] { left, checkPoint.X, right, left, right, left, checkPoint.X, right }, new int[] { top, top, top, checkPoint.Y, checkPoint.Y, bottom, bottom, bottom } };
                bool isLeftInRange = left > -1;
                bool isRightInRange = right < imageWidth;
                bool isTopInRange = top > -1;
                bool isBottomInRange = bottom < imageHeight;
                // Out-of-image neighbours are skipped, so border pixels need no padding.
                bool[] isNeighborInRange = new bool[] { isLeftInRange && isTopInRange, isTopInRange, isRightInRange && isTopInRange, isLeftInRange, isRightInRange, isLeftInRange && isBottomInRange, isBottomInRange, isRightInRange && isBottomInRange };
                for (int i = 0; i < 8; i++) {
                    if (isNeighborInRange[i]) {
                        int offset = imageWidthStep * neighbors[1][i] + 4 * neighbors[0][i];
                        uint* dstPixel = (uint*)(dstImagePointer + offset);
                        uint* areaPixel = (uint*)(expandAreaPointer + offset);
                        if (!(*areaPixel == 0U) && *areaPixel != uint.MaxValue) {
                            uint currentLabel = *dstPixel;
                            PointInt neighbor = new PointInt { X = neighbors[0][i], Y = neighbors[1][i] };
                            if (currentLabel == 0U) {
                                *dstPixel = label;
                                nextCheckPoints.Add(neighbor);
                                distanceMap.Add(neighbor, neighborDistances[i]);
                            }
                            else if (distanceMap.ContainsKey(neighbor) && distanceMap[neighbor] >= neighborDistances[i]) {
                                if (distanceMap[neighbor] > neighborDistances[i] || (label < currentLabel && distanceMap[neighbor] == neighborDistances[i])) {
                                    *dstPixel = label;
                                }
                                // The recorded distance becomes the offered one even when the
                                // label is kept; for an equal distance it stays the same.
                                distanceMap[neighbor] = neighborDistances[i];
                            }
                        }
                    }
                }
            }
            // A retaken pixel is already in the set from when it was first taken, so next pass it
            // expands with the last label written this pass.
            return nextCheckPoints;
        }
        
        /// <summary>
        /// Allocates an F32 result sized like src and runs the Original operation type of the 3D
        /// expansion; on AbortedException the result is released before rethrowing.
        /// </summary>
        public IImageData ExpandRegion3D(IImageData src, IImageData expandArea, bool mode = false) {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try {
                ExpandRegion3D(src, expandArea, mode, dst); }
            catch (AbortedException ex) { 
                ReleaseIImageData(dst); 
                throw ex; 
            } 
            return dst; 
        }

        public void ExpandRegion3D(IImageData src, IImageData expandArea, bool mode, IImageData dst) { 
            ExpandRegionBase3D(src, expandArea, dst, OperationTypeOfExpandRegion3D.Original, mode); 
        }
        
        /// <summary>
        /// Same as ExpandRegion3D but with the Or operation type, which is passed on to
        /// SetExpansionArea.
        /// </summary>
        public IImageData OrExpandRegion3D(IImageData src, IImageData expandArea, bool mode = false) {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try {
                OrExpandRegion3D(src, expandArea, mode, dst); }
            catch (AbortedException ex) { 
                ReleaseIImageData(dst); 
                throw ex; 
            } 
            return dst; 
        }
        public void OrExpandRegion3D(IImageData src, IImageData expandArea, bool mode, IImageData dst) { 
            ExpandRegionBase3D(src, expandArea, dst, OperationTypeOfExpandRegion3D.Or, mode); 
        }
        
        /// <summary>
        /// Expands labels through the whole stack. expandArea is filtered and split into regions,
        /// SetExpansionArea writes the starting labels into dst and may change count, and first
        /// candidates are seeded in 2D or with Z depending on the stack's shape. One of two indexed
        /// expansion routines then grows them using the six-neighbour offsets and a border image.
        /// Finally Feature2D, RepLabel and ZstackLink of dst are rebuilt from the expanded pixels.
        /// </summary>
        private void ExpandRegionBase3D(IImageData src, IImageData expandArea, IImageData dst, ImageProcessor.OperationTypeOfExpandRegion3D type, bool mode) {
            if (src == null || src.Type != ImageType.F32) {
                throw new System.ArgumentException("Invalid Parameter", "src"); 
            } if (expandArea == null || expandArea.Type != ImageType.F32) { 
                throw new System.ArgumentException("Invalid Parameter", "expandArea"); 
            } if (dst == null || dst.Type != ImageType.F32)
            { 
                throw new System.ArgumentException("Invalid Parameter", "dst"); 
            } OcvImageData srcData = src as OcvImageData;
            OcvImageData dstData = dst as OcvImageData;
            int width = dstData.Width;
            int height = dstData.Height;
            int numImages = dstData.NumImages;
            // The polytope records which dimensions have length 1, and it selects the neighbour
            // list, the candidate seeding and the border routine.
            ImageProcessor.Polytope polytope = this.GetPolytope(width: width, height: height, depth: numImages);
            System.Collections.Generic.Dictionary<int, int[]> sixNeighborList = this.GetSixNeighborList(polytope);
            int imageWidthStep = dstData.OImage[0].WidthStep;
            // The offset cache uses slice 0's width step for every slice, so all slices are
            // expected to share one layout.
            System.Collections.Generic.Dictionary<int, System.Tuple<int, int>[]> offsetCashe = this.CreateOffsetCashe(imageWidthStep, sixNeighborList);
            // count starts as the number of ZstackLink entries in src and is passed by ref to
            // SetExpansionArea; its final value sets how many labels get entries when Feature2D is
            // rebuilt.
            int count = srcData.ZstackLink.Count;
            System.Collections.Generic.Dictionary<System.Tuple<int, int>, uint> candidates = new System.Collections.Generic.Dictionary<System.Tuple<int, int>, uint>(comparer: new ImageProcessor.CandidateComparer());
            for (int i = 0; i < numImages; i++) { 
                dstData.OImage[i].Zero(); 
            }
            // filteredData is released even if DivideEachRegion throws, and dividedData is
            // released right after SetExpansionArea has used it.
            IImageData filteredData = this.FilterLabels(expandArea);
            IImageData dividedData;
            try {
                dividedData = this.DivideEachRegion(filteredData);
            }
            finally {
                ReleaseIImageData(filteredData); 
            }
            OcvImageData matRegionData = dividedData as OcvImageData;
            this.SetExpansionArea(srcData, matRegionData, ref dstData, ref count, type); 
            ReleaseIImageData(dividedData); 
            // The four shapes listed all have depth 1 and use the 2D seeding; every other shape
            // uses the Z version.
            if (polytope == ImageProcessor.Polytope.Vertex || polytope == ImageProcessor.Polytope.EdgeX || polytope == ImageProcessor.Polytope.EdgeY || polytope == ImageProcessor.Polytope.FaceXY) { 
                this.CreateFirstExpansionCandidate(srcData, ref dstData, ref candidates); 
            }
            else { 
                this.CreateFirstExpansionCandidateZ(srcData, ref dstData, ref candidates); 
            }
            // The border image is released in finally, whether or not the expansion completes.
            OcvImageData borderData = this.GetSetBorderTypeDelegate(polytope).Invoke(dstData);
            try { 
                // When mode is true, ExpandIplImageWithIndexUM is used, which also receives the
                // six-neighbour list.
                if (mode) {
                    this.ExpandIplImageWithIndexUM(ref dstData, offsetCashe, borderData, sixNeighborList, ref candidates); }
                else { 
                    this.ExpandIplImageWithIndex(ref dstData, offsetCashe, borderData, ref candidates); 
                } }
            finally {
                ReleaseIImageData(borderData); 
            }
            dstData.Feature2D = new OcvImageDataFeature2D();
            // Labels 1..count each get an empty list before CreateFeature2DFromIplImageWithIndex
            // runs; for example, count 3 gives keys 1, 2 and 3.
            System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<LabelInfo>> dictionary = new System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<LabelInfo>>();
            for (int j = 0; j < count; j++) { 
                dictionary[(uint)(j + 1)] = new System.Collections.Generic.List<LabelInfo>(); 
            }
            this.CreateFeature2DFromIplImageWithIndex(ref dstData, ref dictionary);
            // RepLabel and ZstackLink are recreated only after Feature2D has been rebuilt, and
            // SetRepLabelAndZstackLink then fills them from dictionary.
            dstData.RepLabel = new System.Collections.Generic.SortedList<LabelInfo, LabelInfo>();
            dstData.ZstackLink = new System.Collections.Generic.SortedList<LabelInfo, System.Collections.Generic.List<LabelInfo>>();
            this.SetRepLabelAndZstackLink(ref dstData, dictionary);
        }

        /// <summary>
        /// Classifies the volume by which sides have length 1: with depth 1 it is Vertex, EdgeX,
        /// EdgeY or FaceXY, otherwise EdgeZ, FaceXZ, FaceYZ or Cell. Width and height both 1 is
        /// tested first, so a 1x1 image is never taken as an edge. Examples: 100 x 1 x 1 gives
        /// EdgeX, 1 x 1 x 5 gives EdgeZ, and 100 x 50 x 5 gives Cell.
        /// </summary>
        private ImageProcessor.Polytope GetPolytope(int width, int height, int depth) {
            if (depth == 1) {
                if (width == 1 && height == 1) {
                    return ImageProcessor.Polytope.Vertex;
                } if (height == 1) {
                    return ImageProcessor.Polytope.EdgeX; 
                } if (width == 1) {
                    return ImageProcessor.Polytope.EdgeY;
                } return ImageProcessor.Polytope.FaceXY;
            }
            else {
                if (width == 1 && height == 1) {
                    return ImageProcessor.Polytope.EdgeZ; 
                } if (height == 1) {
                    return ImageProcessor.Polytope.FaceXZ; 
                } if (width == 1) {
                    return ImageProcessor.Polytope.FaceYZ; 
                } return ImageProcessor.Polytope.Cell;
            }
        }
    }
}
