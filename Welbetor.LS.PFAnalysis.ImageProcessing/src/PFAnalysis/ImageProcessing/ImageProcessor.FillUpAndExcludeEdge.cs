/*
 * Grows, hole-fills and edge-filters labeled objects in stacks of 32-bit slices, where each pixel
 * is read as an unsigned label and 0 or uint.MaxValue means unlabeled. OrExpandImage3D builds a
 * descending list of thresholds from a histogram of the expansion image over unlabeled pixels. It
 * then chains OrExpandRegion3D passes, each starting from the previous result. FillUp copies the
 * source into dst and records a bounding box for every internal contour. FillUpInRegion rasterizes
 * each contour with SetContour, scan-fills it, writes the owning label into the image, and lets
 * UpdateFeature2DInFillUp reconcile Feature2D, RepLabel (slice label to representative) and
 * ZstackLink (representative to member labels). ExcludeEdge copies the image and filters objects
 * by their min/max X and Y against limits one pixel inside the border.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using OpenCvSharp.Blob;
using System.Runtime.InteropServices;
using Welbetor.LS.PFAnalysis.Region;

namespace Welbetor.LS.PFAnalysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// Returns up to n thresholds, always including threshold itself, that split the expansion
        /// values lying over unlabeled source pixels into roughly equal-count bands. Results are
        /// sorted from largest to smallest.
        /// </summary>
        private double[] GenerateThresholdList(IImageData src, IImageData expandArea, double threshold, int n)
        {
            if (n <= 0)
            {
                throw new ArgumentException("Invalid Parameter", "n");
            }
            // A single iteration needs no histogram, so the given threshold is returned unchanged
            // and the images are not read.
            if (n == 1)
            {
                return new double[] { threshold };
            }

            OcvImageData ocvsrc = src as OcvImageData;
            OcvImageData ocvexp = expandArea as OcvImageData;

            int width = ocvexp.Width;
            int height = ocvexp.Height;
            int zsize = ocvexp.NumImages;

            // Values are binned by their integer part. Only values strictly above threshold and
            // below 65536 are counted, so total is the population the bands are cut from.
            double[] cnt = new double[65536];   // 画素値はfloatだが完全分離条件としてuintのみ対象とす。
            long total = 0;
            for (int z = 0; z < zsize; z++)
            {
                IplImage exp = ocvexp.OImage[z];
                unsafe
                {
                    byte* pexp = (byte*)exp.ImageDataPtr;
                    int expstep = exp.WidthStep;

                    IplImage srcimg = ocvsrc.OImage[z];
                    byte* psrc = (byte*)srcimg.ImageDataPtr;
                    int srcstep = srcimg.WidthStep;

                    for (int y = 0; y < height; y++)
                    {
                        float* pexpf = (float*)pexp;
                        // Source pixels are read as raw 32-bit unsigned labels rather than floats,
                        // so 0 and uint.MaxValue can be compared exactly.
                        uint* psrcu = (uint*)psrc;
                        for (int x = 0; x < width; x++)
                        {
                            // Only pixels not yet claimed by any label contribute, since only
                            // those can be taken by an expansion.
                            if (psrcu[x] == 0 || psrcu[x] == uint.MaxValue)
                            {
                                float v = pexpf[x];
                                if (threshold < v && v < 65536)
                                {
                                    cnt[(int)v]++;
                                    total++;
                                }
                            }
                        }

                        pexp += expstep;
                        psrc += srcstep;
                    }
                }
            }

            double current = 0;
            var thresholdList = new HashSet<double>() { threshold };    // スレッショルドを必ずセットする。
            int nn = 1;
            // total / n is integer division on a long. For example, total 100 and n 4 give
            // boundaries 25, 50 and 75; total 3 and n 4 give 0, so the first non-empty bin passes
            // every boundary.
            double next = (total / n) * nn;
            for (int i = (int)threshold; i < 65536; i++)
            {
                if (cnt[i] == 0)
                {
                    continue;
                }
                current += cnt[i];
                // Crossing a boundary adds the current bin value. Several boundaries crossed in
                // one bin add the same value repeatedly, and the HashSet collapses these, so fewer
                // than n thresholds can result.
                while (current > next && nn < n)
                {
                    thresholdList.Add(i);
                    nn++;
                    next = (total / n) * nn;
                }
                // Stops once n - 1 boundaries beyond the initial threshold have been placed; the
                // last band needs no upper cut.
                if (nn >= n)
                {
                    break;
                }
            }

            // oreは降順
            double [] ret = thresholdList.ToArray();
            // Descending order makes OrExpandImage3D start from the largest threshold and move
            // down.
            Array.Sort(ret, (x, y) => y.CompareTo(x));

            return ret;
        }
        /// <summary>
        /// Expands the labeled image src into expandArea in several passes, one per threshold from
        /// GenerateThresholdList, with iteration as the requested pass count. Each pass expands the
        /// previous pass's output, and only the final image is returned. Both inputs must be F32.
        /// </summary>
        public IImageData OrExpandImage3D(IImageData src, IImageData expandArea, double threshold, int iteration, bool mode)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (expandArea == null || expandArea.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "expandArea");
            }

            double[] thresholdList = GenerateThresholdList(src, expandArea, threshold, iteration);

            // results[0] is the caller's src. Every later entry is a new image owned here until it
            // is consumed by the next pass.
            IImageData[] results = new IImageData[thresholdList.Length + 1]; 
            results[0] = src;
            for (int i = 0; i < thresholdList.Length; i++)
            {
                IImageData expand;
                {
                    // The thresholded mask is split into regions, and the mask is then released in
                    // the finally block whether or not the split succeeds.
                    IImageData th = Threshold(expandArea, thresholdList[i]);
                    try
                    {
                        expand = DivideEachRegion(th);
                    }
                    catch(AbortedException ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        ReleaseIImageData(th);
                    }
                }
                try
                {
                    // Pass i + 1 builds on pass i. The intermediate input is released afterwards,
                    // except for i == 0, because results[0] is the caller's src and must stay
                    // alive.
                    results[i + 1] = OrExpandRegion3D(results[i], expand, mode);
                }
                catch (AbortedException ex)
                {
                    throw ex;
                }
                finally
                {
                    ReleaseIImageData(expand);
                    if (i != 0)
                    {
                        ReleaseIImageData(results[i]);
                    }
                }
            }

            // The last entry is the only intermediate not released; ownership passes to the
            // caller.
            return results[thresholdList.Length];
        }

        /// <summary>
        /// Allocates an F32 destination of the same size and fills holes into it. If the fill is
        /// aborted, the new image is released before rethrowing.
        /// </summary>
        public IImageData FillUp(IImageData src)
        {
            IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                FillUp(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Copies src pixels and label tables into dst, then fills every internal contour (hole) of
        /// each label in dst. Source label tables are duplicated rather than shared, so src is left
        /// unchanged. Both images must be F32.
        /// </summary>
        public void FillUp(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData oSrc = src as OcvImageData;
            OcvImageData oDst = dst as OcvImageData;

            for (int i = 0; i < oSrc.OImage.Count; i++)
            {
                Cv.Copy(oSrc.OImage[i], oDst.OImage[i]);
            }
            oDst.Feature2D = oSrc.Feature2D.Clone();
            oDst.RepLabel = new SortedList<LabelInfo, LabelInfo>(oSrc.RepLabel);
            oDst.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>(oSrc.ZstackLink);
            // Labels and contours are read from the source's Feature2D, which at this point
            // matches the clone held by dst.
            OcvImageDataFeature2D blobs = oSrc.Feature2D;

            List<HoleInfo> holeInfoList = new List<HoleInfo>();
            List<LabelInfo> updateLabelInfo = new List<LabelInfo>();
            // holeの最大最小を索める
            for (int i = 0; i < blobs.LabelInfoList.Count; i++)
            {
                LabelInfo labelInfo = blobs.LabelInfoList[i];
                var contourList = blobs.BlobsInternalContourPolygon[labelInfo];
                // Labels without holes are skipped and are not added to updateLabelInfo, so their
                // contours are not recomputed later.
                if (contourList.Count == 0)
                {
                    continue;
                }
                updateLabelInfo.Add(labelInfo);
                for (int j = 0; j < contourList.Count; j++)
                {
                    var contour = contourList[j];
                    // The box starts at the first point. The else-if chains are enough because a
                    // point below the current minimum cannot also exceed the current maximum.
                    int tmpMinX = (int)contour[0].X;
                    int tmpMaxX = (int)contour[0].X;
                    int tmpMinY = (int)contour[0].Y;
                    int tmpMaxY = (int)contour[0].Y;

                    for (int k = 1; k < contour.Count; k++)
                    {
                        int x = (int)contour[k].X;
                        int y = (int)contour[k].Y;

                        if (tmpMinX > x)
                        {
                            tmpMinX = x;
                        }
                        else if (tmpMaxX < x)
                        {
                            tmpMaxX = x;
                        }
                        if (tmpMinY > y)
                        {
                            tmpMinY = y;
                        }
                        else if (tmpMaxY < y)
                        {
                            tmpMaxY = y;
                        }
                    }


                    // j keeps the index of the contour within the label's contour list, so
                    // FillUpInRegion can find the polygon again.
                    holeInfoList.Add(new HoleInfo(labelInfo, j, tmpMinX, tmpMaxX, tmpMinY, tmpMaxY));
                }
            }

            // Holes are filled in dst's own Feature2D clone, which is what gets updated.
            FillUpInRegion(ref oDst, holeInfoList, updateLabelInfo);

            return;
        }

        /// <summary>
        /// Fills each recorded hole in the image. Unlabeled pixels inside take the owning label.
        /// Pixels holding another label with the same representative are also overwritten, and that
        /// label is queued for removal. Labels of other objects are left as they are.
        /// </summary>
        private unsafe void FillUpInRegion(ref OcvImageData img, List<HoleInfo> holeInfoList, List<LabelInfo> updateLabelInfo)
        {
            OcvImageDataFeature2D blobs = img.Feature2D;

            // 小さい物から検索したい。
            holeInfoList.Sort();

            // Remove対象とする。
            HashSet<LabelInfo> removedLabelInfo = new HashSet<LabelInfo>();
            // Keyed by representative label. Item1 collects that representative's member labels
            // swallowed by a fill, and Item2 becomes true when the representative itself is among
            // them.
            Dictionary<LabelInfo, Tuple<HashSet<LabelInfo>, bool>> removedZStack
                                        = new Dictionary<LabelInfo, Tuple<HashSet<LabelInfo>, bool>>();

            // With zero spacing the padding is 0, so the mask is exactly the hole's bounding box
            // in size.
            int space_width = 0;
            int padding = space_width / 2;

            for (int index = 0; index < holeInfoList.Count; index++)
            {
                LabelInfo holeInfo = holeInfoList[index].labelInfo;
                int z = holeInfo.Z;
                uint label2D = holeInfo.Label2D;

                // hole_width and hole_height hold the box's minX and minY, used as the offset from
                // image coordinates to mask coordinates.
                int hole_width = holeInfoList[index].minX;
                int hole_height = holeInfoList[index].minY;
                int holeID = holeInfoList[index].holeID;

                var contourList = blobs.BlobsInternalContourPolygon[holeInfo][holeID];

                LabelInfo repLabelInfo = img.RepLabel[holeInfo];

                // Loop mode repeats the first point at the end, so SetContour also traces the
                // closing segment.
                PointInt[] contours = ConvertContourList(contourList, hole_width, hole_height, true);

                int nowWidth = holeInfoList[index].width;
                int nowHeight = holeInfoList[index].height;

                int szWidth = nowWidth + space_width;
                int szHeight = nowHeight + space_width;
                int szImage = szWidth * szHeight;
                // One byte per mask pixel, cleared to 0. In the mask, 0 means not yet reached, 1
                // means a contour pixel, and 255 means inside.
                IntPtr buffer = Marshal.AllocHGlobal(szImage);
                byte* pBuffer = (byte*)buffer.ToPointer();

                for (int i = 0; i < szImage; i++)
                {
                    pBuffer[i] = (byte)0;
                }

                SetContour(contours, pBuffer, szWidth, szHeight, padding, padding);

                int zWidthstep = img.OImage[z].WidthStep;
                // Image pixels are 4 bytes wide. The pointer starts at mask row 1 of the box, and
                // shellCol[x] then addresses image column minX + x.
                byte* shellBuf = (byte*)img.OImage[z].ImageDataPtr + (hole_height + 1) * zWidthstep + hole_width * 4;
                // The outer ring of the box is skipped; it holds contour pixels, and the fill
                // reads the left neighbour of each pixel.
                for (int y = 1; y < nowHeight - 1; y++)
                {
                    byte* pColImgBuff = pBuffer + y * szWidth + 1;

                    uint* shellCol = (uint*)shellBuf;

                    for (int x = 1; x < nowWidth - 1; x++)
                    {
                        // Left-to-right scan fill: a 0 pixel right of a 255 pixel becomes 255, so
                        // SetContour's seeds spread along the row until a contour pixel (1) stops
                        // them. For example, a row 1, 255, 0, 0, 1 becomes 1, 255, 255, 255, 1.
                        if (pColImgBuff[-1] == 255 && pColImgBuff[0] == 0)
                        {
                            // ZERO -> MAX
                            pColImgBuff[0] = (byte)255;
                        }

                        if (pColImgBuff[0] == 255)
                        {
                            uint crrValue = shellCol[x];

                            // 囲まれたitem.Labelの値をセットする
                            if (crrValue == 0 || crrValue == uint.MaxValue)
                            {
                                shellCol[x] = label2D;
                                blobs.BlobsArea[holeInfo]++;
                                blobs.BlobsSumX[holeInfo] += (x + hole_width);
                                blobs.BlobsSumY[holeInfo] += (y + hole_height);
                                blobs.BlobsSumZ[holeInfo] += z;

                            }
                            else
                            {
                                // 別の物質のラベルと接したらマージの対象になる。
                                if (crrValue != label2D)
                                {
                                    // The neighbour label is looked up on the same slice z. Only
                                    // labels sharing this hole's representative are merged; other
                                    // objects keep their pixels.
                                    LabelInfo diffLabelInfo = new LabelInfo(z, crrValue);
                                    LabelInfo diffRepLabelInfo = img.RepLabel[diffLabelInfo];
                                    // 同じラベルが発見された場合
                                    if (repLabelInfo.Equals(diffRepLabelInfo))
                                    {
                                        shellCol[x] = label2D;
                                        blobs.BlobsArea[holeInfo]++;
                                        blobs.BlobsSumX[holeInfo] += (x + hole_width);
                                        blobs.BlobsSumY[holeInfo] += (y + hole_height);
                                        blobs.BlobsSumZ[holeInfo] += z;

                                        // The absorbed label is recorded both in the flat removal
                                        // set and grouped under its representative, for the later
                                        // table update.
                                        removedLabelInfo.Add(diffLabelInfo);
                                        if (removedZStack.ContainsKey(diffRepLabelInfo))
                                        {
                                            removedZStack[diffRepLabelInfo].Item1.Add(diffLabelInfo);
                                        }
                                        else
                                        {
                                            var it = new KeyValuePair<LabelInfo, Tuple<HashSet<LabelInfo>, bool>>(diffRepLabelInfo,
                                               new Tuple<HashSet<LabelInfo>, bool>(new HashSet<LabelInfo>() { diffLabelInfo }, false));
                                            removedZStack[diffRepLabelInfo] = it.Value;
                                        }

                                        // If the absorbed label is the representative itself, the
                                        // flag is raised once, so the z-stack gets a new
                                        // representative later.
                                        if (diffLabelInfo.Equals(diffRepLabelInfo) && removedZStack[diffRepLabelInfo].Item2 == false)
                                        {
                                            removedZStack[diffRepLabelInfo] = new Tuple<HashSet<LabelInfo>, bool>(removedZStack[diffRepLabelInfo].Item1, true);
                                        }
                                    }
                                }
                            }
                        }

                        pColImgBuff++;
                    }

                    shellBuf += zWidthstep;
                }

                // The mask is freed for each hole before the next one is allocated.
                Marshal.FreeHGlobal(buffer);
            }

            // 結果を反映させる関数
            UpdateFeature2DInFillUp(ref img, updateLabelInfo, removedLabelInfo, removedZStack);

            return;

        }

        /// <summary>
        /// Rasterizes a closed polyline into a byte mask of the given width. Vertices are marked 1,
        /// and pixels on the right-hand side of the direction of travel (y pointing down) are
        /// marked 255 where still 0. This gives the later row scan seeds on one side of the contour
        /// only.
        /// </summary>
        private unsafe void SetContour(PointInt[] contourList, byte* imagePointer, int width, int height, int offsetWidth, int offsetHeight)
        {
            PointInt startPoint = contourList.First();

            byte* pImgBuff = imagePointer + (startPoint.Y + offsetHeight) * width + startPoint.X + offsetWidth;

            // Neighbour pointer offsets in the order below-left, below, below-right, right,
            // above-right, above, above-left, left. In the direction codes below, the index is (3
            // - code) mod 8.
            int[] inClockWize = new int[] {width - 1,
                                            width    ,
                                            width + 1,
                                            1        ,
                                            -width+ 1,
                                            -width   ,
                                            -width- 1,
                                            -1       };

            // 反時計回り
            byte[,] kernelCounterClockWise = new byte[,]
            {
                {(byte)(0x5), (byte)(0x4), (byte)(0x3)},
                {(byte)(0x6), (byte)(0xff), (byte)(0x2)},
                {(byte)(0x7), (byte)(0x0), (byte)(0x1)}
            };

            // The pixel below the start point is seeded, matching the assumed initial direction
            // "right", whose right-hand side is below.
            pImgBuff[width] = (byte)255;    // Start point

            int i = 1;
            int j = 0;
            // kernel[i + 1, j + 1] maps a step (i in x, j in y) to a code: right 0, below-right 1,
            // below 2, below-left 3, left 4, above-left 5, above 6, above-right 7. The start is
            // treated as having come in moving right, code 0.
            byte oldKernelValue = kernelCounterClockWise[i + 1, j + 1];
            for (int index = 1; index < contourList.Length; index++)
            {
                PointInt nextPoint = contourList[index];

                int diffX = nextPoint.X - startPoint.X;
                int diffY = nextPoint.Y - startPoint.Y;
                // Only the sign of each difference is used, so every segment is walked one pixel
                // per step, horizontally, vertically or at 45 degrees.
                i = diffX == 0 ? 0 : (diffX > 0 ? 1 : -1);
                j = diffY == 0 ? 0 : (diffY > 0 ? 1 : -1);
                int tmpWidthStep = j * width + i;

                byte newKernelValue = kernelCounterClockWise[i + 1, j + 1];

                int x = startPoint.X;
                int y = startPoint.Y;

                // The current vertex is marked as contour, overwriting any 255 a previous turn
                // wrote there.
                pImgBuff[0] = (byte)1;

                // startValue points back along the incoming direction (old + 4, or old - 4 above
                // 4). lastValue counts the neighbours swept from just short of that back direction
                // down to the new direction. For example, right then right gives start 4 and last
                // 4, covering codes 3, 2, 1, 0: below-left, below, below-right and right.
                int startValue = oldKernelValue <= 4 ? oldKernelValue + 4 : oldKernelValue - 4;
                int lastValue = newKernelValue < startValue ? startValue - newKernelValue : startValue + 8 - newKernelValue;

                for (int kernelValue = 0; kernelValue <= lastValue - 1; kernelValue++)
                {
                    // (12 - startValue + k) % 8 turns code startValue - 1 - k into its offset
                    // index, visiting codes in decreasing order. Only 0 pixels are set, so contour
                    // marks already written are kept.
                    byte* pImgBuffPix = pImgBuff + inClockWize[(12 - startValue + kernelValue) % inClockWize.Length];

                    if (pImgBuffPix[0] == 0)
                    {
                        pImgBuffPix[0] = (byte)255;
                    }
                }

                x += i;
                y += j;
                pImgBuff += tmpWidthStep;

                // Vertical segment: intermediate pixels are marked 1, and their horizontal
                // neighbour at -j, the right-hand side of travel, is marked 255.
                if (i == 0)
                {
                    byte* pImgBuffOblique = pImgBuff - j;
                    while (y != nextPoint.Y)
                    {

                        pImgBuff[0] = (byte)1;

                        pImgBuffOblique[0] = (byte)255;
                        y += j;
                        pImgBuff += tmpWidthStep;

                        pImgBuffOblique += tmpWidthStep;
                    }
                }
                else if (j == 0)
                {
                    // Horizontal segment: the neighbour one row in direction i is seeded. Moving
                    // right seeds the row below, and moving left seeds the row above.
                    byte* pImgBuffOblique = pImgBuff + i * width;
                    while (x != nextPoint.X)
                    {

                        pImgBuff[0] = (byte)1;

                        pImgBuffOblique[0] = (byte)255;
                        x += i;
                        pImgBuff += tmpWidthStep;

                        pImgBuffOblique += tmpWidthStep;
                    }
                }
                else
                {
                    // Diagonal segment: down-right and up-left seed horizontally at -j, and the
                    // other two diagonals seed vertically at +i rows. The walk stops as soon as
                    // either coordinate reaches the next vertex.
                    byte* pImgBuffOblique = (i * j == 1) ? pImgBuff - j : pImgBuff + i * width;
                    while (x != nextPoint.X && y != nextPoint.Y)
                    {

                        pImgBuff[0] = (byte)1;

                        pImgBuffOblique[0] = (byte)255;
                        x += i;
                        y += j;
                        pImgBuff += tmpWidthStep;

                        pImgBuffOblique += tmpWidthStep;
                    }
                }

                // The next vertex becomes the start of the next segment; it gets its 1 mark at the
                // top of the next iteration.
                oldKernelValue = newKernelValue;

                startPoint = nextPoint;
            }

        }


        /// <summary>
        /// Converts contour points to integers relative to (offsetX, offsetY), truncating X and Y
        /// and ignoring Z. In loop mode the first point is repeated at the end; an empty list then
        /// throws on point3D[0].
        /// </summary>
        private PointInt[] ConvertContourList(List<Point3D> point3D, int offsetX, int offsetY, bool loopMode)
        {
            int listSize = loopMode ? point3D.Count + 1 : point3D.Count;
            PointInt[] points = new PointInt[listSize];
            for (int i = 0; i < point3D.Count; i++)
            {
                points[i].X = (int)point3D[i].X - offsetX;
                points[i].Y = (int)point3D[i].Y - offsetY;
            }

            if (loopMode)
            {
                // For example, points (10,5), (12,5) with offset (10,5) become (0,0), (2,0),
                // (0,0).
                points[listSize - 1].X = (int)point3D[0].X - offsetX;
                points[listSize - 1].Y = (int)point3D[0].Y - offsetY;
            }

            return points;
        }

        /// <summary>
        /// Applies the effects of a fill to the label tables. Swallowed labels are dropped from the
        /// list, the features, RepLabel and ZstackLink. A new representative is chosen where the
        /// old one was swallowed. Finally, the internal contours of every filled label that
        /// survived are recomputed from the image.
        /// </summary>
        private unsafe void UpdateFeature2DInFillUp(ref OcvImageData img,
                             List<LabelInfo> updateLabelInfo, HashSet<LabelInfo> removedLabelInfo,
                              Dictionary<LabelInfo, Tuple<HashSet<LabelInfo>, bool>> removedZStack)
        {
            OcvImageDataFeature2D blobs = img.Feature2D;

            if (removedLabelInfo.Count != 0)
            {
                // Remove対象lableをList情報から削除する。
                var removedLabelInfoList = new List<LabelInfo>(blobs.LabelInfoList.Count - removedLabelInfo.Count);
                // Rebuilds the label list in its original order without the removed labels.
                for (int i = 0; i < blobs.LabelInfoList.Count; i++)
                {
                    LabelInfo labelInfo = blobs.LabelInfoList[i];
                    if (removedLabelInfo.Contains(labelInfo))
                    {
                        continue;
                    }
                    removedLabelInfoList.Add(labelInfo);
                }
                blobs.UpdateLabelInfoList(removedLabelInfoList);

                var removedLabelInfoListForBlobs = removedLabelInfo.ToList();
                blobs.RemoveFeature2D(removedLabelInfoListForBlobs);

                foreach (var i in removedZStack)
                {
                    var swapLabel = i.Key;
                    var removedLabel = i.Value.Item1;
                    var nextZstack = new List<LabelInfo>();
                    // Each affected representative's member list is rebuilt without the swallowed
                    // labels, which also lose their RepLabel entries.
                    var zStack = img.ZstackLink[swapLabel];
                    for (int j = 0; j < zStack.Count; j++)
                    {
                        LabelInfo current = zStack[j];
                        if (removedLabel.Contains(current))
                        {
                            img.RepLabel.Remove(current);
                        }
                        else
                        {
                            nextZstack.Add(current);
                        }
                    }

                    // The representative itself was swallowed, so the first remaining member
                    // becomes the new representative and every remaining member is pointed at it.
                    if (i.Value.Item2)
                    {
                        LabelInfo swapedLabel = nextZstack[0];
                        for (int j = 0; j < nextZstack.Count; j++)
                        {
                            img.RepLabel[nextZstack[j]] = swapedLabel;
                        }
                        // The list is stored under the new key before the old key is removed; the
                        // keys differ because the old one was filtered out of nextZstack.
                        img.ZstackLink[swapedLabel] = nextZstack;
                        img.ZstackLink.Remove(swapLabel);
                    }
                    else
                    {
                        // The representative survived, so its key keeps the reduced member list.
                        img.ZstackLink[swapLabel] = nextZstack;
                    }

                }

            }

            // Labels absorbed into another object were already removed above and are skipped here.
            foreach (var item in updateLabelInfo)
            {
                if (removedLabelInfo.Contains(item))
                {
                    continue;
                }


                int z = item.Z;
                uint label2D = item.Label2D;

                uint minX = img.Feature2D.BlobsMinX[item];
                uint maxX = img.Feature2D.BlobsMaxX[item];
                uint minY = img.Feature2D.BlobsMinY[item];
                uint maxY = img.Feature2D.BlobsMaxY[item];

                int zWidthstep = img.OImage[z].WidthStep;
                // Points at the label's stored bounding box origin on its slice, 4 bytes per
                // pixel.
                byte* shellBuf = (byte*)img.OImage[z].ImageDataPtr + (uint)(minY * zWidthstep) + (uint)(minX * 4);

                // Contourに相当する部分のBufferを新たなにコピー
                IplImage roi = Cv.CreateImage(new CvSize((int)(maxX - minX) + 1, (int)(maxY - minY) + 1), BitDepth.U8, 1);

                int roiWidth = roi.Width;
                int roiwidthStep = roi.WidthStep;
                int roiHeight = roi.Height;
                byte* roiBuffer = roi.ImageDataPtr;
                // Builds a binary mask of the box: 255 where the image holds this label after
                // filling, 0 elsewhere.
                for (int heightId = 0; heightId < roiHeight; heightId++)
                {

                    uint* shellCol = (uint*)shellBuf;

                    for (int x = 0; x < roiWidth; x++)
                    {
                        uint currentValue = shellCol[x];
                        roiBuffer[x] = currentValue == label2D ? (byte)255 : (byte)0;
                    }

                    shellBuf += zWidthstep;
                    roiBuffer += roiwidthStep;
                }

                // Contourに相当する部分の再定義を行う。
                IplImage LabelRoi = Cv.CreateImage(new CvSize(roiWidth, roiHeight), BitDepth.F32, 1);

                CvBlobs LabelRoiBlob = new CvBlobs();
                // The mask is relabeled, and the blob with label 1 is handed to
                // UpdateEachInternalContour together with the box origin, to redefine the label's
                // contours.
                LabelRoiBlob.Label(roi);

                LabelImageRender(LabelRoiBlob, LabelRoi);

                blobs.UpdateEachInternalContour(item, LabelRoiBlob[1], minX, minY);

                // Both temporary images are disposed for each label.
                roi.Dispose();
                LabelRoi.Dispose();
            }

        }

        /// <summary>
        /// Fills holes by connected components instead of contour tracing. Unlabeled pixels in each
        /// label's box are labeled, and each internal contour selects the component just below its
        /// first point. The pixels of that component are written with the owning label, and the
        /// area and sums totals are stored back at the end.
        /// </summary>
        private unsafe void FillUpInRegion(ref OcvImageData img)
        {

            OcvImageDataFeature2D blobs = img.Feature2D;

            // Local references to the feature dictionaries. The increments below change these same
            // dictionaries, which are then passed to the Update calls.
            Dictionary<LabelInfo, double> BlobsArea = blobs.BlobsArea;
            Dictionary<LabelInfo, double> BlobsSumX = blobs.BlobsSumX;
            Dictionary<LabelInfo, double> BlobsSumY = blobs.BlobsSumY;
            Dictionary<LabelInfo, double> BlobsSumZ = blobs.BlobsSumZ;

            for (int index = 0; index < blobs.LabelInfoList.Count; index++)
            {
                LabelInfo labelInfo = blobs.LabelInfoList[index];

                var contourList = blobs.BlobsInternalContourPolygon[labelInfo];

                if (contourList.Count == 0)
                {
                    continue;
                }

                int z = labelInfo.Z;
                uint label2D = labelInfo.Label2D;

                uint minX = img.Feature2D.BlobsMinX[labelInfo];
                uint maxX = img.Feature2D.BlobsMaxX[labelInfo];
                uint minY = img.Feature2D.BlobsMinY[labelInfo];
                uint maxY = img.Feature2D.BlobsMaxY[labelInfo];

                int zWidthstep = img.OImage[z].WidthStep;
                // Image pointer at the label's bounding box origin on slice z.
                byte* shellBuf = (byte*)img.OImage[z].ImageDataPtr + (uint)(minY * zWidthstep) + (uint)(minX * 4);

                byte* pBuffer = shellBuf;

                // Contourに相当する部分のBufferを新たなにコピー
                IplImage roi = Cv.CreateImage(new CvSize((int)(maxX - minX) + 1, (int)(maxY - minY) + 1), BitDepth.U8, 1);

                int roiWidth = roi.Width;
                int roiwidthStep = roi.WidthStep;
                int roiHeight = roi.Height;
                byte* roiBuffer = roi.ImageDataPtr;
                for (int heightId = 0; heightId < roiHeight; heightId++)
                {
                    uint* pColImget = (uint*)pBuffer;

                    for (int x = 0; x < roiWidth; x++)
                    {
                        uint currentValue = pColImget[x];
                        // Marks unlabeled pixels (0 or uint.MaxValue) so that each hole becomes
                        // its own connected component.
                        roiBuffer[x] = (currentValue == 0 || currentValue == uint.MaxValue) ? (byte)255 : (byte)0;
                    }

                    pBuffer += zWidthstep;
                    roiBuffer += roiwidthStep;
                }


                // Contourに相当する部分の再定義を行う。
                IplImage LabelRoi = Cv.CreateImage(new CvSize(roiWidth, roiHeight), BitDepth.F32, 1);

                CvBlobs LabelRoiBlob = new CvBlobs();
                LabelRoiBlob.Label(roi);

                // LabelRoi receives each pixel's component number, which is read back below as a
                // 32-bit unsigned value.
                LabelImageRender(LabelRoiBlob, LabelRoi);

                int uStep = LabelRoi.WidthStep;
                byte* uBuffer = LabelRoi.ImageDataPtr;
                for (int i = 0; i < contourList.Count; i++)
                {
                    Point3D contour = contourList[i][0];

                    // Base座標系に変換する。
                    uint base_x = ((uint)contour.X - minX);
                    // Taking the row below the contour's first point is assumed to land inside the
                    // hole, as in SetContour's start seed.
                    uint base_y = ((uint)contour.Y - minY) + 1;

                    byte* pLabel = (uBuffer + base_y * uStep + base_x * 4);
                    uint updateValue = *(uint*)pLabel;

                    // The selected component's bounding box limits the rewrite to the rows and
                    // columns it spans.
                    uint tmpMinX = (uint)LabelRoiBlob[(int)updateValue].MinX;
                    uint tmpMaxX = (uint)LabelRoiBlob[(int)updateValue].MaxX;
                    uint tmpMinY = (uint)LabelRoiBlob[(int)updateValue].MinY;
                    uint tmpMaxY = (uint)LabelRoiBlob[(int)updateValue].MaxY;

                    // yを移動させる手数とｘだけ移動させる処理に分割する。
                    // x, yとも開始地点と終了地点の計算を行いインクリメントして値を更新する。
                    pBuffer = shellBuf + (tmpMinY * zWidthstep);
                    // Restarts both image and label pointers at the component's top row; columns
                    // are offset by tmpMinX below.
                    pLabel = (uBuffer + (tmpMinY * uStep));
                    for (uint heightId = tmpMinY; heightId <= tmpMaxY; heightId++)
                    {
                        uint* pColBuf = (uint*)(((uint*)pBuffer) + tmpMinX);
                        uint* pColLabel = (uint*)(((uint*)pLabel) + tmpMinX);
                        for (uint xx = tmpMinX; xx <= tmpMaxX; xx++)
                        {

                            // Only pixels of the selected component are written, so other
                            // unlabeled areas inside the same box are untouched.
                            if (pColLabel[0] == updateValue)
                            {
                                pColBuf[0] = (uint)label2D;

                                BlobsArea[labelInfo]++;
                                BlobsSumX[labelInfo] += (xx + minX);
                                BlobsSumY[labelInfo] += (heightId + minY);
                                BlobsSumZ[labelInfo] += z;
                            }

                            pColBuf = (uint*)(((uint*)pColBuf) + 1);
                            pColLabel = (uint*)(((uint*)pColLabel) + 1);
                        }
                        pBuffer += zWidthstep;
                        pLabel += uStep;
                    }

                }

                // Rebuilds the mask from the updated image so the recomputed contours include the
                // filled holes.
                pBuffer = shellBuf;
                roiBuffer = roi.ImageDataPtr;
                for (int heightId = 0; heightId < roiHeight; heightId++)
                {
                    uint* pColImget = (uint*)pBuffer;

                    for (int x = 0; x < roiWidth; x++)
                    {
                        uint currentValue = pColImget[x];
                        roiBuffer[x] = currentValue == label2D ? (byte)255 : (byte)0;
                    }
                    pBuffer += zWidthstep;
                    roiBuffer += roiwidthStep;
                }

                // Contourに相当する部分の再定義を行う。
                LabelRoiBlob = new CvBlobs();
                LabelRoiBlob.Label(roi);

                LabelImageRender(LabelRoiBlob, LabelRoi);

                blobs.UpdateEachInternalContour(labelInfo, LabelRoiBlob[1], minX, minY);

                roi.Dispose();
                LabelRoi.Dispose();
            }

            // Stores the accumulated area and coordinate sums, which grew by one per filled pixel.
            blobs.UpdateArea(BlobsArea);
            blobs.UpdateSumX(BlobsSumX);
            blobs.UpdateSumY(BlobsSumY);
            blobs.UpdateSumZ(BlobsSumZ);
        }

        /// <summary>
        /// Allocates an F32 destination and runs the edge filter into it. The destination is
        /// released if the operation is aborted.
        /// </summary>
        public IImageData ExcludeEdge(IImageData src)
        {
             IImageData dst = CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                ExcludeEdge(src, dst);
            }
            catch (AbortedException ex)
            {
                ReleaseIImageData(dst);
                throw ex;
            }
            return dst;
        }

        /// <summary>
        /// Copies src into dst, including the skeleton flag, then filters the objects in dst by
        /// their bounding coordinates. Both images must be F32.
        /// </summary>
        public void ExcludeEdge(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "src");
            }

            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", "dst");
            }

            OcvImageData ocvimg = src as OcvImageData;
            OcvImageData ocvdst = dst as OcvImageData;

            for (int i = 0; i < ocvimg.OImage.Count; i ++)
            {
                Cv.Copy(ocvimg.OImage[i], ocvdst.OImage[i]);
            }
            ocvdst.Feature2D = ocvimg.Feature2D.Clone();
            ocvdst.RepLabel = new SortedList<LabelInfo, LabelInfo>(ocvimg.RepLabel);
            ocvdst.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>(ocvimg.ZstackLink);
            ocvdst.IsSkeleton = ocvimg.IsSkeleton;

            // A separate ImageProcessor with Point3D(1, 1, 1) and the same numThread supplies
            // per-object min/max coordinates, which are compared with pixel limits.
            ImageProcessor imageProcessor = new ImageProcessor(new Point3D(1.0, 1.0, 1.0), numThread);

            double[] sampleMinX = imageProcessor.GetMinX(ocvdst);
            // Each coordinate array is read right before its filter, so it matches the objects
            // left by the previous filter. The limits are 1 for minima, and Width - 2 or Height -
            // 2 for maxima.
            FilterByFeature(ocvdst, sampleMinX, 1, double.MaxValue);

            double[] sampleMaxX = imageProcessor.GetMaxX(ocvdst);
            FilterByFeature(ocvdst, sampleMaxX, double.MinValue, ocvdst.Width - 2);

            double[] sampleMinY = imageProcessor.GetMinY(ocvdst);
            FilterByFeature(ocvdst, sampleMinY, 1, double.MaxValue);

            double[] sampleMaxY = imageProcessor.GetMaxY(ocvdst);
            FilterByFeature(ocvdst, sampleMaxY, double.MinValue, ocvdst.Height - 2);

        }
    }
}
