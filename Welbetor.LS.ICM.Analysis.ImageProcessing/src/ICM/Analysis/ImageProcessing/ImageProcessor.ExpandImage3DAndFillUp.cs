/*
 * Builds and refines 3D label images whose slices hold 32-bit labels inside F32 IplImages, where 0
 * and uint.MaxValue count as unlabelled. ExpandImage3D and OrExpandImage3D derive a descending
 * list of intensity thresholds from a histogram. For each threshold they cut expandArea into
 * regions and grow the previous result through ExpandRegion3D or OrExpandRegion3D, releasing
 * intermediate images as they go. ExpandIplImageWithIndexUM grows labels frontier by frontier into
 * uint.MaxValue pixels, pacing each axis by GenerateDelta, and the smallest label wins a contested
 * pixel. CreateFeature2DFromIplImageWithIndex splits each slice's labels into connected 2D blobs
 * and renumbers them, and FillUp fills the holes of each blob using contours that SetContour draws
 * into a scratch mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using OpenCvSharp;
using OpenCvSharp.Blob;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageProcessing
{
    public partial class ImageProcessor
    {
        /// <summary>
        /// <para>Expand a source image with used space with index image.</para>
        /// </summary>
        /// <param name="dst">Destination source image as OcvImageData (pointer)</param>
        /// <param name="offsetCashe">Offset pixcel value of 8-connect</param>
        /// <param name="borderTypeLib">BorderType library table of 8-connect (pointer)</param>
        /// <param name="sixNeighbors">Neighbor pixcles for CG correction library table of 8-connect (pointer)</param>
        /// <param name="candidate">Imformation of pixcel around zero pixcel (pointer)</param>
        private unsafe void ExpandIplImageWithIndexUM(ref OcvImageData dst, Dictionary<int, Tuple<int, int>[]> offsetCashe, OcvImageData borderTypeLib, Dictionary<int, int[]> sixNeighbors, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            // Per-axis step sizes, each at most 1. One axis advances a whole pixel every round,
            // and the others advance by a fraction, so they wait several rounds between growth
            // steps.
            var delta = GenerateDelta();

            // Fractional position reached so far. Comparing its integer part with that of the next
            // position decides which axes may grow in a given round.
            var prev = new Point3D(0, 0, 0);

            // キュー
            Queue<Dictionary<Tuple<int, int>, uint>> bound_X = new Queue<Dictionary<Tuple<int, int>, uint>>();
            // One FIFO per axis of frontier sets that are found but not yet committed. An axis
            // with a step below 1 keeps its sets here until its integer position ticks over.
            Queue<Dictionary<Tuple<int, int>, uint>> bound_Y = new Queue<Dictionary<Tuple<int, int>, uint>>();
            Queue<Dictionary<Tuple<int, int>, uint>> bound_Z = new Queue<Dictionary<Tuple<int, int>, uint>>();

            CandidateComparer comparer = new CandidateComparer();

            do
            {
                // Checked once per growth round, so a stop request ends the expansion at a round
                // boundary with an AbortedException. Labels committed in earlier rounds stay in
                // dst.
                if (this.isStoping)
                {
                    throw new AbortedException(System.Reflection.MethodBase.GetCurrentMethod().Name);
                }

                // Collects the positions to commit this round, built only from sets dequeued
                // below.
                Dictionary<Tuple<int, int>, uint> temp = new Dictionary<Tuple<int, int>, uint>(candidate.Count, comparer);

                // New frontier positions for this round, split by the axis of the neighbour offset
                // that reached them.
                Dictionary<Tuple<int, int>, uint> candidate_X = new Dictionary<Tuple<int, int>, uint>(candidate.Count, comparer);
                Dictionary<Tuple<int, int>, uint> candidate_Y = new Dictionary<Tuple<int, int>, uint>(candidate.Count, comparer);
                Dictionary<Tuple<int, int>, uint> candidate_Z = new Dictionary<Tuple<int, int>, uint>(candidate.Count, comparer);

                // 膨張したときの次の一回の位置
                Point3D tempPos = new Point3D(prev.X + delta.X, prev.Y + delta.Y, prev.Z + delta.Z);

                // Item1 of each key selects the image in dst.OImage, and Item2 is a byte offset
                // into that image's data, so every neighbour offset is applied in the same units.
                foreach (var cand in candidate)
                {
                    var key = cand.Key;
                    var value = cand.Value;

                    int i = key.Item1;
                    int j = key.Item2;

                    // The border pattern stored as an int at the same spot in borderTypeLib
                    // selects which neighbour offsets from offsetCashe are tried for this pixel.
                    // sixNeighbors uses the same pattern to give each offset a direction code.
                    int borderPattern = *(int*)(borderTypeLib.OImage[i].ImageDataPtr + j);                     // borderパターン
                    Tuple<int, int>[] deltaPos = offsetCashe[borderPattern];

                    for (int mapIdx = 0; mapIdx < deltaPos.Length; ++mapIdx)
                    {
                        int ii = i + deltaPos[mapIdx].Item1;
                        int jj = j + deltaPos[mapIdx].Item2;
                        // Only neighbours that still hold uint.MaxValue are grown into. Pixels
                        // holding any other value, including 0, are never overwritten.
                        if (*(uint*)(dst.OImage[ii].ImageDataPtr + jj) == uint.MaxValue)                       // UsedMaskの対応ピクセルが0
                        {
                            var pos = new Tuple<int, int>(ii, jj);
                            var pattern = sixNeighbors[borderPattern][mapIdx];
                            // Direction codes are paired per axis: 2 and 3 go to X, 1 and 4 go to
                            // Y, and 0 and 5 go to Z. Any other code means sixNeighbors and
                            // offsetCashe disagree, and the method throws.
                            if (pattern == 3 || pattern == 2)
                            {
                                UpdateMinimumLabelOfCandidate(pos, value, ref candidate_X);
                            }
                            else if (pattern == 1 || pattern == 4)
                            {
                                UpdateMinimumLabelOfCandidate(pos, value, ref candidate_Y);
                            }
                            else if (pattern == 5 || pattern == 0)
                            {
                                UpdateMinimumLabelOfCandidate(pos, value, ref candidate_Z);
                            }
                            else
                            {
                                throw new ArgumentException("Invalid Parameter", nameof(sixNeighbors));
                            }
                        }
                    }
                }

                // projection line

                if (delta.X != 0 && candidate_X.Count > 0)
                {
                    // A set is queued only when its axis has a nonzero step and the set is not
                    // empty. With pixelRate.Z of 0, Z-direction neighbours are never grown, and
                    // empty sets never take a slot in a queue.
                    bound_X.Enqueue(candidate_X);
                }
                if (delta.Y != 0 && candidate_Y.Count > 0)
                {
                    bound_Y.Enqueue(candidate_Y);
                }
                if (delta.Z != 0 && candidate_Z.Count > 0)
                {
                    bound_Z.Enqueue(candidate_Z);
                }

                // An axis releases its oldest set only when its integer position grows by one.
                // With delta (1, 0.5, 0) and prev (0,0,0), tempPos becomes (1,0.5,0), so only X
                // dequeues. In the next round prev is (1,0.5,0) and tempPos is (2,1,0), so both X
                // and Y dequeue.
                if (bound_X.Count > 0 && (int)tempPos.X == (int)prev.X + 1)
                {
                    var projXTemp = bound_X.Dequeue();
                    foreach (var projX in projXTemp)
                    {
                        UpdateMinimumLabelOfCandidate(projX.Key, projX.Value, ref temp);
                    }
                }
                if (bound_Y.Count > 0 && (int)tempPos.Y == (int)prev.Y + 1)
                {
                    var projYTemp = bound_Y.Dequeue();
                    foreach (var projY in projYTemp)
                    {
                        UpdateMinimumLabelOfCandidate(projY.Key, projY.Value, ref temp);
                    }
                }
                if (bound_Z.Count > 0 && (int)tempPos.Z == (int)prev.Z + 1)
                {
                    var projZTemp = bound_Z.Dequeue();
                    foreach (var projZ in projZTemp)
                    {
                        UpdateMinimumLabelOfCandidate(projZ.Key, projZ.Value, ref temp);
                    }
                }

                // Growth ends only when nothing is committable and every axis queue is drained. If
                // temp is empty but a queue is not, the loop keeps advancing prev until the slower
                // axis releases its set.
                if (temp.Count == 0 && bound_X.Count == 0 && bound_Y.Count == 0 && bound_Z.Count == 0)
                {
                    break;
                }

                // Because candidate is passed by ref, the caller's dictionary becomes the last
                // committed frontier. On the final round the break happens first, so this
                // assignment is skipped.
                candidate = temp;
                prev = tempPos;

                // 更新
                foreach (var cand in candidate)
                {
                    var key = cand.Key;
                    var value = cand.Value;

                    int i = key.Item1;
                    int j = key.Item2;
                    // The value is checked again before writing. A queued set can be committed
                    // after another axis has already labelled the same pixel, and the earlier
                    // label is kept.
                    byte* target = dst.OImage[i].ImageDataPtr + j;
                    if (*(uint*)target == uint.MaxValue)
                    {
                        *(int*)(target) = (int)value;
                    }
                }
            } while (true);
        }

        /// <summary>
        /// Keeps the smallest label per position. If the position holds 7 and 3 arrives, it becomes
        /// 3. If 9 arrives instead, 7 stays. An unseen position is added as given.
        /// </summary>
        private void UpdateMinimumLabelOfCandidate(Tuple<int, int> ptrIndex, uint labelIndex, ref Dictionary<Tuple<int, int>, uint> candidate)
        {
            uint valueCandidate;
            if (candidate.TryGetValue(ptrIndex, out valueCandidate))
            {
                if (valueCandidate > labelIndex)
                {
                    candidate[ptrIndex] = labelIndex;
                }
            }
            else
            {
                candidate.Add(ptrIndex, labelIndex);
            }
        }

        /// <summary>
        /// <para>RateDelta from xy ratio</para>
        /// </summary>
        private Point3D GenerateDelta()
        {
            // Each delta component is the smallest pixelRate divided by that axis's rate, so every
            // axis covers the same distance in pixelRate units per round. X and Y must be nonzero
            // because they act as divisors.
            if (pixelRate.X == 0)
            {
                throw new ArgumentException("Invalid Parameter", "pixelRate.X");
            }

            if (pixelRate.Y == 0)
            {
                throw new ArgumentException("Invalid Parameter", "pixelRate.Y");
            }

            Point3D delta_each;

            // A Z rate of 0 marks a 2D case: the Z step stays 0, so the expansion never queues Z
            // growth.
            if (pixelRate.Z == 0)
            {
                if (pixelRate.X < pixelRate.Y)
                {
                    delta_each = new Point3D(1, (pixelRate.X / pixelRate.Y), 0);
                }
                else if (pixelRate.X > pixelRate.Y)
                {
                    delta_each = new Point3D((pixelRate.Y / pixelRate.X), 1, 0);
                }
                else
                {
                    delta_each = new Point3D(1, 1, 0);
                }
            }
            else
            {
                // With a nonzero Z, the axis with the smallest rate gets step 1. For example,
                // rates (0.5, 1.0, 2.0) give (1, 0.5, 0.25), and Z then grows once every four
                // rounds. Ties between axes give 1 to each tied smallest axis.
                if (pixelRate.X < pixelRate.Y)
                {
                    if (pixelRate.X < pixelRate.Z)
                    {
                        delta_each = new Point3D(1, (pixelRate.X / pixelRate.Y), (pixelRate.X / pixelRate.Z));
                    }
                    else if (pixelRate.X > pixelRate.Z)
                    {
                        delta_each = new Point3D((pixelRate.Z / pixelRate.X), (pixelRate.Z / pixelRate.Y), 1);
                    }
                    else
                    {
                        delta_each = new Point3D(1, (pixelRate.Z / pixelRate.Y), 1);
                    }
                }
                else if (pixelRate.X > pixelRate.Y)
                {
                    if (pixelRate.Y < pixelRate.Z)
                    {

                        delta_each = new Point3D((pixelRate.Y / pixelRate.X), 1, (pixelRate.Y / pixelRate.Z));
                    }
                    else if (pixelRate.Y > pixelRate.Z)
                    {
                        delta_each = new Point3D((pixelRate.Z / pixelRate.X), (pixelRate.Z / pixelRate.Y), 1);
                    }
                    else
                    {
                        delta_each = new Point3D((pixelRate.Y / pixelRate.X), 1, 1);
                    }
                }
                else
                {
                    if (pixelRate.X < pixelRate.Z)
                    {
                        delta_each = new Point3D(1, 1, (pixelRate.X / pixelRate.Z));
                    }
                    else if (pixelRate.X > pixelRate.Z)
                    {
                        delta_each = new Point3D((pixelRate.Z / pixelRate.X), (pixelRate.Z / pixelRate.Y), 1);
                    }
                    else
                    {
                        delta_each = new Point3D(1, 1, 1);
                    }
                }
            }

            return delta_each;
        }

        private void CreateFeature2DFromIplImageWithIndex(ref OcvImageData img, ref Dictionary<uint, List<LabelInfo>> zStack3D)
        {
            // Each slice is handled on its own: first its label bounding boxes, then its split
            // into 2D blobs. This replaces img.OImage[z] and adds entries to zStack3D.
            for (int z = 0; z < img.NumImages; ++z)
            {
                Dictionary<uint, MinRect> minRectDic = GetMinRectangleOfIndex(img.OImage[z]);
                CreateIplImageWith2DLabel(ref img, z, minRectDic, ref zStack3D);
            }
        }

        /// <summary>
        /// Scans one slice of 32-bit labels and returns, per label, the smallest box holding all
        /// its pixels. The row pointer moves by WidthStep, so row padding is skipped.
        /// </summary>
        private unsafe Dictionary<uint, MinRect> GetMinRectangleOfIndex(IplImage img)
        {
            Dictionary<uint, MinRect> minRectDictionary = new Dictionary<uint, MinRect>();

            int width = img.Width;
            int widthStep = img.WidthStep;
            int height = img.Height;

            byte* ptrImg = img.ImageDataPtr;
            for (int y = 0; y < height; y++)
            {
                uint* p = (uint*)ptrImg;
                for (int x = 0; x < width; x++)
                {
                    var label = p[x];
                    // Both 0 and uint.MaxValue count as unlabelled and get no rectangle.
                    if (label == 0 || label == uint.MaxValue)
                    {
                        continue;
                    }

                    MinRect minRect;
                    if (minRectDictionary.TryGetValue(label, out minRect))
                    {
                        // The else-if is enough because a new label's box starts with min equal to
                        // max. A coordinate below the minimum can then never also be above the
                        // maximum.
                        if (minRect.MinX > x)
                        {
                            minRect.MinX = x;
                        }
                        else if (minRect.MaxX < x)
                        {
                            minRect.MaxX = x;
                        }

                        if (minRect.MaxY < y)
                        {
                            minRect.MaxY = y;
                        }
                        else if (minRect.MinY > y)
                        {
                            minRect.MinY = y;
                        }
                    }
                    else
                    {
                        minRectDictionary.Add(label, new MinRect(x, x, y, y));
                    }
                }

                ptrImg += widthStep;
            }

            return minRectDictionary;
        }

        /// <summary>
        /// Replaces slice z with a fresh image in which every connected piece of each 3D label has
        /// its own consecutive 2D label. It records each piece's features and appends its LabelInfo
        /// to zStack3D under the 3D label.
        /// </summary>
        private unsafe void CreateIplImageWith2DLabel(ref OcvImageData img, int z, Dictionary<uint, MinRect> minRectDic,
            ref Dictionary<uint, List<LabelInfo>> zStack3D)
        {
            IplImage target = img.OImage[z];

            // Pixels not covered by any blob stay 0 in the new slice. The label bits are written
            // into this F32 image as uint, not as float values.
            IplImage dstImageF32x1 = Cv.CreateImage(new CvSize(target.Width, target.Height), BitDepth.F32, 1);
            dstImageF32x1.SetZero();

            int widthStep = target.WidthStep;
            byte* ptrTarget = target.ImageDataPtr;
            byte* ptrDstImageF32x1 = dstImageF32x1.ImageDataPtr;

            // Labels are visited in ascending order. The first piece of the k-th label gets k+1,
            // and extra pieces get numbers above the label count. For example, labels {5, 9, 12},
            // where 9 splits in two, become 5→1, 9→2 and 4, and 12→3.
            SortedList<uint, MinRect> sl = new SortedList<uint, MinRect>(minRectDic);
            uint maxLabel2D = (uint)sl.Count;

            for (int listIdx = 0; listIdx < sl.Count; ++listIdx)
            {
                uint label = sl.Keys[listIdx];

                int minX = sl.Values[listIdx].MinX;
                int maxX = sl.Values[listIdx].MaxX;
                int minY = sl.Values[listIdx].MinY;
                int maxY = sl.Values[listIdx].MaxY;

                //Work図作成（作業範囲最小化、2値化）
                byte* reader = ptrTarget + minY * widthStep + minX * sizeof(uint);
                // A binary crop of the label's bounding box, 255 where the pixel equals this label
                // and 0 elsewhere, so other labels inside the box don't join its blobs.
                IplImage work = Cv.CreateImage(new CvSize(maxX - minX + 1, maxY - minY + 1), BitDepth.U8, 1);
                int workImgWidth = work.Width;
                int workWidthStep = work.WidthStep;
                int workImgHeight = work.Height;
                byte* writer = work.ImageDataPtr;

                for (int y = 0; y < workImgHeight; ++y)
                {
                    uint* ptrTargetWidthStep = (uint*)reader;
                    for (int x = 0; x < workImgWidth; ++x)
                    {
                        uint targetLabel = ptrTargetWidthStep[x];
                        writer[x] = (targetLabel == label) ? (byte)255 : (byte)0;
                    }
                    reader += widthStep;
                    writer += workWidthStep;
                }

                //ラベリング
                IplImage templblimg = Cv.CreateImage(new CvSize(workImgWidth, workImgHeight), BitDepth.F32, 1);
                // CvBlobs finds the connected pieces of this label inside the crop.
                // LabelImageRender writes their labels into templblimg, which is then read as uint
                // and compared with blob.Label.
                CvBlobs blobs = new CvBlobs();
                blobs.Label(work);
                LabelImageRender(blobs, templblimg);
                work.Dispose();

                int templblimgWidthStep = templblimg.WidthStep;
                byte* ptrTmpLblImg = templblimg.ImageDataPtr;

                int cnt = 0;
                foreach (var blob in blobs.Values)
                {
                    uint AssignIndex2D;
                    if (cnt == 0)
                    {
                        AssignIndex2D = (uint)(listIdx + 1);
                    }
                    else
                    {
                        maxLabel2D++; // 面積が複数に分かれた場合、新しいラベルを付与
                        AssignIndex2D = maxLabel2D;
                    }

                    uint ul_minX = (uint)blob.MinX;
                    uint ul_maxX = (uint)blob.MaxX;
                    uint ul_minY = (uint)blob.MinY;
                    uint ul_maxY = (uint)blob.MaxY;
                    uint ul_label = (uint)blob.Label;
                    
                    byte* readerLblImgWidthStep = (byte*)(ptrTmpLblImg + ul_minY * templblimgWidthStep);
                    // Blob coordinates are relative to the crop, so minY and minX are added back.
                    // The slice's WidthStep is reused for the new image, which has the same size
                    // and 4-byte pixels.
                    byte* writerImgF32WidthStep = (byte*)(ptrDstImageF32x1 + (minY + ul_minY) * widthStep) + minX * sizeof(uint);
                    for (uint y = ul_minY; y <= ul_maxY; y++)
                    {
                        uint* readerLblImg = (uint*)readerLblImgWidthStep;
                        uint* writerImgF32 = (uint*)writerImgF32WidthStep;
                        for (uint x = ul_minX; x <= ul_maxX; x++)
                        {
                            // Only pixels of this blob are written. Pixels of other blobs inside
                            // the same bounding box keep the value they get in their own pass.
                            if (*(readerLblImg + x) == ul_label)
                            {
                                *(writerImgF32 + x) = AssignIndex2D;
                            }
                        }
                        readerLblImgWidthStep += templblimgWidthStep;
                        writerImgF32WidthStep += widthStep;
                    }

                    // SetBlobFeature receives the crop origin to shift blob coordinates back into
                    // the slice. zStack3D must already hold a list for every 3D label in the
                    // slice, or the indexer throws.
                    LabelInfo li = new LabelInfo(z, AssignIndex2D);
                    img.Feature2D.SetBlobFeature(li, blob, (uint)minX, (uint)minY);
                    zStack3D[label].Add(li);
                    cnt++;
                }

                templblimg.Dispose();
            }

            // The old slice is disposed and swapped for the relabelled one before area and
            // coordinate sums are computed from it.
            img.OImage[z].Dispose();
            img.OImage[z] = dstImageF32x1;
            img.Feature2D.SetAreaSumXYZ(img.OImage[z], z);
        }

        /// <summary>
        /// For each 3D label, the first LabelInfo in its list becomes the representative.
        /// ZstackLink maps that representative to the list, and RepLabel maps every member, the
        /// representative included, to it.
        /// </summary>
        private void SetRepLabelAndZstackLink(ref OcvImageData img, Dictionary<uint, List<LabelInfo>> zStack3D)
        {
            foreach (var zstackLabelList in zStack3D)
            {
                List<LabelInfo> labelInfoList = zstackLabelList.Value;
                // First() throws on an empty list, so every zStack3D entry needs at least one
                // LabelInfo. ZstackLink stores the same list object, not a copy.
                LabelInfo li = labelInfoList.First();
                img.ZstackLink[li] = labelInfoList;
                for (int li_idx = 0; li_idx < labelInfoList.Count; ++li_idx)
                {
                    img.RepLabel[labelInfoList[li_idx]] = li;
                }
            }
        }

        /// <summary>
        /// Grows the labels of src step by step through expandArea, from the highest threshold to
        /// the lowest. Both images must be F32.
        /// </summary>
        public IImageData ExpandImage3D(IImageData src, IImageData expandArea, double threshold, int iteration, bool mode)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(src));
            }
            if (expandArea == null || expandArea.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(expandArea));
            }

            // The list always holds at least the given threshold, so the loop runs at least once
            // and the result is a new image, never src.
            double[] thresholdList = GenerateThresholdList(src, expandArea, threshold, iteration);
            IImageData[] images = new IImageData[thresholdList.Length + 1];
            images[0] = src;
            for (int idx = 0; idx < thresholdList.Length; idx++)
            {
                // Each pass thresholds expandArea, splits the result into regions, and grows the
                // previous label image into those regions.
                IImageData temp = Threshold(expandArea, thresholdList[idx]);

                IImageData dst;
                try
                {
                    dst = DivideEachRegion(temp);
                }
                catch (AbortedException e)
                {
                    throw e;
                }
                finally
                {
                    this.ReleaseIImageData(temp);
                }

                try
                {
                    // Each pass starts from the previous pass's output, so regions grown at a
                    // higher threshold are already present when lower thresholds are processed.
                    images[idx + 1] = ExpandRegion3D(images[idx], dst, mode);
                }
                catch (AbortedException e)
                {
                    throw e;
                }
                finally
                {
                    this.ReleaseIImageData(dst);
                    // images[0] is the caller's src and is never released here. Each later
                    // intermediate is released once the next one exists, or after a failure while
                    // building it.
                    if (idx != 0)
                    {
                        this.ReleaseIImageData(images[idx]);
                    }
                }
            }

            return images[thresholdList.Length];
        }

        /// <summary>
        /// <para>Calculate threshold list by histogram</para>
        /// </summary>
        /// <param name="src">thresholded image</param>
        /// <param name="expandArea">original image</param>
        /// <param name="threshold">standard threshold</param>
        /// <param name="n">iterations</param>
        /// <returns>threshold array</returns>
        private unsafe double[] GenerateThresholdList(IImageData src, IImageData expandArea, double threshold, int n)
        {
            // n below 1 is rejected, and n of 1 skips the histogram and uses the threshold alone.
            if (n < 1)
            {
                throw new ArgumentException("Invalid Parameter", nameof(n));
            }
            else if (n == 1)
            {
                return new double[] { threshold };
            }

            // Both images are used through OcvImageData, with one uint label slice in src for each
            // float slice in expandArea, all of expandArea's size.
            OcvImageData src_cast = src as OcvImageData;
            OcvImageData area_cast = expandArea as OcvImageData;

            // Create histogram from image in region
            int width = area_cast.Width;
            int height = area_cast.Height;
            int numImages = area_cast.NumImages;
            // One bin for each integer intensity from 0 to 65535. Float values are truncated into
            // bins.
            double[] histogramList = new double[ushort.MaxValue + 1];
            int histogramAreaPixNum = 0;
            for (int z = 0; z < numImages; z++)
            {
                IplImage areaImage = area_cast.OImage[z];
                byte* readerArea = areaImage.ImageDataPtr;
                int areaWidthStep = areaImage.WidthStep;
                IplImage srcImage = src_cast.OImage[z];
                byte* readerSrc = srcImage.ImageDataPtr;
                int srcWidthStep = srcImage.WidthStep;
                for (int y = 0; y < height; y++)
                {
                    float* area = (float*)readerArea;
                    uint* srcRow = (uint*)readerSrc;
                    for (int x = 0; x < width; x++)
                    {
                        uint labelNum = srcRow[x];
                        // Only pixels that src has not labelled yet take part, so the steps follow
                        // the area still open for growth.
                        if (labelNum == 0 || labelNum == uint.MaxValue) // 0 or background
                        {
                            float p = area[x];
                            // Values at or below the threshold, and values of 65536 and above, are
                            // left out of the histogram and of the pixel count.
                            if (threshold < p && p < ushort.MaxValue + 1)
                            {
                                histogramList[(int)p]++;
                                histogramAreaPixNum++;
                            }
                        }
                    }
                    readerArea += areaWidthStep;
                    readerSrc += srcWidthStep;
                }
            }

            double tmp = 0;
            HashSet<double> resultSet = new HashSet<double>() { threshold };
            int currentNum = 1;
            // The pixel count is divided by n in integers first. With 1000 pixels and n = 4, the
            // steps fall at 250, 500 and 750 cumulative pixels. With fewer than n pixels every
            // step is 0, and only the first nonzero bin is added.
            double currentThreshold = histogramAreaPixNum / n * currentNum;

            // Cumulative counting starts at the truncated threshold bin, because lower bins are
            // empty by construction.
            for (int i = (int)threshold; i < histogramList.Length; ++i)
            {
                if (histogramList[i] == 0)
                {
                    continue;
                }

                tmp += histogramList[i];

                // A single dense bin can pass several steps at once. The HashSet keeps it once, so
                // the result can have fewer than n entries. For example, threshold 100 with steps
                // passed at bins 120, 150 and 200 gives {100, 120, 150, 200}.
                while (tmp > currentThreshold && currentNum < n) // 1pix overflow prevention
                {
                    resultSet.Add(i);
                    currentNum++;
                    currentThreshold = histogramAreaPixNum / n * currentNum;
                }

                if (currentNum >= n)
                {
                    break;
                }
            }

            // output order is descending order is stable under Stable expantion proccess.
            double[] result = resultSet.ToArray();
            // Sorting in descending order makes the expansion start at the highest intensity. The
            // example above becomes 200, 150, 120, 100.
            Array.Sort(result, (x, y) => y.CompareTo(x));
            return result;
        }

        /// <summary>
        /// Same threshold schedule and image ownership as ExpandImage3D. The only difference is
        /// that each pass grows the labels through OrExpandRegion3D.
        /// </summary>
        public IImageData OrExpandImage3D(IImageData src, IImageData expandArea, double threshold, int iteration, bool mode)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(src));
            }
            if (expandArea == null || expandArea.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(expandArea));
            }

            double[] thresholdList = GenerateThresholdList(src, expandArea, threshold, iteration);
            IImageData[] images = new IImageData[thresholdList.Length + 1];
            images[0] = src;
            for (int idx = 0; idx < thresholdList.Length; idx++)
            {
                IImageData temp = Threshold(expandArea, thresholdList[idx]);

                IImageData dst;
                try
                {
                    dst = DivideEachRegion(temp);
                }
                catch (AbortedException e)
                {
                    throw e;
                }
                finally
                {
                    this.ReleaseIImageData(temp);
                }

                try
                {
                    images[idx + 1] = OrExpandRegion3D(images[idx], dst, mode);
                }
                catch (AbortedException e)
                {
                    throw e;
                }
                finally
                {
                    this.ReleaseIImageData(dst);
                    if (idx != 0)
                    {
                        this.ReleaseIImageData(images[idx]);
                    }
                }
            }

            return images[thresholdList.Length];
        }

        /// <summary>
        /// Allocates an F32 image the size of src and fills it through FillUp(src, dst). The new
        /// image is released again if the fill is aborted.
        /// </summary>
        public IImageData FillUp(IImageData src)
        {
            IImageData dst = this.CreateIImageData(ImageType.F32, src.Width, src.Height, src.NumImages);
            try
            {
                this.FillUp(src, dst);
            }
            catch (AbortedException e)
            {
                this.ReleaseIImageData(dst);
                throw e;
            }
            return dst;
        }

        /// <summary>
        /// Copies src into dst, with pixels, features and label links, and then fills every
        /// internal contour of each 2D label in dst.
        /// </summary>
        public void FillUp(IImageData src, IImageData dst)
        {
            if (src == null || src.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(src));
            }
            if (dst == null || dst.Type != ImageType.F32)
            {
                throw new ArgumentException("Invalid Parameter", nameof(dst));
            }

            // データのコピー
            OcvImageData src_cast = src as OcvImageData;
            OcvImageData dst_cast = dst as OcvImageData;
            // The loop runs over src's slices, so dst must have at least as many slices of
            // matching size.
            for (int z = 0; z < src_cast.OImage.Count; ++z)
            {
                OpenCvSharp.Cv.Copy(src_cast.OImage[z], dst_cast.OImage[z]);
            }
            dst_cast.Feature2D = src_cast.Feature2D.Clone();
            // The new SortedLists copy the entries, but the ZstackLink values are the same List
            // objects that src holds.
            dst_cast.RepLabel = new SortedList<LabelInfo, LabelInfo>(src_cast.RepLabel);
            dst_cast.ZstackLink = new SortedList<LabelInfo, List<LabelInfo>>(src_cast.ZstackLink);

            // 穴埋め対象の抽出
            OcvImageDataFeature2D feature = src_cast.Feature2D;
            List<HoleInfo> holeInfoList = new List<HoleInfo>();
            List<LabelInfo> updateLabelList = new List<LabelInfo>();
            // Every label with at least one internal contour is collected for a feature update.
            // Each contour becomes a HoleInfo with its bounding box.
            for (int v = 0; v < feature.LabelInfoList.Count; ++v)
            {
                LabelInfo labelInfo = feature.LabelInfoList[v];
                List<List<Point3D>> contourList = feature.BlobsInternalContourPolygon[labelInfo];
                
                if (contourList.Count != 0)
                {
                    updateLabelList.Add(labelInfo);
                    for (int w = 0; w < contourList.Count; ++w)
                    {
                        /// <remarks>
                        ///  原画像のシステム座標・座標を保持している(ContourList)。抽出する対象の
                        ///  Image座標を用いて計算するために、LabelImageの座標を取得する。
                        /// </remarks>
                        List<Point3D> subject = contourList[w];

                        // The first contour point seeds both bounds, so the else-if pairs below
                        // can never skip a needed update.
                        int sminX = (int)subject[0].X;
                        int smaxX = (int)subject[0].X;
                        int sminY = (int)subject[0].Y;
                        int smaxY = (int)subject[0].Y;

                        for (int q = 1; q < subject.Count; ++q)
                        {
                            int cx = (int)subject[q].X;
                            int cy = (int)subject[q].Y;

                            if (sminX > cx)
                            {
                                sminX = cx;
                            }
                            else if (smaxX < cx)
                            {
                                smaxX = cx;
                            }
                            if (sminY > cy)
                            {
                                sminY = cy;
                            }
                            else if (smaxY < cy)
                            {
                                smaxY = cy;
                            }
                        }

                        holeInfoList.Add(new HoleInfo(labelInfo, w, sminX, smaxX, sminY, smaxY));
                    }
                }
            }

            // Holes are filled in dst's pixels and dst's cloned features. src is not changed.
            FillUpInRegion(ref dst_cast, holeInfoList, updateLabelList);
        }

        /// <summary>
        /// <para>This method is to fill up holes in labeled image.</para>
        /// </summary>
        /// <param name="img">Labeled image.</param>
        /// <param name="holeInfoList">A hole in a labeled shape.</param>
        /// <param name="updateLabelInfo">Label information to be updated.</param>
        private unsafe void FillUpInRegion(ref OcvImageData img, List<HoleInfo> holeInfoList, List<LabelInfo> updateLabelInfo)
        {
            // For each hole, the method draws the contour into a byte mask and marks the inside.
            // It then relabels background pixels and pixels of 2D labels that share the hole
            // owner's representative.
            OcvImageDataFeature2D feature = img.Feature2D;

            // sort
            holeInfoList.Sort();

            // addedLabelInfo collects every 2D label that was painted over. addedLabelInfo2 groups
            // those labels by representative and flags whether the representative itself was
            // covered.
            HashSet<LabelInfo> addedLabelInfo = new HashSet<LabelInfo>();
            Dictionary<LabelInfo, Tuple<HashSet<LabelInfo>, bool>> addedLabelInfo2 = new Dictionary<LabelInfo, Tuple<HashSet<LabelInfo>, bool>>();
            // With multiSize 0 the mask matches the hole's bounding box, and addition, which is
            // also 0, shifts the drawn contour by nothing.
            int multiSize = 0;
            int addition = multiSize / 2;
            for (int targetIdx = 0; targetIdx < holeInfoList.Count; ++targetIdx)
            {
                LabelInfo labelInfo = holeInfoList[targetIdx].labelInfo;
                int z = labelInfo.Z;
                uint label2d = labelInfo.Label2D;
                int minX = holeInfoList[targetIdx].minX;
                int minY = holeInfoList[targetIdx].minY;
                int holeID = holeInfoList[targetIdx].holeID;
                List<Point3D> internalContourList = feature.BlobsInternalContourPolygon[labelInfo][holeID];

                // Pixels of another 2D label are taken over only when its representative equals
                // this one, meaning both belong to the same 3D label.
                LabelInfo rep = img.RepLabel[labelInfo];

                PointInt[] contourListInt = ConvertContourList(internalContourList, minX, minY, true);

                int width = holeInfoList[targetIdx].width;
                int height = holeInfoList[targetIdx].height;
                int multiWidth = width + multiSize;
                int multiHeight = height + multiSize;
                int dataSize = multiWidth * multiHeight;
                // Unmanaged scratch mask of one byte per pixel, cleared to 0. Values used: 0 for
                // empty, 1 for contour, 255 for inside.
                IntPtr ptrContour = Marshal.AllocHGlobal(dataSize);
                
                byte* contourPointer = (byte*)ptrContour.ToPointer();

                for (int i = 0; i < dataSize; i++)
                {
                    contourPointer[i] = 0;
                }

                SetContour(contourListInt, contourPointer, multiWidth, multiHeight, addition, addition);

                int widthStep = img.OImage[z].WidthStep;
                // Starts at row minY+1 and column minX, so row[x] is image column minX+x on image
                // row minY+y, matching the coordinates added to the sums.
                byte* imagePointer = img.OImage[z].ImageDataPtr + ((minY + 1) * widthStep) + minX * sizeof(int);

                // The first and last rows and columns of the box are skipped, so only its interior
                // is ever filled.
                for (int y = 1; y < height - 1; ++y)
                {
                    byte* scan = contourPointer + y * multiWidth + 1;
                    uint* row = (uint*)imagePointer;
                    for (int x = 1; x < width - 1; ++x)
                    {
                        // An inside mark spreads rightward into empty mask cells and stops at a
                        // contour cell (1), which fills each row span between contour edges.
                        if (*(scan - 1) == 255 && *scan == 0)
                        {
                            *scan = 255;
                        }

                        //*scan==255 if Hole.
                        if (*scan == 255)
                        {
                            var curr = row[x];
                            // Background pixels take the hole owner's label, and its area and X,
                            // Y, Z sums grow by one pixel each.
                            if (curr == 0 || curr == uint.MaxValue)
                            {
                                row[x] = label2d;
                                feature.BlobsArea[labelInfo] += 1;
                                feature.BlobsSumX[labelInfo] += x + minX;
                                feature.BlobsSumY[labelInfo] += y + minY;
                                feature.BlobsSumZ[labelInfo] += z;
                            }
                            else if (curr != label2d)
                            {
                                // Pixels are looked up as a LabelInfo in slice z, so RepLabel must
                                // have an entry for every 2D label present in the slice.
                                var covered = new LabelInfo(z, curr);
                                var coveredRep = img.RepLabel[covered];
                                if (rep.Equals(coveredRep))
                                {
                                    row[x] = label2d;
                                    feature.BlobsArea[labelInfo] += 1;
                                    feature.BlobsSumX[labelInfo] += x + minX;
                                    feature.BlobsSumY[labelInfo] += y + minY;
                                    feature.BlobsSumZ[labelInfo] += z;
                                    addedLabelInfo.Add(covered);
                                    // Covered labels are grouped by representative, and a group is
                                    // created on first sight with its flag false.
                                    if (addedLabelInfo2.ContainsKey(coveredRep))
                                    {
                                        addedLabelInfo2[coveredRep].Item1.Add(covered);
                                    }
                                    else
                                    {
                                        HashSet<LabelInfo> temp = new HashSet<LabelInfo>() { covered };
                                        addedLabelInfo2[coveredRep] = new Tuple<HashSet<LabelInfo>, bool>(temp, false);
                                    }

                                    // The flag is set once and never cleared, so it records that
                                    // the representative's own 2D label was partly covered.
                                    if (covered.Equals(coveredRep) && !addedLabelInfo2[coveredRep].Item2)
                                    {
                                        addedLabelInfo2[coveredRep] = new Tuple<HashSet<LabelInfo>, bool>(addedLabelInfo2[coveredRep].Item1, true);
                                    }
                                }
                            }
                        }
                        ++scan;
                    }
                    imagePointer += widthStep;
                }

                // The mask is freed per hole, after its last use.
                Marshal.FreeHGlobal(ptrContour);
            }

            // Areas and sums were already adjusted per pixel above. What remains for the updated
            // and covered labels is finished by UpdateFeature2DInFillUp.
            UpdateFeature2DInFillUp(ref img, updateLabelInfo, addedLabelInfo, addedLabelInfo2);

        }

        /// <summary>
        /// Draws a contour polyline into a byte mask of the given width. Contour pixels get 1, and
        /// empty neighbours on the right-hand side of travel get 255, with y growing downward.
        /// FillUpInRegion treats 255 as inside, so the point order decides which side is filled.
        /// </summary>
        private unsafe void SetContour(PointInt[] contourList, byte* imagePointer, int width, int height, int offsetWidth, int offsetHeight)
        {
            PointInt firstPoint = contourList.First();

            byte* scanner = imagePointer + (firstPoint.Y + offsetHeight) * width + firstPoint.X + offsetWidth;

            // Neighbour offsets in counterclockwise order as seen on screen: down-left, down,
            // down-right, right, up-right, up, up-left, left. Direction code c sits at index (11 -
            // c) mod 8.
            int[] addressDelta = new int[8] { width - 1, width, width + 1, 1, -width + 1, -width, -width - 1, -1 };

            // Codes by x sign (row) and y sign (column). 0 is right, and the codes run clockwise
            // on screen to 7, which is up-right. The centre, 255, means no move.
            byte[,] directionCode = new byte[,]
            {
                { 5, 4, 3},
                { 6, 255, 2},
                { 7, 0, 1}
            };

            // Marks the pixel below the first point, which is the right-hand side of an initial
            // move to the right.
            scanner[width] = 255;

            int b = 1, a;
            int dx = 0, dy;
            // The previous direction starts as 0, as if the contour arrived moving right.
            byte n = directionCode[b + 1, dx + 1];

            for (int i = 1; i < contourList.Length; i++)
            {
                PointInt nextPoint = contourList[i];
                dx = nextPoint.X - firstPoint.X;
                dy = nextPoint.Y - firstPoint.Y;
                // b takes the sign of the x step, and dx is reused to hold the sign of the y step.
                b = (dx == 0) ? 0 : (dx > 0) ? 1 : -1;
                dx = (dy == 0) ? 0 : (dy > 0) ? 1 : -1;

                // a is the mask offset of one unit step toward the next point, and m is that
                // step's direction code.
                a = dx * width + b;
                byte m = directionCode[b + 1, dx + 1];

                int sx = firstPoint.X;
                int sy = firstPoint.Y;
                // The corner point is marked as contour before its neighbours are swept.
                scanner[0] = 1;

                // s is the reversed incoming direction. For n = 4 it becomes 8, which the modulo
                // below treats like 0.
                int s = (n > 4) ? n - 4 : n + 4;
                int length = (m < s) ? s - m : s + 8 - m;

                for (int j = 0; j <= length - 1; j++)
                {
                    // Sweeps the codes from s-1 down to m. For example, arriving and leaving
                    // rightward gives n = 0, s = 4, m = 0 and length 4, which marks down-left,
                    // down, down-right and the pixel ahead, only where they are still empty.
                    byte* p = scanner + addressDelta[(12 - s + j) % addressDelta.Length];

                    if (*p == 0)
                    {
                        *p = 255;
                    }
                }

                sx += b;
                sy += dx;
                scanner += a;

                // Walks the segment to the next point. Each pixel passed is marked as contour, and
                // the pixel on its right-hand side gets 255. For example, moving down marks the
                // pixel to the left, and moving right marks the one below.
                if (b == 0)
                {
                    byte* p2 = scanner - dx;
                    while (sy != nextPoint.Y)
                    {
                        scanner[0] = 1;
                        p2[0] = 255;
                        sy += dx;
                        scanner += a;
                        p2 += a;
                    }
                }
                else if (dx == 0)
                {
                    byte* p2 = scanner + b * width;
                    while (sx != nextPoint.X)
                    {
                        scanner[0] = 1;
                        p2[0] = 255;
                        sx += b;
                        scanner += a;
                        p2 += a;
                    }
                }
                else
                {
                    byte* p2;
                    if (b * dx == 1)
                    {
                        p2 = scanner - dx;
                    }
                    else
                    {
                        p2 = scanner + b * width;
                    }

                    while (sx != nextPoint.X && sy != nextPoint.Y)
                    {
                        scanner[0] = 1;
                        p2[0] = 255;
                        sx += b;
                        sy += dx;
                        scanner += a;
                        p2 += a;
                    }
                }

                // The outgoing direction becomes the incoming direction for the next corner. The
                // point the segment ends on gets its contour mark at the start of the next pass.
                n = m;
                firstPoint = nextPoint;
            }
        }
    }
}
